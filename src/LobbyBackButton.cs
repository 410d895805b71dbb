/*
 * Handles backing out of the lobby, from a click or from the Escape key when no popup is showing.
 * In a joined room, or in FakePVP mode, it leaves the room and tells the lobby; otherwise it
 * either creates a room or disconnects, depending on PVPAutoLogin, and then exits the lobby.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

public class LobbyBackButton : MonoBehaviour {
	[SerializeField] private Lobby lobby;
	[SerializeField] private UISprite backgoundImage;
	[SerializeField] UIAnchor anchor;
	private bool isVisible;
	
	public bool Visible{
		get{ return this.isVisible; } 
		set{ 
			// Disabling the component also stops Update, so Escape no longer triggers a back press
			// while the button is hidden.
			if(  this != null)this.enabled = value;
			if( backgoundImage!= null)this.backgoundImage.enabled = value;
			this.isVisible = value; 
		}
	}
	
	private void Update(){
		if (Input.GetKeyUp(KeyCode.Escape) && !Manager.PopupManager.IsShowing) 
		{
			OnClick();
		}
	}
	
	public void SetupButton(bool isReady){
	}
	
	public void OnClick(){
		if(Manager.SceneManager.CurrentScene == Scene.Lobby){
			if(Manager.PhotonNetworkManager.State == ClientState.Joined ||
				Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP){
				Manager.PhotonNetworkManager.LeaveRoom();
				this.lobby.PressLeaveRoomButton();
			}else{
				Debug.Log( Manager.PhotonNetworkManager.State);
				if(Manager.UserProfileManager.PVPAutoLogin){
					Manager.NetworkEventManager.CreateRoom();
				}else{
					Manager.PhotonNetworkManager.Disconnect();
				}
				this.lobby.ExitLobby();
			}
		}
	}
}
