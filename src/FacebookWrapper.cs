/*
 * A Unity component that forwards Facebook session, login, dialog and graph calls to the
 * FacebookAndroid plugin. The dialog helpers build string parameter dictionaries, fill their text
 * from the shared Localization instance and pass them through ShowDialog. PostAppRequest also
 * records an invite action and logs an event right after requesting the dialog, without waiting on
 * any dialog result.
 */
using System.Collections.Generic;
using UnityEngine;


public class FacebookWrapper : MonoBehaviour
{
	/// <summary>
	/// A non-null error takes precedence and is logged as an error, so the result is ignored in
	/// that case; otherwise ResultLogger logs the result.
	/// </summary>
	void completionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
		}
		else
		{
			ResultLogger.logObject( result );
		}
	}


	public void Init( string appId ) 
	{
		FacebookAndroid.init();
	}
	

	#region Properties
	
	public bool IsSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	
	public string GetAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}
	
	#endregion
	
	
	#region Login / Logout
	
	public void Login()
	{
		FacebookAndroid.login();
	}
	
	
	/// <summary>
	/// Only read permissions are requested, and the array is passed through unchanged.
	/// </summary>
	public void LoginWithRequestedPermissions( string[] permissions )
	{
		FacebookAndroid.loginWithReadPermissions( permissions );
	}
	
	
	public void logout()
	{
		FacebookAndroid.logout();
	}
	
	#endregion
	
	
	#region Dialogs

	public void ShowPostMessageDialog ()
	{
		ShowDialog( "stream.publish", null );
	}
	
	public void ShowPostMessageDialogWithOptions (string link, string linkName, string linkToImage, string caption)
	{
		// Null arguments are stored as null values, and each key is added only once, so Add never
		// throws for duplicate keys here.
		var parameters = new Dictionary<string, string>();
		parameters.Add( "link", link );
		parameters.Add( "name", linkName );
		parameters.Add( "picture", linkToImage );
		parameters.Add( "caption", caption );
		
		ShowDialog( "stream.publish", parameters );
	}
	
	public void PostAppRequest( )
	{
		Debug.Log( "facebook PostAppRequest" );
		

		Localization loc = Localization.instance;

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("app_id", "YOUR_FACEBOOK_APP_ID" );
		// Builds the request text, a space, the game title and then "!", as in "Play" + " " +
		// "Title" + "!".
		parameters.Add("message", loc.Get( "txt_FBRequestContent" ) + " " + loc.Get( "txt_GameTitle" ) + "!" );
		parameters.Add("filters", "all");
		
		ShowDialog( "apprequests", parameters );

		//M2 Action
		Manager.M2Wrapper.CompleteAction ("InviteFBFriend");

		Muneris.LogEvent ("Invite Facebook Friends");
	}
	
	public void PostFeed( )
	{
		Debug.Log( "facebook PostFeed" );
		
		Localization loc = Localization.instance;

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("app_id", "YOUR_FACEBOOK_APP_ID" );
		parameters.Add("name", loc.Get( "txt_FBFeedTitle" ) );
		parameters.Add("picture", "http://cdn.gamestudio.example/icon_512.png");
		parameters.Add("caption", loc.Get( "txt_FBFeedCaption" ) );
		parameters.Add("description", loc.Get( "txt_FBFeedContent" ) );

		// The store link is chosen by exact, case-sensitive comparison; any other value, including
		// null, falls through to the last branch.
		if( Manager.CurrentStore == "Google" ) {
			parameters.Add ("link", "https://play.google.com/store/apps/details?id=com.example.defense");
		}
		else if( Manager.CurrentStore == "Olleh" ) {
			parameters.Add ("link", "http://market.olleh.com/appDetail?ptype=C&pid=51200013485314");
		}
		else {
			parameters.Add ("link", "http://www.amazon.com/dp/B000000000");
		}

		ShowDialog( "feed", parameters );
	}
	
	public void ShowDialog( string dialogType, Dictionary<string, string> parameters )
	{
		FacebookAndroid.showDialog( dialogType, parameters );
	}
	
	#endregion
	
	
	public void RestRequest( string restMethod, string httpMethod, Dictionary<string, string> parameters )
	{
	}
	
	
	/// <summary>
	/// The path, the HTTP method and the parameters are forwarded as given, and no response is
	/// handled here.
	/// </summary>
	public void GraphRequest( string graphPath, string httpMethod, Dictionary<string, string> parameters )
	{
		FacebookAndroid.graphRequest( graphPath, httpMethod, parameters );
	}
	
}
