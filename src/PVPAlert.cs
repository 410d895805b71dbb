/*
 * Drives the PVP alert sprite, which flashes while the client has joined a room holding two
 * players and otherwise stays dimmed or hidden outside the map selection scene. Start sets the
 * initial look, and HandleNetworkEvent, attached only while the component is enabled, updates it
 * on each network event. Clicks are ignored in PVP mode. On map selection a click enters the lobby
 * if the connectivity checks pass, or shows a warning popup if not; elsewhere, with two players in
 * the room, it asks whether the player is ready for the challenge.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class PVPAlert : MonoBehaviour {
	[SerializeField] private UISprite pvpAlertSprite;
	[SerializeField] private UISprite arrow;
	public bool showArrow;
	
	public void Start () {
		this.arrow.enabled = this.showArrow;
		if( Manager.PhotonNetworkManager.State == ClientState.Joined && 
			Manager.PhotonNetworkManager.CurrentRoom != null && 
			Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 ){
			this.FlashSprite();
		}else{
			if( pvpAlertSprite != null && 
				Manager.SceneManager.CurrentScene != Scene.MapSelection){
				// Alpha 0.3 matches the low end of the flash range, so the dimmed sprite looks
				// like the flash at rest.
				this.pvpAlertSprite.color = new Color(1,1,1,0.3f);
			}
		
			this.arrow.enabled = this.showArrow;
		}
	}
	
	public void OnEnable() {
        Manager.PhotonNetworkManager.EventHandler += HandleNetworkEvent;
    }
    
    public void OnDisable() {
        Manager.PhotonNetworkManager.EventHandler -= HandleNetworkEvent;
    }
	
	public void OnClick() {
		if( Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ){
			return;
		}
		
		if( Manager.SceneManager.CurrentScene == Scene.MapSelection){
				HandleLobbyButtonClick();
		}else{
			if( Manager.PhotonNetworkManager.CurrentRoom != null && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 ){
				Localization loc = Localization.instance;
				Hashtable attributeMap = new Hashtable();
		        
		        attributeMap.Add("Title", " ");
				attributeMap.Add("Message", loc.Get("txt_ReadyForChallenge"));
		        attributeMap.Add("OKButtonLabel", loc.Get("txt_Yes"));
		        attributeMap.Add("CancelButtonLabel", loc.Get("txt_No"));
				
				// The popup type's numeric value, as a string, is the key the popup definition is
				// built from.
				string popupKey = ((int)PopupType.Massage).ToString();
				Definition def = new Definition(popupKey);
		        def.AttributeMap = attributeMap;
		           
				// The player's answer to this popup is handled by the network event manager, not
				// here.
				Manager.PopupManager.ShowPopup(Manager.NetworkEventManager.PressPVPAlertPopup, def);
			}
		}
	}
	
	public void HandleNetworkEvent( PhotonNetworkManager pnManager, PhotonNetworkEvent e, object data ){
		Debug.Log("****** "+base.name+" : "+ e +" "+ Manager.PhotonNetworkManager.State );
		
		this.arrow.enabled = this.showArrow;
		// The state switch runs first; the event switch below then hides the sprite again on
		// Disconnected or PlayerDisconnected, whatever the state is.
		switch ( Manager.PhotonNetworkManager.State ){
		case ClientState.Joined:{
			// Joined with fewer than two players leaves the sprite as it was.
			if( Manager.PhotonNetworkManager.CurrentRoom.Players.Count == 2 ){
				this.FlashSprite();
			}
			break;
		}
		default:{
			if( pvpAlertSprite != null && 
				Manager.SceneManager.CurrentScene != Scene.MapSelection){
				this.pvpAlertSprite.color = new Color(1,1,1,0.3f);
				this.pvpAlertSprite.enabled = false;
				// Stopping iTween on this object ends the flashing tween started by FlashSprite.
				iTween.Stop(this.gameObject);
			}
			break;
		}
		}
		
		switch ( e ){
		case PhotonNetworkEvent.Disconnected:{
			if( pvpAlertSprite != null && 
				Manager.SceneManager.CurrentScene != Scene.MapSelection){
				this.pvpAlertSprite.color = new Color(1,1,1,0.3f);
				this.pvpAlertSprite.enabled = false;
				iTween.Stop(this.gameObject);
			}
			break;
		}
		case PhotonNetworkEvent.PlayerDisconnected:{
			if( pvpAlertSprite != null && 
				Manager.SceneManager.CurrentScene != Scene.MapSelection){
				this.pvpAlertSprite.color = new Color(1,1,1,0.3f);
				this.pvpAlertSprite.enabled = false;
				iTween.Stop(this.gameObject);
			}
			break;
		}
		}
	}
	
	/// <summary>
	/// Turns on the collider, which makes the alert clickable, and the sprite; the arrow is forced
	/// on only in PVP mode, overriding showArrow.
	/// </summary>
	private void FlashSprite(){
		if( Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ){
			this.arrow.enabled = true;
		}
		
		this.gameObject.collider.enabled = true;
		if( this.pvpAlertSprite != null){
			this.pvpAlertSprite.enabled = true;
		}
		
		//from 0.3 to 1, 1sec, ping pong, all 1 sec; the flashing already running is stopped first
		iTween.Stop(this.gameObject);
        iTween.ValueTo (this.gameObject, iTween.Hash ("from", 0.3, "to", 1, "time", 1f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuint, "onupdate", "SetSpriteColor"));
	}
	
	/// <summary>
	/// Called by iTween on each tween update; only the alpha changes, and the sprite's RGB is kept.
	/// </summary>
	void SetSpriteColor (float value){
		if( pvpAlertSprite != null ){
			this.pvpAlertSprite.color = new Color( pvpAlertSprite.color.r, pvpAlertSprite.color.g, pvpAlertSprite.color.b, value);
		}
	}
	
	private void HandleLobbyButtonClick(){
		bool isConnectedToInternet = Manager.NetworkEventManager.IsConnectedToInternet();
		bool isPassAcceptanceTest = Manager.NetworkEventManager.PassAcceptanceTest();
		bool isClientConnected = Manager.PhotonNetworkManager.State != ClientState.Uninitialized;
		Debug.Log("HandleLobbyButtonClick :"+ Manager.PhotonNetworkManager.State);
		// All three checks must pass. When several fail, the message names the first one to fail,
		// in the order internet, acceptance test, client state; for example, being online but
		// failing the acceptance test shows the slow-network message.
		if( isConnectedToInternet && isPassAcceptanceTest && isClientConnected){
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		}else{
			Localization loc = Localization.instance;
			 
			Hashtable attributeMap = new Hashtable();
			attributeMap.Add("PopupIcon", "UI_popup_icon_warning");	
        	attributeMap.Add("Title", loc.Get("txt_Warning"));
        	
        	if( !isConnectedToInternet ){
        		attributeMap.Add("Message", loc.Get("txt_JoinBattle"));
        	}else if( !isPassAcceptanceTest ){
        		attributeMap.Add("Message", loc.Get("txt_NetworkSlowMsg"));
        	}else{
        		attributeMap.Add("Message", loc.Get("txt_NetworkErrorMsg"));	
        	}
        	
        	attributeMap.Add("OKButtonLabel", loc.Get("txt_OK"));
			
			string popupKey = ((int)PopupType.Massage).ToString();
			Definition def = new Definition(popupKey);
	        def.AttributeMap = attributeMap;
	            
	        // A null callback means closing this warning triggers nothing here.
	        Manager.PopupManager.ShowPopup(null, def);
			
			Manager.Audio.SoundControl.PlayCommonSFX( SoundControl.CommonSFX.AlertSound );
		}
	}
}
