/*
 * Opens the upgrade menu from the lobby, playing a click sound and loading the scene behind a
 * loading screen.
 */
using UnityEngine;

public class LobbyUpgradeButton : MonoBehaviour {
	[SerializeField] private Lobby lobby;
	[SerializeField] private UISprite backgoundImage;
	[SerializeField] UILabel labelText; 
	private bool isVisible = true;
	
	public bool Visible{
		get{ return this.isVisible; } 
		set{ 
			// Hiding deactivates the whole object and also disables the sprite, label and
			// collider, so the button can no longer be clicked.
			if( this.gameObject != null)this.gameObject.SetActive(value);
			this.backgoundImage.enabled = value;
			this.labelText.enabled = value;
			this.isVisible = value; 
			this.collider.enabled = value;
		}
	}
	
	public void OnClick () {	
		Manager.Audio.SoundControl.PlayCommonSFX( SoundControl.CommonSFX.Button02 );
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
		// Detaching the lobby's network handlers here keeps them from firing after the lobby scene
		// is left.
		Manager.PhotonNetworkManager.EventHandler -= lobby.HandleNetworkEvent;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleRequestPVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleResponsePVPProfile;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleRequestStartGame;
		Manager.PhotonNetworkManager.CustomEventHandler -= lobby.HandleResponseStartGame;
	}
}
