/*
 * Drives the title screen: it caches the buttons' position tweens, wires click handlers, and shows
 * popups through Manager.PopupManager for options, support, the banner, quitting and required or
 * optional updates. Start must run before AnimationEnd, which enables the cached tweens and starts
 * the background music. Each frame, Update handles Escape, watches the profile's update data to
 * raise the update popup, and requests credits whenever no popup is open. Flags shared by Update
 * and the popup callbacks track which popup is on screen, so Escape closes the right one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleEventListener : MonoBehaviour 
{
	[SerializeField] private SoundControl soundControl;
	[SerializeField] private AudioClip introSFX;
	[SerializeField] private GameObject startBt;
	[SerializeField] private GameObject optionBt;
	[SerializeField] private GameObject moregameBt;
	[SerializeField] private GameObject likeBt;
	[SerializeField] private GameObject supportBt;
	[SerializeField] private GameObject privacyBt;
	[SerializeField] private GameObject advBt;
	[SerializeField] private UILabel startBtLabel;
	[SerializeField] private UILabel optionBtLabel;
	[SerializeField] private UILabel moregameBtLabel;
	[SerializeField] private tk2dSprite titleSprite;
	[SerializeField] private tk2dSprite subTitleSprite;

	/// <summary>
	/// Cached in Start and enabled only in AnimationEnd, so the buttons stay put until that call.
	/// </summary>
	private TweenPosition startBtTween;
	private TweenPosition optionBtTween;
	private TweenPosition moregameBtTween;
	private TweenPosition privacyBtTween;
	private TweenPosition likeBtTween;
	private TweenPosition supportBtTween;
	private TweenPosition advBtTween;
	
	/// <summary>
	/// Set on the first Start click so repeated clicks do not queue more scene loads.
	/// </summary>
	private bool passStartGame = false;
	/// <summary>
	/// True while the quit confirmation is believed open; Update and PressExitPopup both change it.
	/// </summary>
	private bool exitPopupShowed = false;
	/// <summary>
	/// Once true, the optional update popup is not shown again on this screen; the required one
	/// ignores it.
	/// </summary>
	private bool showedForceUpdatePopup = false;
	/// <summary>
	/// True while either update popup is open; cleared by its OK or Cancel response, or by Escape
	/// when closing is allowed.
	/// </summary>
	private bool showingForceUpdatePopup = false;
	/// <summary>
	/// Starts true and is set false only by the required update popup, so Escape can dismiss only
	/// the optional one.
	/// </summary>
	private bool canCloseForceUpdatePopup = true;
	/// <summary>
	/// Filled in OnEnable; OnClickAdv reads its imgUrl key and OnClickBannerPopup its url key.
	/// </summary>
	Dictionary<string, string> advBanner;
	
	// Use this for initialization
	void Start () 
	{
		Manager.Audio.StopBackgroundMusic();
		
		startBtTween = startBt.GetComponent<TweenPosition>();
		optionBtTween = optionBt.GetComponent<TweenPosition>();
		moregameBtTween = moregameBt.GetComponent<TweenPosition>();
		privacyBtTween = privacyBt.GetComponent<TweenPosition>();
		likeBtTween = likeBt.GetComponent<TweenPosition>();
		supportBtTween = supportBt.GetComponent<TweenPosition>();
		advBtTween = advBt.GetComponent<TweenPosition>();
		
		// Applies the logo for the saved language; OptionPopupResponse calls it again after a
		// language change.
		ChangeLogo();
	}
	
	/// <summary>
	/// Handlers are attached only to buttons that carry a UIButtonEventDispatcher.
	/// </summary>
	private void OnEnable()
	{
		UIButtonEventDispatcher startBtDispatcher = startBt.GetComponent<UIButtonEventDispatcher>();
		if(startBtDispatcher != null)
		{
			startBtDispatcher.ClickHandler += OnClickStartGame;
		}
		
		UIButtonEventDispatcher optionBtDispatcher = optionBt.GetComponent<UIButtonEventDispatcher>();
		if(optionBtDispatcher != null)
		{
			optionBtDispatcher.ClickHandler += OnClickOption;
		}

		UIButtonEventDispatcher moreGameBtDispatcher = moregameBt.GetComponent<UIButtonEventDispatcher>();
		if(moreGameBtDispatcher != null)
		{
			moreGameBtDispatcher.ClickHandler +=OnClickMoreGame;
		}
		
		UIButtonEventDispatcher privacyBtDispatcher = privacyBt.GetComponent<UIButtonEventDispatcher>();
		if(privacyBtDispatcher != null)
		{
			privacyBtDispatcher.ClickHandler += OnClickPrivacy;
		}
	
		UIButtonEventDispatcher likeBtDispatcher = likeBt.GetComponent<UIButtonEventDispatcher>();
		if(likeBtDispatcher != null)
		{
			likeBtDispatcher.ClickHandler += OnClickLike;
		}
		
		UIButtonEventDispatcher supportBtDispatcher = supportBt.GetComponent<UIButtonEventDispatcher>();
		if(supportBtDispatcher != null)
		{
			supportBtDispatcher.ClickHandler += OnClickSupport;
		}

		ForceUpdateData? data = Manager.UserProfileManager.ForceUpdateData;
		Manager.M2Wrapper.LoadAdvBanner();
		advBanner = Manager.M2Wrapper.GetAdvBanner();
		// With no banner entries the ad button and its children are deactivated, so it takes no
		// clicks.
		if(advBanner.Count > 0)
		{
			UIButtonEventDispatcher advBtDispatcher = advBt.GetComponent<UIButtonEventDispatcher>();
			if(advBtDispatcher != null)
			{
				advBtDispatcher.ClickHandler += OnClickAdv;
			}
		}
		else
		{
			advBt.SetActiveRecursively(false);
		}
	}
	
	private void OnClickStartGame(GameObject sender)
	{
		Debug.Log("OnClickStartGame");
		if(passStartGame == false)
		{
			// WaitAndPlay waits 0.2 seconds before loading the user profile scene.
			StartCoroutine(WaitAndPlay(0.2f));
			passStartGame = true;
		}
	}

	//Option Button
	private void OnClickOption(GameObject sender)
	{
		// Popup types are selected by the enum's integer value written as a string.
		string popupID = ((int)PopupType.Option).ToString();
		Definition optionPopupDef = new Definition(popupID);	
		Manager.PopupManager.ShowPopup(OptionPopupResponse, optionPopupDef);
	}
	
	private void OnClickMoreGame(GameObject sender)
	{
		Application.OpenURL("http://moregames.example/moregame/");	
	}
	
	private void OnClickPrivacy(GameObject sender)
	{
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PrivacyPolicy);
	}
	
	private void OnClickLike(GameObject sender)
	{
		Application.OpenURL("http://community.example/pages/Game-Community/000000000000000");
	}
	
	private void OnClickSupport(GameObject sender)
	{	
		// Offline, a localized connection-error popup with only an OK label is shown instead, with
		// no response handler.
		if(Manager.NetworkEventManager.IsConnectedToInternet())
		{
			Manager.M2Wrapper.ShowCustomerSupport();
		}
		else
		{
			Localization localize = Localization.instance;
			
			Hashtable param = new Hashtable();
			param.Add("PopupIcon", "UI_popup_icon_warning");
			param.Add("Title", localize.Get("txt_ConnectionError"));
			param.Add("Message", localize.Get("txt_NetworkErrorMsg"));
			param.Add("OKButtonLabel", localize.Get("txt_OK"));
			
			string id = ((int)PopupType.Massage).ToString();
			Definition popupDef = new Definition(id);
			popupDef.AttributeMap = param;
			Manager.PopupManager.ShowPopup(null, popupDef);
		}
	}
	
	private void OnClickAdv(GameObject sender)
	{	
		// The banner popup hides its OK and Close buttons and shows the banner image.
		if(Manager.NetworkEventManager.IsConnectedToInternet())
		{
			Hashtable param = new Hashtable();
			param.Add("imgUrl",advBanner["imgUrl"]);
			param.Add("OKButtonVisible", "false");
			param.Add("CloseButtonVisible", "false");
			
			string popupID = ((int)PopupType.Banner).ToString();
			Definition optionPopupDef = new Definition(popupID);	
			optionPopupDef.AttributeMap = param;
			Manager.PopupManager.ShowPopup(OnClickBannerPopup, optionPopupDef);
		}
		else
		{
			Localization localize = Localization.instance;
			
			Hashtable param = new Hashtable();
			param.Add("PopupIcon", "UI_popup_icon_warning");
			param.Add("Title", localize.Get("txt_ConnectionError"));
			param.Add("Message", localize.Get("txt_NetworkErrorMsg"));
			param.Add("OKButtonLabel", localize.Get("txt_OK"));
			
			string id = ((int)PopupType.Massage).ToString();
			Definition popupDef = new Definition(id);
			popupDef.AttributeMap = param;
			Manager.PopupManager.ShowPopup(null, popupDef);
		}
	}
	
	/// <summary>
	/// Only Confirm acts, opening the url stored with the banner.
	/// </summary>
	private void OnClickBannerPopup(PopupResponse response)
	{
		switch (response)
		{
		case PopupResponse.Confirm:
			Application.OpenURL(advBanner["url"]);
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	
	private IEnumerator WaitAndPlay(float delay) 
	{
		yield return new WaitForSeconds(delay);
		
		Manager.SceneManager.LoadSceneWithLoadingScreen( Scene.UserProfile);

	}
	// Update is called once per frame
	void Update () 
	{
		// Escape closes, in this order of priority, the update popup (only when closing is
		// allowed), else the top popup, else it opens the quit confirmation.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(showingForceUpdatePopup)
			{
				if(canCloseForceUpdatePopup)
				{
					Manager.PopupManager.HideLastPopup();
					showingForceUpdatePopup = false;
				}
				
			}
			else if(Manager.PopupManager.IsShowing)
			{
				// Either way the top popup is hidden; clearing the flag lets the next Escape with
				// no popup ask again.
				if(exitPopupShowed)
				{
					exitPopupShowed = false;
					Manager.PopupManager.HideLastPopup();
				}
				else
				{
					Manager.PopupManager.HideLastPopup();
				}
			}
			else
			{			
				// Set before the popup opens so the update logic below can close it if update data
				// arrives.
				exitPopupShowed = true;

				Localization localize = Localization.instance;
				
				Hashtable param = new Hashtable();		
				param.Add("Title", " ");
				param.Add("Message", localize.Get("txt_QuitMessage"));
				param.Add("OKButtonLabel", localize.Get("txt_OK"));
				param.Add("CancelButtonLabel", localize.Get("txt_Cancel"));
				param.Add("CloseButtonVisible", "false");
				
				string id = ((int)PopupType.Massage).ToString();
				Definition def = new Definition(id);
				def.AttributeMap = param;
				Manager.PopupManager.ShowPopup(PressExitPopup, def);
			}
		}
		
		ForceUpdateData? data = Manager.UserProfileManager.ForceUpdateData;
		// On each frame with update data and no update popup open, a required update (Value true)
		// shows a popup with only OK that Escape cannot close; an optional one shows OK and
		// Cancel, once per screen.
		if(data.HasValue == true && showingForceUpdatePopup == false)
		{
			// This branch does not check showedForceUpdatePopup, so after OK the popup is raised
			// again on the next frame while the data is still set.
			if(data.Value.Value == true)
			{
				//임시 처리, 강제 팝업이 뜨기전에 exit 팝업이 떠있을 경우 해당 팝업을 닫는다
				if(exitPopupShowed == true)
				{
					Manager.PopupManager.HideLastPopup();
					exitPopupShowed = false;
				}
				
				showedForceUpdatePopup = true;
				showingForceUpdatePopup = true;
				canCloseForceUpdatePopup = false;
				Localization localize = Localization.instance;
				Hashtable param = new Hashtable();		
				param.Add("Title", localize.Get("txt_Warning"));
				param.Add("Message", localize.Get(data.Value.Message));
				param.Add("OKButtonLabel", localize.Get("txt_OK"));
				param.Add("CloseButtonVisible", "false");
				
				string id = ((int)PopupType.Massage).ToString();
				Definition def = new Definition(id);
				def.AttributeMap = param;
				Manager.PopupManager.ShowPopup(HandleForceUpdatePopupPressed, def);
			}
			else 
			{
				if(showedForceUpdatePopup == false)
				{
					//임시 처리, 강제 팝업이 뜨기전에 exit 팝업이 떠있을 경우 해당 팝업을 닫는다
					if(exitPopupShowed == true)
					{
						Manager.PopupManager.HideLastPopup();
						exitPopupShowed = false;
					}
					
					showedForceUpdatePopup = true;
					showingForceUpdatePopup = true;
					Localization localize = Localization.instance;
					Hashtable param = new Hashtable();		
					param.Add("Title", localize.Get("txt_Warning"));
					param.Add("Message", localize.Get(data.Value.Message));
					param.Add("OKButtonLabel", localize.Get("txt_OK"));
					param.Add("CancelButtonLabel", localize.Get("txt_Cancel"));
					param.Add("CloseButtonVisible", "false");
					
					string id = ((int)PopupType.Massage).ToString();
					Definition def = new Definition(id);
					def.AttributeMap = param;
					Manager.PopupManager.ShowPopup(HandleForceUpdatePopupPressed, def);
				}
			}
		}
		// Credits are requested on every frame in which no popup is shown.
		if(Manager.PopupManager.IsShowing == false)
		{
			Manager.M2Wrapper.GetCredits();
		}
	}

	/// <summary>
	/// Confirm quits the application; Cancel clears the quit flag; other responses leave it
	/// unchanged.
	/// </summary>
	private void PressExitPopup(PopupResponse response)
	{
		if (response == PopupResponse.Confirm) 
		{
			exitPopupShowed = true;
			Application.Quit();
		}
		else if (response == PopupResponse.Cancel) 
		{
			exitPopupShowed = false;
		}
	}
	
	/// <summary>
	/// Confirm opens the store page chosen by comparing Manager.CurrentStore with the Store enum's
	/// names, with a fallback for any other store, then clears the showing flag and asks the
	/// profile manager for the update reward.
	/// </summary>
	private void HandleForceUpdatePopupPressed(PopupResponse response)
	{
		switch(response)
		{
		case PopupResponse.Confirm:
			if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Google))
			{
				Application.OpenURL("market://details?id=com.example.google.defense");	
			}
			else if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Olleh))
			{
				Application.OpenURL("http://market.olleh.com/appDetail?ptype=C&pid=OLLEH_APP_ID");
			}
			else
			{
				Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.example.amazon.defense");
			}
			showingForceUpdatePopup = false;
			Manager.UserProfileManager.GetUpdateReward();
			break;
		case PopupResponse.Cancel:
			// showedForceUpdatePopup stays set, so the optional popup does not come back.
			showingForceUpdatePopup = false;
			break;
		}
	}
	
	/// <summary>
	/// Quits only when the option text equals the localized OK label, so the match depends on the
	/// current language.
	/// </summary>
	public void OnAlertClosed(string option)
	{
		Localization localize = Localization.instance;
		
		if (option.Equals(localize.Get("txt_OK")))
		{
			Application.Quit();
		}
	}

	//Change Language
	private void OptionPopupResponse(PopupResponse response)
	{
		// Popup animation-finish notifications are ignored; any other response reloads the fonts
		// and the logo.
		if(response == PopupResponse.FinishHide || response == PopupResponse.FinishShow || response == PopupResponse.FinishShow)
		{
			return;
		}
		
		int lang = (int)Manager.UserProfileManager.CurrentLanguage;
		
		Debug.Log("OptionPopupResponse " + lang);
		
		// The font prefab path is itself a localized string for the current language index, and
		// the loaded object must carry a UIFont.
		GameObject obj = Resources.Load(Localization.instance.Get("Font_NanumGothicTitle_40", lang)) as GameObject;
		startBtLabel.font = obj.GetComponent<UIFont>();

		obj = Resources.Load(Localization.instance.Get("Font_NanumGothicBold_32", lang)) as GameObject;
		optionBtLabel.font = obj.GetComponent<UIFont>();
		// The more-games label shares the option label's font instead of loading its own.
		moregameBtLabel.font = optionBtLabel.font;
		
		ChangeLogo();		
	}
	
	private void ChangeLogo()
	{
		// Languages without a case leave both sprites unchanged; both Chinese variants share the
		// title sprite and differ only in the subtitle.
		switch(Manager.UserProfileManager.CurrentLanguage)
		{
		case GameLanguage.English:
			titleSprite.spriteId = titleSprite.GetSpriteIdByName("logo_DNF_EN");
			subTitleSprite.spriteId = subTitleSprite.GetSpriteIdByName("logo_def");
			break;
		case GameLanguage.Japanese:
			titleSprite.spriteId = titleSprite.GetSpriteIdByName("logo_DNF_JP");
			subTitleSprite.spriteId = subTitleSprite.GetSpriteIdByName("logo_def_JP");
			break;
		case GameLanguage.Korean:
			titleSprite.spriteId = titleSprite.GetSpriteIdByName("logo_DNF_KR");
			subTitleSprite.spriteId = subTitleSprite.GetSpriteIdByName("logo_def_KR");
			break;
		case GameLanguage.zh_HanS:
			titleSprite.spriteId = titleSprite.GetSpriteIdByName("logo_DNF_CH");
			subTitleSprite.spriteId = subTitleSprite.GetSpriteIdByName("logo_def_CH_S");
			break;
		case GameLanguage.zh_HanT:
			titleSprite.spriteId = titleSprite.GetSpriteIdByName("logo_DNF_CH");
			subTitleSprite.spriteId = subTitleSprite.GetSpriteIdByName("logo_def_CH_T");
			break;
		}
	}

	public void AnimationStart()
	{
	}
	
	public void PlaySFX()
	{
		Manager.Audio.Play(introSFX);
	}

	/// <summary>
	/// Must follow Start, which fills the tween references; the music clip comes from the scene's
	/// SoundControl.
	/// </summary>
	public void AnimationEnd()
	{
		startBtTween.enabled = true;
		optionBtTween.enabled = true;
		moregameBtTween.enabled = true;
		privacyBtTween.enabled = true;
		likeBtTween.enabled = true;
		supportBtTween.enabled = true;
		advBtTween.enabled = true;
		Manager.Audio.PlayBackgroundMusic(soundControl.BgmSound);
	}
}
