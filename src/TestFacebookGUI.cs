using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;


public class TestFacebookGUI : MonoBehaviour
{
	#if UNITY_ANDROID
	[SerializeField] private bool disable = true;
	
	private bool showAlternateButtons;
	private string FB_APP_ID = "YOUR_FACEBOOK_APP_ID"; 
	private string userId;
	private float yPos = 5;

	void Start()
	{		
	}
	
	
	private void completionHandler( string error, object result )
	{
		if(error != null )
		{
			Debug.LogError( error );
		}
		else
		{
			ResultLogger.logObject( result );
		}
	}
	
	
	void OnGUI()
	{
		if (disable) {
			return;
		}
		
		yPos = 5;
		float xPos = 5;
		float width = ( Screen.width >= 960 || Screen.height >= 960 ) ? 320 : 160;
		float height = ( Screen.width >= 960 || Screen.height >= 960 ) ? 70 : 30;
		float heightPlus = height + 10;
		
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Initialize Facebook" ) )
		{
			FacebookAndroid.init();
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Is Session Valid?" ) )
		{
			var isValid = FacebookAndroid.isSessionValid();
			Debug.Log( "Facebook is session valid: " + isValid );
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Access Token" ) )
		{
			var accessToken = FacebookAndroid.getAccessToken();
			Debug.Log( "access token: " + accessToken );
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Login" ) )
		{
			var permissions = new string[] { "publish_actions", "user_games_activity" };
			FacebookAndroid.loginWithReadPermissions( permissions );
		}
			
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Logout" ) )
		{
			FacebookAndroid.logout();
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Image" ) )
		{
			var tex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
			tex.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0, false );
			var bytes = tex.EncodeToPNG();
			Destroy( tex );
			Facebook.instance.postImage( bytes, "im an image posted ", completionHandler );
		}		
		
		xPos = Screen.width - width - 5;
		yPos = 5;
		if( showAlternateButtons )
			secondColumnAdditionalButtonsGUI( xPos, width, height, heightPlus );
		else
			secondColumnButtonsGUI( xPos, width, height, heightPlus );
		
		if( GUI.Button( new Rect( xPos, yPos += ( heightPlus * 2 ), width, height ), "Toggle Alternate Buttons" ) )
		{
			showAlternateButtons = !showAlternateButtons;
		}		
	}
	
	
	void secondColumnButtonsGUI( float xPos, float width, float height, float heightPlus )
	{
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Graph Request (me)" ) )
		{
			// fire off a simple graph request and log the response
			Facebook.instance.graphRequest( "me", HTTPVerb.GET, ( error, obj ) => 
			{				
				if( error != null )
					return;
				
				if( obj == null )
					return;

				var dict = obj as Hashtable;				
				userId = dict["id"].ToString();

				Debug.Log( "me Graph Request finished: " );
				ResultLogger.logHashtable( dict );
			});
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Message" ) )
		{
			Facebook.instance.postMessage( "im posting this from Unity: " + Time.deltaTime, completionHandler );
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Message & More" ) )
		{
			Facebook.instance.postMessageWithLinkAndLinkToImage(
				"link post from Unity: " + Time.deltaTime, 
				"http://prime31.com", 
				"Prime31 Studios",
				"http://prime31.com/assets/images/prime31logo.png",
				"Prime31 Logo",
				completionHandler
			);
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Show Post Message Dialog" ) )
		{
			var parameters = new Dictionary<string,string>
			{
				{ "link", "http://prime31.com" },
				{ "name", "link name goes here" },
				{ "picture", "http://prime31.com/assets/images/prime31logo.png" },
				{ "caption", "the caption for the image is here" },
			};
			FacebookAndroid.showDialog( "stream.publish", parameters );
		}		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Friends" ) )
		{
			Facebook.instance.getFriends( completionHandler );
		}
	}
	
	
	void secondColumnAdditionalButtonsGUI( float xPos, float width, float height, float heightPlus )
	{
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Custom Graph Request" ) )
		{
			// platform/posts requires an access token with 'manage_pages' permission and the user must be an admin of the page
			Facebook.instance.graphRequest( "platform/posts", HTTPVerb.GET, completionHandler );
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Custom REST Request" ) )
		{
			var parameters = new Dictionary<string, string>();
			parameters.Add( "query", "SELECT uid,name FROM user WHERE uid=4" );
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get App Access Token" ) )
		{
			Facebook.instance.getAppAccessToken( "YOUR_FACEBOOK_APP_ID", "YOUR_FACEBOOK_APP_SECRET", ( token ) =>
			{
				Debug.Log( "app access token retrieved: " + token );
			});
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Score" ) )
		{
			// make sure you've fired off the graphRequest above to get the user's id. The params are
			// a string of the userId and a int of the score
			if( userId == null )
			{
				Debug.Log( "First call the 'me' graph request to gather the user's userId" );
				return;
			}
			
			Facebook.instance.postScore( userId, 250, ( didSucceed ) =>
			{
				Debug.Log( "score post suceeded? " + didSucceed );
			});
		}
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Scores" ) )
		{
			if( userId == null )
			{
				Debug.Log( "First call the 'me' graph request to gather the user's userId" );
				return;
			}
			
			Facebook.instance.getScores( userId, completionHandler );
		}
	}
	
	
	
	#endif	
}
