/*
 * Drives the lobby's challenge button. A click checks the connection, then either shows a warning
 * (no valid Facebook session, or too few PvP points through the lobby) or opens a countdown
 * waiting popup, subscribes HandleNetworkEvent to the Photon manager and calls
 * lobby.PressChallengeButton. Network events, the popup's responses and Escape in Update all end
 * the wait through shared state: popupTicket, isWarning and the event subscription. A joined
 * two-player room, or a hidden lobby, sends the PvP profile request; a Timesup response sets up a
 * simulated match instead.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class ChallengeButton : MonoBehaviour
{
    [SerializeField]
    UISprite backgoundImage = null;
    [SerializeField]
    UILabel labelText = null;
    
    Lobby lobby = null;
    
    /// <summary>
    /// Ticket of the popup currently shown, 0 when none; Update and the handlers use it to hide
    /// that popup.
    /// </summary>
    int popupTicket = 0;
    /// <summary>
    /// True when the shown popup is a warning rather than the waiting popup, so Escape hides it
    /// without the matchmaking cleanup.
    /// </summary>
    bool isWarning = false;
    bool isVisible = true;
    
    public bool Visible
    {
        get
        {
            return isVisible;
        }
        set
        {
            if(gameObject != null)
            {
                gameObject.active = value;
            }
            backgoundImage.enabled = value;
            labelText.enabled = value;
            isVisible = value;
            collider.enabled = value;
        }

    }

    public void SetupButton(Lobby lobby)
    {
        this.lobby = lobby;
    }

    void Update()
    {
        // Escape acts only while a popup is open; on the waiting popup it then runs the same
        // cleanup as the Close response.
        if (popupTicket != 0 && Input.GetKeyUp(KeyCode.Escape))
        {
            Manager.PopupManager.HidePopup(popupTicket);
            popupTicket = 0;

            if (!isWarning)
            {
                PressChallengePopup(PopupResponse.Close);
            }
        }
    }

    public void OnClick()
    {
        if(!lobby.CheckValidConnectionState())
        {
            return;
        }

        if(Manager.FacebookWrapper.IsSessionValid())
        {
            if(Manager.UserProfileManager.EnoughPvpPoint())
            {
                Localization loc = Localization.instance;
                Hashtable attributeMap = new Hashtable();

                attributeMap.Add("PopupIcon", "UI_popup_icon_warning");
                attributeMap.Add("Message", loc.Get("txt_WaitOpponent"));
                attributeMap.Add("CancelButtonLabel", loc.Get("txt_Cancel"));
                attributeMap.Add("CloseButtonVisible", "false");
                // Unity's integer Random.Range excludes its upper bound, so the countdown is 30 to
                // 58 seconds.
                attributeMap.Add("CountDownSecond", Random.Range(30, 59).ToString());

                string popUpKey = ((int)PopupType.Lobby).ToString();
                Definition def = new Definition(popUpKey);
                def.AttributeMap = attributeMap;

                popupTicket = Manager.PopupManager.ShowPopup(PressChallengePopup, def).showTicket;
                // Subscribed before lobby.PressChallengeButton so every event raised from then on
                // reaches HandleNetworkEvent.
                Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
                
                isWarning = false;
                
                lobby.PressChallengeButton();
            }
            else
            {
                isWarning = true;
                lobby.ShowPvpPointNotEnoughErrorPoup();
            }
        }
        else
        {
            Localization loc = Localization.instance;
            Hashtable attributeMap = new Hashtable();

            attributeMap.Add("PopupIcon", "icon_caution");
            attributeMap.Add("Title", " ");
            attributeMap.Add("Message", loc.Get("txt_RemindFBLogin"));
            attributeMap.Add("OKButtonLabel", loc.Get("txt_OK"));
            attributeMap.Add("CloseButtonVisible", "false");

            string popUpKey = ((int)PopupType.Lobby).ToString();
            Definition def = new Definition(popUpKey);
            def.AttributeMap = attributeMap;
            // The login reminder counts as a warning, so Escape hides it without leaving any room.
            isWarning = true;

            popupTicket = Manager.PopupManager.ShowPopup(null, def).showTicket;
        }
    }

    public void HandleNetworkEvent(PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data)
    {
        // && binds tighter than ||, so this runs on a joined room holding two players, or whenever
        // the lobby is not shown, whatever the event.
        if(Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 || !lobby.showLobby)
        {
            Manager.PopupManager.HidePopup(popupTicket);
            popupTicket = 0;
            // Unsubscribing here keeps later events from sending the profile request a second
            // time.
            Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;

            Hashtable returnWithPVPProfileParams = new Hashtable();
            returnWithPVPProfileParams.Add(ParamKeyLobby.ReturnBool, false);
            returnWithPVPProfileParams.Add(ParamKeyLobby.PVPProfile, Manager.UserProfileManager.PvpProfile);
            returnWithPVPProfileParams.Add(ParamKeyBasic.GameServerIP, Manager.PhotonNetworkManager.GameServerAddress);

            Manager.RequestManager.SendRequestPVPProfile(returnWithPVPProfileParams);
        }
    }

    /// <summary>
    /// Confirm does nothing here. Cancel, the waiting popup's only button, leaves matchmaking as
    /// Close does; Timesup starts the simulated match.
    /// </summary>
    void PressChallengePopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                break;
            case PopupResponse.Cancel:
            case PopupResponse.Close:
                // Unsubscribed first so no event arriving during the leave can still send the
                // profile request.
                Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;

                // LeaveRoom is only called while a room is current, since Cancel or Close can come
                // before any room is joined.
                if (Manager.PhotonNetworkManager.CurrentRoom != null)
                {
                    Manager.PhotonNetworkManager.LeaveRoom();
                }
                
                lobby.PendingCreateRoom = false;
                popupTicket = 0;
                break;
            case PopupResponse.Timesup:
                Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;

                lobby.PendingCreateRoom = false;
                Manager.PopupManager.HidePopup(popupTicket);
                popupTicket = 0;
                Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
                Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
                lobby.ShowLobby(false);
                lobby.StartButton.Visible = true;
                break;
        }
    }
}
