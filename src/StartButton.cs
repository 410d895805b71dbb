/*
 * Lobby start button: SetupButton labels it "OK" while the start is waiting for setup, "Start"
 * while the client waits to start the game, and hides it otherwise. A press calls
 * lobby.PressStartButton in fake PVP mode, or in PVP mode when the lobby reports a valid
 * connection.
 */
using UnityEngine;

public class StartButton : MonoBehaviour
{
    #region Editor
	[SerializeField] private UISprite backgoundImage;
	[SerializeField] private UILabel labelText;	
	#endregion
	
	#region Variables
	private Lobby lobby;
	private bool isVisible;
	#endregion
	
	#region Property
    /// <summary>
    /// Turns the component, sprite, label and collider on or off together, so a hidden button
    /// receives no clicks.
    /// </summary>
    public bool Visible {
		get {
			return isVisible;
		} set {
			enabled = value;
			backgoundImage.enabled = value;
			labelText.enabled = value;
			collider.enabled = value;
			isVisible = value;
		}
	}
    #endregion

    #region Method

    public void SetupButton(Lobby lobby)
    {
        this.lobby = lobby;

        Debug.Log("setup start button "
            + Manager.NetworkEventManager.StartGameState + " "
            + Manager.NetworkEventManager.ClientStartState);

        // The setup state is checked before the client start state, so it wins when both match.
        if (Manager.NetworkEventManager.StartGameState == StartGameState.WaitingSetup)
        {
            labelText.text = Localization.instance.Get("txt_OK");
        }
        else if (Manager.NetworkEventManager.ClientStartState == StartGameState.WaitingStartGame)
        {
            labelText.text = Localization.instance.Get("txt_Start");
        }
        else
        {
            Visible = false;
        }

    }

    /// <summary>
    /// Acts on press-down only; release events return early.
    /// </summary>
    public virtual void OnPress(bool isPressed)
    {
        if (!isPressed) {
            return;
        }

        if ((Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && lobby.CheckValidConnectionState())
             || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP) {
            lobby.PressStartButton();
        }
	}
    #endregion
}
