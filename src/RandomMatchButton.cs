/*
 * Starts a random PVP match from the lobby behind a cancellable countdown popup, whose ticket is
 * kept in popupTicket, with 0 meaning no popup. SetupButton must supply the lobby before any
 * click. HandleNetworkEvent hides the popup once a second player joins while the host is in the
 * lobby. Cancel, Close or Escape leave the room and reset the search. Running out of time
 * reconnects to the master server and switches to FakePVP against a newly made enemy profile.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class RandomMatchButton : MonoBehaviour {
	[SerializeField] private UISprite backgoundImage;
	[SerializeField] private UILabel labelText;
	private Lobby lobby;
	private int popupTicket;
	private bool isVisible = true;
	
	public bool Visible{
		get{ return this.isVisible; } 
		set{ 
			if( this.gameObject != null)this.gameObject.SetActive(value);
			this.backgoundImage.enabled = value;
			this.labelText.enabled = value;
			this.isVisible = value; 
			this.collider.enabled = value;
		}
	}
	
	void LateUpdate () {
		//for popup close button
		if ( this.popupTicket != 0 && Input.GetKeyUp(KeyCode.Escape) ){
			Manager.PopupManager.HidePopup(this.popupTicket);	//hide showing popup
			this.PressMatchPopup(PopupResponse.Close);
		}
	}
	
	public void SetupButton( Lobby lobby  ){
		this.lobby = lobby;
	}
	
	public void OnClick () {
		if( !this.lobby.CheckValidConnectionState() ) return;
		
		if( Manager.UserProfileManager.EnoughPvpPoint() ){
			Localization loc = Localization.instance;
			
			Hashtable attributeMap = new Hashtable();
		    attributeMap.Add("Title", " ");
		    attributeMap.Add("Message", loc.Get("txt_JoinGame"));
		    attributeMap.Add("CancelButtonLabel", loc.Get("txt_Cancel"));
		    attributeMap.Add("CloseButtonVisible", "false");
		    
		    if( Manager.UserProfileManager.FirstRandomMatch){
				// Unity's integer Range excludes its maximum, so the first match waits 2 to 9
				// seconds and later ones 30 to 58.
				attributeMap.Add("CountDownSecond",  UnityEngine.Random.Range(2,10).ToString());
			}else{
				attributeMap.Add("CountDownSecond",  UnityEngine.Random.Range(30,59).ToString());
			}
			
			string popupKey = ((int)PopupType.Lobby).ToString();
			Definition def = new Definition(popupKey);
		    def.AttributeMap = attributeMap;
		    
		    this.popupTicket = Manager.PopupManager.ShowPopup(this.PressMatchPopup, def ).showTicket;
		    // On the first random match the lobby is not told to start matching, so only the
		    // countdown runs.
		    if(!Manager.UserProfileManager.FirstRandomMatch) this.lobby.PressRandomMatchButton();
		}else{
			this.lobby.ShowPvpPointNotEnoughErrorPoup();
		}
	}
	
	public void HandleNetworkEvent( PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data ){
		Debug.Log("callback RandomMatchButton "+pnManager.CurrentRoom);
		if( pnManager.State == ClientState.Joined && pnManager.CurrentRoom != null && pnManager.CurrentRoom.Players.Count == 2 && Manager.NetworkEventManager.HostInLobby){
			Manager.PopupManager.HidePopup(this.popupTicket);
			// The handler detaches itself, so it acts only once.
			pnManager.EventHandler -= HandleNetworkEvent;
			this.popupTicket = 0;
			
			Debug.Log("remove callback RandomMatchButton");
		}
	}
	
	private void PressMatchPopup(PopupResponse response){
		switch( response ){
		case PopupResponse.Confirm:{
			break;
		}
		case PopupResponse.Cancel:
		case PopupResponse.Close:{
			//user press cancel while searching for an enemy
				if( Manager.PhotonNetworkManager.CurrentRoom != null ){
					Manager.PhotonNetworkManager.LeaveRoom();
				}
			this.popupTicket = 0;
			Manager.NetworkEventManager.ClearBot();
			this.lobby.JoinRandomMatch = false;
			break;
		}
		case PopupResponse.Timesup:{
			Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
			Manager.PhotonNetworkManager.ConnectToMaster("YOUR_PHOTON_APP_ID", "1.0", Manager.NetworkEventManager.PlayerName);
			this.lobby.JoinRandomMatch = false;
			Manager.PopupManager.HidePopup(this.popupTicket);
			this.popupTicket = 0;
			
			Manager.UserProfileManager.EnemyProfile = new PVPProfile( true, true );
			// Setting FakePVP also makes the lobby back button take its leave-room path.
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
			Manager.NetworkEventManager.ClearBot();
			this.lobby.ShowLobby(false);
			break;
		}
		}
	}
}
