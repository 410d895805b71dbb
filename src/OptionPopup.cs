/*
 * Runs an options popup that edits sound effect and music volume, the auto-login switch and the
 * game language, and offers tutorial, customer support and data reset actions. SetupPopUp reads
 * the current language and calls ResetUI, which copies the stored profile values into private
 * pending fields and the sliders. The slider, toggle and language handlers change only those
 * pending fields. ApplySetting writes each changed field back to the user profile and engine
 * settings; Hide, ConfirmPressed and ClosePressed all call it. The data reset action opens a
 * message popup, and its confirm restores defaults and reruns ResetUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionPopup : PopupController {

	[SerializeField]
	private UISprite screenPlane;
	[SerializeField]
	private TweenScaleWithBounce animationObject;
	
	[SerializeField]
	private UIEnhancedImageButton tutorialButton;
	
	[SerializeField]
	private UIImageButton autoLoginThumb;
	[SerializeField]
	private UISprite autoLoginBG;
	
	[SerializeField]
	private UISlider sfxSlider;
	[SerializeField]
	private UISlider bgmSlider;

	[SerializeField]
	private UILabel versionLabel;

	[SerializeField]
	private UILabel languageBtnLabel;
	[SerializeField] 
	private UIEnhancedImageButton languageBtn;
	[SerializeField]
	private UIEnhancedImageButton langLeftBtn;
	[SerializeField]
	private UIEnhancedImageButton langRightBtn;
	
	[SerializeField]
	private GameObject tutorialManager;
	
	/// <summary>
	/// Pending values: they follow the UI and reach the profile only through ApplySetting.
	/// </summary>
	private float sfxVolume;
	private float bgmVolume;
	private GameLanguage selectedLanguage;

	/// <summary>
	/// Index into GameLanguage used by the arrow buttons, kept from 0 to the enum's member count
	/// minus one.
	/// </summary>
	private int languageIndex = 0;

	private bool autoLogin;
	
	private Definition def;
	private Configuration config;

	public override PopupType GetPopupType() 
	{
		return PopupType.Option;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) 
	{
		responseHandler = pHandler;
		
		List<string> langList = new List<string>();
		foreach(GameLanguage lang in System.Enum.GetValues(typeof(GameLanguage))) 
		{
			langList.Add( System.Enum.GetName(typeof(GameLanguage), lang));
		}
		// The profile language is cast to its int value, which works as an index only while
		// GameLanguage values are numbered 0, 1, 2 and so on.
		languageIndex = (int)Manager.UserProfileManager.CurrentLanguage;
		Debug.Log("SetupPopUp "+languageIndex);
		OnSelectedLanguage(languageIndex);

		autoLoginThumb.GetComponent<UIButtonEventDispatcher>().PressHandler += HandleAutoLoginButtonClick;
		
		// ResetUI fills the pending fields from the profile. Without it, an apply would write
		// their default zeros and false.
		ResetUI();
		
		isReady = true;
	}

	public override void Show() 
	{
		this.GetComponent<UIPanel>().enabled = true;
		
		// The screen plane sprite stays off until FinishShow, so it appears only after the open
		// tween ends.
		screenPlane.enabled = false;
		screenPlane.gameObject.active=true;

		isShowing = true;
		isReady = false;
		
		// play open animation
		if ( animationObject ) 
		{
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled=true;
		} 
		else 
		{
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide() 
	{
		// disable the screen plane
		screenPlane.enabled = false;

		isReady =false;
		
		// Settings are applied on every Hide, whatever press led to it, before the close tween
		// starts.
		ApplySetting();
		
		// play close animation
		if ( animationObject ) 
		{
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled=true;
		} 
		else 
		{
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() 
	{
		screenPlane.enabled = true;
		
		base.FinishShow();
	}
	
	public override void FinishHide() 
	{
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active=false;
		
		base.FinishHide();
		
		// destroy after hide
		GameObject.Destroy(this.gameObject);
	}

	public override void ConfirmPressed() 
	{
		// Show and Hide clear isReady, so presses made while a tween plays are dropped.
		if ( isReady && isShowing ) 
		{
			// Settings are written before the handler sees Confirm, so the handler reads the new
			// profile values.
			ApplySetting();
			if ( responseHandler != null ) 
			{
				responseHandler(PopupResponse.Confirm);
			}
			Manager.PopupManager.HidePopup( showTicket );
		}
	}

	public override void CancelPressed() 
	{
		// Cancel neither calls ApplySetting nor saves the option settings itself.
		if ( isReady && isShowing ) 
		{
			if ( responseHandler != null ) 
			{
				responseHandler(PopupResponse.Cancel);
			}
			
			Debug.Log( this.name+"- ClosePressed " );
			Manager.PopupManager.HidePopup(this.showTicket);
		}
	}
	
	public override void ClosePressed() 
	{
		if ( isReady && isShowing ) 
		{
			// Close applies the settings, notifies the handler, plays the close sound and hides
			// the popup. It then asks the profile manager to save the option settings.
			ApplySetting();
			if ( responseHandler != null ) 
			{
				responseHandler(PopupResponse.Close);
			}
			Debug.Log(this.name+"- ClosePressed ");
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.PopupClose);
			Manager.PopupManager.HidePopup(this.showTicket);
			Manager.UserProfileManager.SaveOptionSetting();
		}
	}
	
	public void TweenScaleEnd() 
	{
		Debug.Log("TweenScaleEnd");
	}

	private void ResetUI() {
		// Copies profile values into the pending fields and widgets. It runs at setup and again
		// after a data reset, so every step must be safe to repeat.
		UserProfileManager upm = Manager.UserProfileManager;
		
		if ( !upm.isPassedTutorial ) 
		{
			// The tutorial button is only ever disabled here, and TutorialPressed reads this flag
			// to ignore presses.
			tutorialButton.enabled = false;
		}

		sfxVolume = upm.SoundEffectVolume;
		sfxSlider.sliderValue = sfxVolume;
		
		bgmVolume = upm.BackgroundMusicVolume;
		bgmSlider.sliderValue = bgmVolume;
		
		autoLogin = upm.PVPAutoLogin;
		
		if ( upm.PVPAutoLogin ) 
		{
			// The thumb sits at x 80 when auto-login is on and at x 0 when it is off;
			// HandleAutoLoginButtonClick uses the same positions.
			autoLoginThumb.transform.localPosition = new Vector3(80, 0, 0);
		} 
		else 
		{
			autoLoginThumb.transform.localPosition = new Vector3(0, 0, 0);
		}
		
		// ResetUI runs again after a data reset, so the handlers are taken off before they are
		// added, and a release plays its sound once.
		UIEventListener.Get(sfxSlider.thumb.gameObject).onPress -= OnPressSFXThumb;
		UIEventListener.Get(bgmSlider.thumb.gameObject).onPress -= OnPressBGMThumb;
		UIEventListener.Get(sfxSlider.thumb.gameObject).onPress += OnPressSFXThumb;
		UIEventListener.Get(bgmSlider.thumb.gameObject).onPress += OnPressBGMThumb;
		
		// Music restarts at the stored volume, so a data reset is heard at once.
		Manager.Audio.SoundControl.PlayBGMWithVolume(bgmVolume);
		versionLabel.text = Manager.Version;
	}

	private void ApplySetting()
	{
		Debug.Log("ApplySetting");
		//background setting
		if(Manager.UserProfileManager.BackgroundMusicVolume != bgmVolume) {
			Manager.UserProfileManager.BackgroundMusicVolume = bgmVolume;
		}
		//sound effect setting
		if(Manager.UserProfileManager.SoundEffectVolume != sfxVolume) {
			// The effect volume also goes to NGUITools.soundVolume, the volume NGUI uses for its
			// UI sounds.
			NGUITools.soundVolume = sfxVolume;
			Manager.UserProfileManager.SoundEffectVolume = sfxVolume;	// set back value
		}
		//auto login setting
		if(Manager.UserProfileManager.PVPAutoLogin != autoLogin) {
			Manager.UserProfileManager.PVPAutoLogin = autoLogin;
			// The network event manager is told of the change after the profile holds the new
			// value.
			Manager.NetworkEventManager.AutoLoginChange();
		}
		//language
		if(Manager.UserProfileManager.CurrentLanguage != selectedLanguage) 
		{
			Manager.UserProfileManager.CurrentLanguage = selectedLanguage;
			// Localization is switched by the enum member's name, so GameLanguage member names
			// must match the language names Localization knows.
			Localization.instance.currentLanguage = System.Enum.GetName( typeof(GameLanguage), selectedLanguage);
		}
		
		// Sound volumes are reloaded on every call, even when nothing changed.
		Manager.Audio.ReloadSoundVolume();
	}

	void InfoPressed() 
	{
		Manager.M2Wrapper.ShowCustomerSupport();
		Debug.Log("InfoPressed");
	}

	void ResetDatePressed()
	{
		// These keys are the attributes the message popup reads, which gives a yes/no warning with
		// an empty title.
		Hashtable popupAttributes = new Hashtable();
		
		popupAttributes.Add("Title", string.Empty);
		popupAttributes.Add("Message", Localization.instance.Get("txt_RestoreDataMsg"));
		popupAttributes.Add(KEY_OK_BTN_LABEL, Localization.instance.Get("txt_Yes"));
		popupAttributes.Add("CancelButtonLabel", Localization.instance.Get("txt_No"));
		popupAttributes.Add("PopupIcon", "UI_popup_icon_warning");
		
		string id = ((int)PopupType.Massage).ToString();
		
		Definition popupDef = new Definition(id);
		popupDef.AttributeMap = popupAttributes;
		
		// The new popup answers through ResetDateResponse, not through this popup's response
		// handler.
		Manager.PopupManager.ShowPopup( new PopupHandler( ResetDateResponse) , popupDef);
		
		Debug.Log("ResetDatePressed");
	}
	
	void TutorialPressed() 
	{
		if ( !tutorialButton.enabled ) 
		{
			return;
		}
		
		// The tutorial manager object is created, then this popup is hidden before the scene load
		// starts.
		GameObject.Instantiate(tutorialManager); // Tutorial Mode
		Manager.PopupManager.HidePopup( showTicket );
		
		Manager.SceneManager.LoadSceneWithLoadingScreen( Scene.PlayGame );
	}
	void LangRightPressed()
	{
		languageIndex++;
		
		// Past the last member the index wraps to 0; with three languages, 2 goes to 0.
		if(languageIndex>System.Enum.GetValues(typeof(GameLanguage)).Length-1 )
		{
			languageIndex=0;
		}
		OnSelectedLanguage(languageIndex);
	}
	void LangLeftPressed()
	{
		languageIndex--;
		
		// Below 0 the index wraps to the last member; with three languages, 0 goes to 2.
		if(languageIndex<0)
		{
			languageIndex = System.Enum.GetValues(typeof(GameLanguage)).Length - 1;
		}
		
		OnSelectedLanguage(languageIndex);
	}
	private void OnSelectedLanguage( int langIdx )
	{
		// The index is cast straight to GameLanguage, so it names a member only for the in-range
		// indices the arrow handlers keep.
		selectedLanguage = (GameLanguage)langIdx;
		
		// Both lookups pass the candidate index, so the button shows its text in that language's
		// font before the language is applied. The font prefab path comes from a localization
		// entry.
		GameObject font = (GameObject)Resources.Load(Localization.instance.Get("Font_NanumGothicBold_32", langIdx));
		this.languageBtnLabel.font= font.GetComponent<UIFont>();
		this.languageBtnLabel.text = Localization.instance.Get("txt_Eng", langIdx);
	}
	
	void HandleAutoLoginButtonClick (GameObject sender) 
	{
		// Only the pending value flips; the profile changes in ApplySetting.
		autoLogin = !autoLogin;
		
		if ( autoLogin ) 
		{
			autoLoginThumb.transform.localPosition = new Vector3(80, 0, 0);
		} 
		else 
		{
			autoLoginThumb.transform.localPosition = new Vector3(0, 0, 0);
		}
	}
	
	void OnPressBGMThumb( GameObject go , bool pressed) 
	{
		// On release, the music replays at the pending volume as a preview, while the profile
		// keeps its old value.
		if ( !pressed ) 
		{
			Manager.Audio.SoundControl.PlayBGMWithVolume(bgmVolume);
		}
	}
	
	void OnBGMChange(float stepValue) 
	{
		// Slider movement only updates the pending music volume.
		bgmVolume = stepValue;
	}
	
	void OnPressSFXThumb( GameObject go , bool pressed) 
	{
		if ( !pressed ) 
		{
			// Releasing the effects thumb plays the alert sound at the pending volume, so the
			// player hears the new level.
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.AlertSound, sfxVolume);
		}
	}
	
	void OnSFXChange(float stepValue) 
	{
		// Slider movement only updates the pending effect volume.
		sfxVolume = stepValue;
	}
	
	void OnLanguageChange(string selectedItem) 
	{
		// Enum.Parse is case-sensitive here, and an unknown name throws ArgumentException.
		selectedLanguage = (GameLanguage)(int)System.Enum.Parse( typeof(GameLanguage),  selectedItem);
	}
	
	void TutorialResponse(PopupResponse response) {
		switch ( response ) 
		{
		case PopupResponse.Confirm:
			// Confirm goes through TutorialPressed, which still does nothing while the tutorial
			// button is disabled.
			TutorialPressed();
			break;
			
		case PopupResponse.Cancel:
			break;
			
		case PopupResponse.Close:
			break;
		}
	}
	
	void ResetDateResponse(PopupResponse response) 
	{
		switch ( response ) 
		{
		case PopupResponse.Confirm:
			//delete user config
			Manager.UserProfileManager.RestoreSetting();
			Manager.UserProfileManager.RestoreGameConfig();
			
			ResetUI();
			break;
			
		case PopupResponse.Cancel:
			break;
			
		case PopupResponse.Close:
			break;
		}
	}
}
