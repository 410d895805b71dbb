/*
 * Shows a Facebook login button and its message object only while no Facebook session is valid. A
 * click requests a login with the games-activity permission. The static Facebook events then
 * either hide both objects on success, or restore the login label, show the message and log out on
 * failure. Handlers are attached in OnEnable and detached in OnDisable, so only an active button
 * reacts.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class LoginFacebookButton : MonoBehaviour {
	[SerializeField] private Lobby lobby;
	[SerializeField] private UISprite facebookIcon;
	[SerializeField] private UILabel labelText;
	[SerializeField] private GameObject fbMessageObject;
	/// <summary>
	/// True once a session is known; while it is set, clicks do nothing.
	/// </summary>
	private bool isLoginedFacebook;
	private bool isVisible;
	private enum ButtonType{
		Login,
		Invite,
	}
	
	public void Awake () {
		if(Manager.FacebookWrapper.IsSessionValid()){
			this.isLoginedFacebook = true;
			this.gameObject.SetActiveRecursively( false ); 				//hide button
			this.fbMessageObject.gameObject.SetActiveRecursively(false);//no need to use this
		}else{
			this.SwitchButton(ButtonType.Login);
			this.fbMessageObject.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void OnEnable() {
        FacebookManager.sessionOpenedEvent 	+= FacebookLoginSuccess;
        FacebookManager.loginFailedEvent  	+= FacebookLoginFailed;
    }
    
    public void OnDisable() {
        FacebookManager.sessionOpenedEvent 	-= FacebookLoginSuccess;
        FacebookManager.loginFailedEvent 	-= FacebookLoginFailed;
    }
	
	/// <summary>
	/// Both cases enable the icon; they differ only in the localized label and in the login flag.
	/// </summary>
	void SwitchButton( ButtonType toButtonType ){
		Localization loc = Localization.instance;
		
		switch( toButtonType ){
		case ButtonType.Login:{ 
			this.isLoginedFacebook = false;
			this.facebookIcon.enabled = true;
			this.labelText.text = loc.Get( "txt_LoginFacebook" );
			break;
		}	
		case ButtonType.Invite:{
			this.isLoginedFacebook = true;
			this.facebookIcon.enabled = true;
			this.labelText.text = loc.Get( "txt_InviteFriend" );
			break;
		}
		}
	}
	
	void FacebookLogin(){
		string[] permissions = new string[] 
            { 
				"user_games_activity",
			};
		Manager.FacebookWrapper.LoginWithRequestedPermissions( permissions );
	}
	
	public void OnClick () {
		Debug.Log( this.name + " clicked" );
		if( !this.isLoginedFacebook ){
			FacebookLogin();
		}
	}
	
	void FacebookLoginSuccess () {
		Debug.Log(this.name + " Successfully logged in to Facebook");
		this.gameObject.SetActiveRecursively(false);
		this.fbMessageObject.SetActiveRecursively(false);
	}
	
	void FacebookLoginFailed (string error) {
		UnityEngine.Debug.Log(this.name + " Facebook login failed: " + error);
		// Resetting to the login state lets the next click try again, since OnClick only starts a
		// login while the flag is false.
		this.SwitchButton(ButtonType.Login);
		this.fbMessageObject.SetActiveRecursively(true);
		Manager.FacebookWrapper.logout();
	}
}
