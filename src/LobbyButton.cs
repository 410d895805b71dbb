/*
 * Loads the lobby scene when the device is online and passes the network acceptance test;
 * otherwise it shows a warning popup. A press toggles the glow sprite.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Lobby button.
/// </summary>
public class LobbyButton : MonoBehaviour {
	
	public UISprite glow;

	// Use this for initialization
	public void Start () {
		
	}
	
	/// <summary>
	/// Raises the lobby button event.
	/// </summary>
	public virtual void OnClick () {
		bool isNetworkAvailable = Manager.NetworkEventManager.IsConnectedToInternet();
		bool networkAcceptable = Manager.NetworkEventManager.PassAcceptanceTest();

		if (isNetworkAvailable && networkAcceptable){		
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		}else{
			Localization local = Localization.instance;
			Hashtable data = new Hashtable();
			data.Add("PopupIcon", "UI_popup_icon_warning");
			data.Add("Title", local.Get("txt_Warning"));
			// When both checks fail, the no-connection message is the one shown.
			if(!isNetworkAvailable){
				data.Add("Message", local.Get("txt_JoinBattle"));
			}else if(!networkAcceptable){
				data.Add("Message", local.Get("txt_NetworkSlowMsg"));
			}
			data.Add("OKButtonLabel", local.Get("txt_OK"));
			string alretKey = ((int)PopupType.Massage).ToString();
			
			// The popup type's integer value, as a string, is the definition key; the attribute
			// map supplies the texts.
			Definition alertDef = new Definition(alretKey);
			alertDef.AttributeMap = data;
			// A null callback means the popup's response is ignored.
			Manager.PopupManager.ShowPopup(null, alertDef);
		}
	}
	
	public void OnPress(bool isPressed){
		if(isPressed){
			glow.enabled = true;
		}else{
			glow.enabled = false;
		}
	}
}
