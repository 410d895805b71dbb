/*
 * Join button of a friend row. SetupButton puts it in an enabled state holding a room name, or a
 * disabled "Playing" state; a click in the enabled state checks connection and PvP points, shows a
 * joining popup whose only visible button is Close, subscribes HandleNetworkEvent and asks Photon
 * to join the room. The handler drops the subscription once two players are in the room, or shows
 * the lobby's error popup on a failed join; Close leaves the room and hides the friend list.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class JoinButton : MonoBehaviour
{
    [SerializeField]
    UISprite backgoundImage = null;
    [SerializeField]
    UILabel labelText = null;
    [SerializeField]
    UIImageButton button = null;

    /// <summary>
    /// True in the disabled state; OnClick then returns before touching lobby.
    /// </summary>
    bool disable = false;
    bool isVisible = false;

    string ENABLE_IMAGE_NAME = "bt_blue_frame";
    string DISABLE_IMAGE_NAME = "bt_blue_frame_disable";
    
    Lobby lobby = null;
    string roomName;

    int popupTicket = 0;

    public bool Visible
    {
        get
        {
            return isVisible;
        }
        set
        {
            gameObject.active = value;
            backgoundImage.enabled = value;
            labelText.enabled = value;
            isVisible = value;
        }
    }

    public void SetupButton(Lobby lobby, string roomName)
    {
        // lobby is stored only in the enabled branch; a button set up disabled keeps whatever
        // lobby it had, possibly null, which OnClick never reaches.
        if (roomName != null)
        {
            this.lobby = lobby;

            disable = false;
            labelText.text = Localization.instance.Get("txt_Join");
            this.roomName = roomName;
            backgoundImage.spriteName = ENABLE_IMAGE_NAME;
            if (button != null)
            {
                // All three states use the same sprite so hover and press do not change the look.
                button.normalSprite = ENABLE_IMAGE_NAME;
                button.hoverSprite = ENABLE_IMAGE_NAME;
                button.pressedSprite = ENABLE_IMAGE_NAME;
            }
            Visible = true;
        }
        else
        {
            disable = true;
            labelText.text = Localization.instance.Get("txt_Playing"); 
            backgoundImage.spriteName = DISABLE_IMAGE_NAME;
            if (button != null)
            {
                button.normalSprite = DISABLE_IMAGE_NAME;
                button.hoverSprite = DISABLE_IMAGE_NAME;
                button.pressedSprite = DISABLE_IMAGE_NAME;
            }
            Visible = true;
        }

    }

    public void OnClick()
    {
        if(disable)
        {
            return;
        }
        
        if(!lobby.CheckValidConnectionState())
        {
            return;
        }
        
        if (Manager.UserProfileManager.EnoughPvpPoint())
        {
            Localization loc = Localization.instance;
            Hashtable attributeMap = new Hashtable();
            attributeMap.Add("Title", " ");
            attributeMap.Add("Message", loc.Get("txt_JoinFriendsGame"));
            attributeMap.Add("PopupIcon", "UI_popup_icon_warning");
            attributeMap.Add("OKButtonVisible", "False");
            attributeMap.Add("CloseButtonVisible", "True");
            attributeMap.Add("CancelButtonVisible", "False");

            string popUpKey = ((int)PopupType.Lobby).ToString();
            Definition def = new Definition(popUpKey);
            def.AttributeMap = attributeMap;

            popupTicket = Manager.PopupManager.ShowPopup(PressJoiningPopup, def).showTicket;
            // Subscribed before JoinRoom so the join's own result events reach the handler.
            Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
            Manager.PhotonNetworkManager.JoinRoom(roomName);
            lobby.FriendList.HideFriendList();
            lobby.JoiningRoomName = roomName;
            lobby.PressJoinButton();
        }
        else
        {
            lobby.ShowPvpPointNotEnoughErrorPoup();
        }
    }


    public void HandleNetworkEvent(PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data)
    {
        Debug.Log("****** " + e + " " + Manager.PhotonNetworkManager.State);
        // With two players in the room the join succeeded; only the subscription is dropped here.
        if (Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2)
        {
            Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
        }
        else if (e == PhotonNetworkEvent.JoinRoomFailed)
        {
            Manager.PopupManager.HidePopup(popupTicket);
            Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
            lobby.ShowJoinRoomErrorPoup();
        }
    }

    /// <summary>
    /// Only Close acts; the Confirm and Cancel buttons are hidden by the popup's attributes and
    /// ignored here.
    /// </summary>
    void PressJoiningPopup(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
                Manager.PhotonNetworkManager.LeaveRoom();
                lobby.FriendList.HideFriendList();
                break;
        }
    }
}
