/*
 * Drives the hero selection screen. Start builds a row of status sprites per status object, loads
 * the selected hero's three stats and shows that hero, and on the first run gives 30 gems with a
 * gift popup. SetupUserProfile switches heroes by index, toggling the matching image, panel and
 * glow, lighting five pips per stat and writing description, level and stage text. Update polls
 * credits while no popup is shown and maps Escape to closing the top popup or going back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserProfilePanel : MonoBehaviour {

	public UIPanel[] heroPanel;
	public GameObject[] heroImages;
	public SelectHeroButton[] heroButton;

	public GameObject heroDesc;

	public UILabel heroInfo;

	public GameObject[] statusSpriteObject;

	public UIButtonEventDispatcher backBtn;
	public UIButtonEventDispatcher continueBtn;

	UserProfileManager userProfileMgr;

	private const string IMAGE_STATUS_ON = "hero_info_on";
	private const string IMAGE_STATUS_OFF = "hero_info_off";

	private const string KEY_STATUS_HP = "hpStatus";
	private const string KEY_STATUS_ATTACK = "attackStatus";
	private const string KEY_STATUS_RANGE = "rangeStatus";

	Dictionary<string, List<int>> statusValue;
	Dictionary<int, List<UISprite>> statusSprites;

	public void Start(){
		userProfileMgr = Manager.UserProfileManager;
		UserProfile userProfile = userProfileMgr.GetSelectedProfile();

		statusValue = new Dictionary<string, List<int>>();
		statusSprites = new Dictionary<int, List<UISprite>>();

		// statusSprites is keyed by row index, matching the stat order in each statusValue list: 0
		// HP, 1 attack, 2 range.
		for(int i=0; i<statusSpriteObject.Length; i++){
			UISprite[] sprite = statusSpriteObject[i].GetComponentsInChildren<UISprite>();
			statusSprites.Add(i, new List<UISprite>(sprite));
		}

		// SetupUserProfile checks ContainsKey before adding, so loading this key here does not
		// make a later Dictionary.Add throw.
		AddStatusValue(userProfileMgr.GetSelectedHero());

		// Hero keys have the form HeroN, so Substring(4) yields N and subtracting one gives the
		// zero-based index: Hero3 gives 2, which ConvertIndexToHeroName maps back to Hero3.
		SetupUserProfile (int.Parse(userProfileMgr.GetSelectedHero().Substring(4)) - 1 );

		// Send bonus gems for the beginning of the game
		if(!Manager.UserProfileManager.ReceivedWelcomeGift) {
			// With the flag set, later runs of Start skip this block.
			Manager.UserProfileManager.ReceivedWelcomeGift = true;
			Localization loc = Localization.instance;
			// Purchase is called with a negative gem amount, -30, matching the "X 30" shown in the
			// popup.
			Manager.UpgradeManager.Purchase(BuyUnit.Gems, -30);

			Hashtable popupAttrs = new Hashtable();
			popupAttrs.Add("Title", " ");
			popupAttrs.Add("MessagePosition", "0,50");
			popupAttrs.Add("Message", loc.Get("txt_StartGameGift"));
			popupAttrs.Add("Image", "icon_gem");
			popupAttrs.Add("ImagePosition", "-34,-30");
			popupAttrs.Add("ImageText", "X 30");
			popupAttrs.Add("ImageTextPosition", "34,-30");
			popupAttrs.Add("OKButtonLabel", loc.Get("txt_OK"));
			popupAttrs.Add("OKButtonPosition", "0,-120");
			popupAttrs.Add("CancelButtonVisible", "False");
			popupAttrs.Add("CloseButtonVisible", "False");

			// The popup definition key is the numeric value of PopupType.Massage written as a
			// string.
			string popupDefKey = ((int)PopupType.Massage).ToString();
			Definition popupDef = new Definition(popupDefKey);
			popupDef.AttributeMap = popupAttrs;
			Manager.PopupManager.ShowPopup(null, popupDef);
		}
	}

	// Register button click event receiver
	void OnEnable () {
		if (backBtn != null) {
			backBtn.ClickHandler +=  HandleBackButtonClick;
		}

		if (continueBtn != null) {
			continueBtn.ClickHandler += HandleContinueButtonClick;
		}
	}
	
	void OnDisable () {
		if (backBtn != null) {
			backBtn.ClickHandler -= HandleBackButtonClick;
		}

		if (continueBtn != null) {
			continueBtn.ClickHandler -= HandleContinueButtonClick;
		}
	}
	
	void HandleBackButtonClick(GameObject sender) {
		Manager.SceneManager.OnClickBack();
	}

	void HandleContinueButtonClick(GameObject sender) {
		Manager.SceneManager.OnClickContinue();
	}

	void Update(){
		PopupManager popupMgr = Manager.PopupManager;
		// Refresh gem count
		if(!popupMgr.IsShowing) {
			Manager.M2Wrapper.GetCredits();
		}

		// handling hard key press
		if (Input.GetKeyUp (KeyCode.Escape)) {
			// Escape closes the most recent popup if one is open, and otherwise acts like the back
			// button.
			if(popupMgr.IsShowing) {
				popupMgr.HideLastPopup();
			} else {
				Manager.SceneManager.OnClickBack();
			}
		}
	}

	public bool SetupUserProfile( int summonIndex  ){
		string key = ConvertIndexToHeroName (summonIndex);
		userProfileMgr.SetSelectedHero ( key );
		UserProfile profile = userProfileMgr.GetSelectedProfile ();
		
		for ( int i = 0; i < heroPanel.Length; i++)
		{
			if(summonIndex == i){
				// The loop runs over heroPanel, so heroImages and heroButton must have at least as
				// many entries.
				heroImages[i].active = true;
				heroPanel [i].enabled = true;
				heroButton [i].GlowImage.enabled = true;
			}
			else{
				heroImages[i].active = false;
				heroPanel [i].enabled = false;
				heroButton [i].GlowImage.enabled = false;
			}

		} 

		if(!statusValue.ContainsKey(key)){
			AddStatusValue(key);
		}

		List<int> status = statusValue[key];
		for(int i=0; i<status.Count; i++){

			// Each stat row has five pips, and pip j is lit when j is below the stat value: a
			// value of 3 lights pips 0 to 2, and 5 or more lights all five.
			for(int j=0; j<5; j++){

				statusSprites[i][j].spriteName = j < status[i] ? IMAGE_STATUS_ON : IMAGE_STATUS_OFF;
				
			}
			
		}

		ArmyUnitConfiguration armyUnitConfig = Manager.ArmyUnitConfig;
		Definition armyUnitDef = armyUnitConfig.GetDefinitionByInternalKey(key);
		
		heroDesc.GetComponent<UILabel>().text = Localization.instance.Get(armyUnitDef.GetAttributeValue("Description"));

		// Caps the stage shown at 20, so stage 25 appears as 20.
		int stageLevel = userProfileMgr.GetSelectedProfile().CurrentStage > 20 ? 20 : userProfileMgr.GetSelectedProfile().CurrentStage;
		heroInfo.text = Localization.instance.Get("txt_Level") + profile.HeroLevel + " " +  Localization.instance.Get(armyUnitDef.GetAttributeValue("name")) + "\n";
		heroInfo.text += Localization.instance.Get("txt_Stage") + " " + userProfileMgr.GetSelectedProfile().CurrentDungeon + " - " + stageLevel;

		return true;
	}

	// Localization callback
	public void OnLocalize (Localization loc){
		Debug.Log("OnLocalize called");
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile ();
		// Rebuilds the same text with the given Localization, taking the name key as txt_ plus
		// HeroKey plus Name and showing CurrentStage without the cap of 20; it relies on
		// userProfileMgr set in Start.
		heroInfo.text = loc.Get("txt_Level") + userProfile.HeroLevel + " " + loc.Get("txt_" + userProfile.HeroKey + "Name") + "\n";
		heroInfo.text += loc.Get("txt_Stage") + " " + userProfileMgr.GetSelectedProfile().CurrentDungeon + " - " + userProfileMgr.GetSelectedProfile().CurrentStage;
	}

	void AddStatusValue(string heroKey){
		ArmyUnitConfiguration armyUnitConfig = Manager.ArmyUnitConfig;
		Definition armyUnitDef = armyUnitConfig.GetDefinitionByInternalKey(heroKey);

		List<int> value = new List<int>();

		// Each stat attribute must be a string holding an integer; the cast or int.Parse throws
		// otherwise, and the order HP, attack, range decides the row each stat fills.
		value.Add( int.Parse((string)armyUnitDef.AttributeMap[KEY_STATUS_HP]) );
		value.Add( int.Parse((string)armyUnitDef.AttributeMap[KEY_STATUS_ATTACK]) );
		value.Add( int.Parse((string)armyUnitDef.AttributeMap[KEY_STATUS_RANGE]) );

		// Dictionary.Add throws on a duplicate key; Start calls this on a new, empty dictionary,
		// and SetupUserProfile checks first.
		statusValue.Add(heroKey, value);
	}

	/// <summary>
	/// Reverses the Substring(4) parse in Start: index 0 gives Hero1.
	/// </summary>
	string ConvertIndexToHeroName (int index){
		return "Hero" + (index + 1);
	}
	
}
