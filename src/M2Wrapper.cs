/*
 * Connects the game to the ad, messaging and store SDKs. It shows or hides banners per scene,
 * loads a one-time featured takeover on resume, reads banner links from the SDK's cargo JSON, and
 * turns received credits and completed purchases into gem or coin grants with a popup. Credits
 * arrive on two paths: messages fetched through CheckMessages are only added to CachedGems and
 * paid out later by GetCredits, while messages delivered to the offer-wall listener are paid out
 * at once. Purchases start in PurchasePackage, which opens a loading popup that every success,
 * failure or cancel handler closes first. All grants go through UpgradeManager.Purchase with a
 * negative amount.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class M2Wrapper : MonoBehaviour {

	public const string KEY_BANNER_URL 	 = "url";
	public const string KEY_BANNER_IMG_URL  = "imgUrl";
	/// <summary>
	/// Filled by LoadAdvBanner with one url/imgUrl pair per valid banner; null until that method
	/// first runs.
	/// </summary>
	private List<Dictionary<string, string>> advBanner;

	public Muneris munerisInstance;
	/// <summary>
	/// Static, so the featured takeover is offered at most once per process, across all instances.
	/// </summary>
	public static bool isShowedTackover = false;
	/// <summary>
	/// Set by PurchasePackage and read by the purchase handlers to close that exact popup; when it
	/// is null they force-hide any loading popup instead.
	/// </summary>
	private MessagePopup loadingPopup;

	public void GetCredits()
	{
		// Reads the gems cached by M2MessageDelegate; zero or less does nothing.
		int credits = Manager.UserProfileManager.CachedGems;

		if(credits > 0)
		{
			// The cache is cleared before granting, so a second call reads zero and cannot pay the
			// same credits twice.
			Manager.UserProfileManager.CachedGems = 0;

			Localization localization = Localization.instance;

			Hashtable parameters = new Hashtable();
			parameters.Add("Title", localization.Get("txt_Gems"));
			// A negative price credits the player. Example: 50 cached gems become Purchase(Gems,
			// -50) and a popup reporting 50.
			Manager.UpgradeManager.Purchase(BuyUnit.Gems, -credits);
			
			parameters.Add("Message", string.Format(localization.Get("txt_ReceivedGems"), credits));
			parameters.Add("PopupIcon", "icon_caution");
			parameters.Add("OKButtonLabel", localization.Get("txt_OK"));
			string popupKey = ((int)PopupType.Massage).ToString();
			Definition popupDefinition = new Definition(popupKey);
			popupDefinition.AttributeMap = parameters;

			Manager.PopupManager.ShowPopup(null, popupDefinition);
		}
	}
	
	void Start()
	{
		// Routes the SDK instance's event messages to this GameObject; PurchasePackage sets it
		// again right before a purchase.
		this.munerisInstance.eventMessageTarget = this.gameObject;
	}

	public void LoadAdsWithScene(Scene targetScene)
	{
		// Gameplay scenes hide the banner. The main menu hides it but still checks messages.
		// Profile, upgrade and lobby screens load a banner and check messages. Any other scene
		// leaves the ad state unchanged.
		switch (targetScene)
		{
			// Hide Ads
			case Scene.PlayGame:
			case Scene.OP_Slayer:
			case Scene.OP_Gunner:
			case Scene.OP_Mage:
				HideBannerAds();
				break;
			
			case Scene.MainMenu:
				HideBannerAds();
				CheckMessages();
			break;
			
			// Show/Reloac Ads
			case Scene.UserProfile:
			case Scene.UpgradeMenu:
			case Scene.Lobby:
				LoadBannerAds();
				CheckMessages();
				break;
			default:
				break;
		}
	}

	void OnApplicationPause(bool pause)
	{// "pause" is True when the App enter to background. 

		// On return to the foreground, a featured takeover is requested only on the main menu,
		// profile or map selection screens, and M2TakeoverDelegate still lets it show only once.
		if(!pause)
		{
			if (Manager.SceneManager.CurrentScene == Scene.MainMenu || 
			    Manager.SceneManager.CurrentScene == Scene.UserProfile || 
			    Manager.SceneManager.CurrentScene == Scene.MapSelection)
			{
				LoadFeaturedAds();
			}
		}

	}
	
	#region Complete Action

	public void CompleteAction(string actionName)
	{
		// The saved PlayerPrefs key marks the action as reported, so each action name reaches the
		// SDK once, even across sessions, until saved preferences are cleared.
		if(!PlayerPrefs.HasKey(actionName))
		{
			PlayerPrefs.SetInt(actionName , 1);
			Muneris.CompleteAction(actionName);
		}
	}
	
	public void CheckMessages()
	{
		Muneris.MessageType[] myMessageTypes = {Muneris.MessageType.LOCAL, Muneris.MessageType.GLOBAL};
		// Results go to M2MessageDelegate, which only caches credits; GetCredits must be called
		// afterwards to grant them.
		Muneris.CheckMessages(myMessageTypes, new M2MessageDelegate());
	}
	#endregion
	
	#region Banner
	public Dictionary<string, string> GetAdvBanner()
	{
		// Picks a random loaded banner. With none loaded it returns a new empty dictionary rather
		// than null, so callers must check for the url keys.
		if(this.advBanner != null && this.advBanner.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, advBanner.Count);
			
			return advBanner[index];
		}	
		
		return new Dictionary<string, string>();
	}
	
	/// <summary>
	/// Load Banner from envar
	/// if the banner json value exist, then get advBanner value and put in advBanner list.
	/// we support multiple banner.
	/// </summary>
	public void LoadAdvBanner()
	{
		Debug.Log("Load Banner....");
		// If the cargo call throws, a warning is logged and the string stays empty, which skips
		// parsing.
		string jsonString = string.Empty;
		try{
			jsonString =  Muneris.GetCargo(); 
		}
		catch (Exception e)
		{
			Debug.LogWarning("Fail to get Envar, " + e.Message);
		}
		
		// The list is rebuilt on every call, so banners from an earlier load are dropped even when
		// this load finds none.
		this.advBanner = new List<Dictionary<string, string>>(); 
		if(jsonString != null && jsonString != string.Empty)
		{
			IDictionary json = MiniJSON.Json.Deserialize(jsonString) as IDictionary;
			
			foreach(string idKey in json.Keys)
			{
				// Only the advBanner entry is read; its value maps banner ids to objects holding
				// url and imgUrl.
				if(idKey == "advBanner")
				{
					IDictionary advJson = json[idKey] as IDictionary;
					
					Dictionary<string, string> param = new Dictionary<string, string>();
					
					foreach (string key in advJson.Keys)
					{
						// Entries whose value is not an object are skipped without a log; objects
						// missing either field are logged and skipped.
						if(advJson[key] is IDictionary)
						{
							IDictionary validJson = advJson[key] as IDictionary;
							if(validJson.Contains(KEY_BANNER_URL) && validJson.Contains(KEY_BANNER_IMG_URL))
							{
								param = new Dictionary<string, string>();
								param.Add(KEY_BANNER_URL, (string)validJson[KEY_BANNER_URL]);
								param.Add(KEY_BANNER_IMG_URL, (string)validJson[KEY_BANNER_IMG_URL]);
								this.advBanner.Add(param);
								Debug.Log ("add banner id " + key + " : " + (string)validJson[KEY_BANNER_URL] + " : " +  (string)validJson[KEY_BANNER_IMG_URL]);
							}
							else
							{	
								Debug.Log ("Banner id(" + key + ") url or imgUrl is missing, check envar setting");
							}
						}
					}				
				}
			}
		}		
	}
	#endregion
	#region Offer wall
	
	public bool HasOffers()
	{
		return Muneris.HasOffers();
	}
	
	public void ShowOffers()
	{
		
		// Music stops while the offer wall is open; OfferDelegate resumes it when the takeover is
		// dismissed or fails to load.
		Manager.Audio.StopBackgroundMusic();

		Debug.Log (">>>>>> M2Wrapper: ShowOffers");
		Muneris.ShowOffers(new OfferDelegate());
	}
	
	/// <summary>
	/// For Offerwall and Load Bannr. 
	/// </summary>
	private class OfferDelegate : Muneris.OfferListener, Muneris.TakeoverListener, Muneris.MessageListener
	{				

		public void DidFailedToLoadTakeover()
		{
			Manager.Audio.ResumeBackgroundMusic();
			Debug.LogError("Takeover load has failed");
		}

		public void DidFinishedLoadingTakeover()
		{
			Debug.Log("Takeover has finished loading");
		}

		public void OnDismissTakeover()
		{
			Manager.Audio.ResumeBackgroundMusic();
			Debug.Log("Takeover has been dismissed");
		}

		/// <summary>
		/// Blocks the takeover in gameplay, upgrade and privacy-policy scenes and allows it
		/// everywhere else.
		/// </summary>
		public bool ShouldShowTakeover()
		{
			if( Manager.SceneManager.CurrentScene == Scene.PlayGame 
			 || Manager.SceneManager.CurrentScene == Scene.UpgradeMenu
			 || Manager.SceneManager.CurrentScene == Scene.OP_Slayer
			 || Manager.SceneManager.CurrentScene == Scene.OP_Gunner
			 || Manager.SceneManager.CurrentScene == Scene.OP_Mage
			 || Manager.SceneManager.CurrentScene == Scene.PrivacyPolicy)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		public void OnMessagesFailed(String error)
		{
			Debug.LogError (error);
		}
		public void OnMessagesReceived(Muneris.Message[] messages)
		{
			if(messages.Length == 0)
				return;
			
			foreach (Muneris.Message message in messages)
			{
				string text = message.GetText();
				long credits = message.GetCredits();

                Debug.Log(">>> ** Muneris: OnMessagesRecived : " + credits);

                // Unlike M2MessageDelegate, this listener grants each positive credit immediately
                // and shows one popup per message; messages with zero credits are only logged.
                if (credits > 0)
				{
					Localization localization = Localization.instance;

					Hashtable parameters = new Hashtable();
					parameters.Add("PopupIcon", "icon_caution");
					Debug.Log("You have received " +  credits +  " gems " + text + "!");
					
					parameters.Add("Title", localization.Get("txt_Gems"));
					// The long credit count is cast to int for the negative-price grant.
					Manager.UpgradeManager.Purchase(BuyUnit.Gems, -(int)credits);
					parameters.Add("Message", string.Format(localization.Get("txt_ReceivedGems"), credits));
					parameters.Add("OKButtonLabel", localization.Get("txt_OK"));
					string popupKey = ((int)PopupType.Massage).ToString();
					Definition popupDefinition = new Definition(popupKey);
					popupDefinition.AttributeMap = parameters;

					Manager.PopupManager.ShowPopup(null, popupDefinition);
				}
			}
		}
	}
	#endregion
	
	#region Ad	
	public void LoadBannerAds()
	{
		// The banner uses the menu placement and sits at the top of the screen.
		Muneris.LoadAds("menu", new M2AdDelegate(), Muneris.AdAlignment.TOP);
	}
	
	public void HideBannerAds()
	{
		Muneris.CloseAds();
	}

	public void LoadFeaturedAds()
	{
		Muneris.LoadTakeover("feature", new M2TakeoverDelegate());
	}
	
	private class M2AdDelegate : Muneris.AdListener
	{
		public void OnBannerClosed()
		{
			Debug.Log("Banner closed");
		}
		public void OnBannerFailed(String error)
		{
			Debug.LogError("Banner ad failed to load: " + error);
		}

		public void OnBannerLoaded()
		{
			Debug.Log("Banner loaded");

		}
	}

	private class M2TakeoverDelegate : Muneris.TakeoverListener
	{
		public void DidFailedToLoadTakeover()
		{
			Debug.LogError("Takeover load has failed");
			
		}

		public void DidFinishedLoadingTakeover()
		{
			Debug.Log("Takeover has finished loading");
		}

		public void OnDismissTakeover()
		{
			Debug.Log("Takeover has been dismissed");
		}

		public bool ShouldShowTakeover()
		{
			// Returns true on the first call only and sets the static flag, so every later
			// takeover is refused.
			bool shouldShow = !isShowedTackover;
			if(!isShowedTackover)
			{
				isShowedTackover = true;
			}
			return shouldShow;
		}
	}
	#endregion
	
	#region M2
	public void ShowMoreApps()
	{
		Muneris.ShowMoreApps();
	}
	
	public void ShowCustomerSupport()
	{
		Muneris.ShowCustomerSupport();
	}
	#endregion

	#region IAP

	private void OnEnable()
	{
		OllehManager.PurchaseEvent += OnOllehPurchaseSucceeded;
		OllehManager.ErrorEvent += OnOllehPurchaseFailed;
	}

	private void OnDisable()
	{
		OllehManager.PurchaseEvent -= OnOllehPurchaseSucceeded;
		OllehManager.ErrorEvent -= OnOllehPurchaseFailed;
	}

	private void OnOllehPurchaseSucceeded(string tr_id, string app_id, string di_id)
	{
		string itemName = null;
		// Reverse lookup: finds the package whose value equals the store's product id and uses its
		// key as the internal item name; with no match, itemName stays null.
		foreach (KeyValuePair<string, string> package in Olleh.packages)
		{
			if (di_id.Equals(package.Value))
			{
				itemName = package.Key;
				break;
			}
		}
		
		onPurchaseSucceeded(itemName);
	}

	private void OnOllehPurchaseFailed(string errorCode, string msg)
	{
		// Store errors carry no item, so the failure handler receives null.
		onPurchaseFailed(null);
	}

	/// <summary>
	/// Pays gems for coins, with Purchase's signs (a negative price credits); the caller has
	/// checked the gem balance.
	/// </summary>
	public void TransferGemToCoin(int gems, int coins)
	{
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, gems);
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -coins);
	}

	public void PurchasePackage(string packageKey)
	{
	
	    Localization localization = Localization.instance;
	
	    Hashtable parameters = new Hashtable();
	
	    parameters.Add("Message", localization.Get("txt_LoadingIAP"));
	    parameters.Add("Title", " ");
	
	    string popupKey = ((int)PopupType.Loading).ToString();
	    Definition popupDefinition = new Definition(popupKey);
	    popupDefinition.AttributeMap = parameters;
	
	    // Keeps the popup so the purchase handlers can hide it by its ticket.
	    loadingPopup = (MessagePopup)Manager.PopupManager.ShowPopup(null, popupDefinition);
	
	
		munerisInstance.eventMessageTarget = this.gameObject;
		Olleh.Purchase(packageKey);
		
	}
	
	public void onPurchaseSucceeded(string itemName)
	{
	    Debug.Log(">>>> onPurchaseSucceeded: " + itemName);
	
	    if(loadingPopup != null)
	        Manager.PopupManager.HidePopup(loadingPopup.showTicket);
	    else
	        Manager.PopupManager.ForceHidePopup(PopupType.Loading);
	
	
	    // The package definition must give unitType as a BuyUnit member name and quantity as an
	    // integer; otherwise Enum.Parse or int.Parse throws after the loading popup is already
	    // gone.
	    Definition packageDefinition = Manager.PackageConfig.GetDefinitionByInternalKey(itemName);
	
	    BuyUnit unitType = (BuyUnit) System.Enum.Parse(typeof(BuyUnit), packageDefinition.GetAttributeValue("unitType"));
	    int quantity = int.Parse(packageDefinition.GetAttributeValue("quantity"));

	    // A negative price credits the bought quantity. Example: quantity 100 of Coins becomes
	    // Purchase(Coins, -100).
	    Manager.UpgradeManager.Purchase(unitType, -quantity);
	
		Localization localization = Localization.instance;

		Hashtable parameters = new Hashtable();
		parameters.Add("Title", localization.Get("txt_IAPSuccessTitle"));
		parameters.Add("Message", string.Format(localization.Get("txt_IAPSuccessMsg"), quantity));
		parameters.Add("OKButtonLabel", localization.Get("txt_OK"));
		parameters.Add("PopupIcon", "icon_caution");
		string popupKey = ((int)PopupType.Massage).ToString();
		Definition popupDefinition = new Definition(popupKey);
		popupDefinition.AttributeMap = parameters;

		Manager.PopupManager.ShowPopup(null, popupDefinition);
	}


	public void onPurchaseFailed(string itemName)
	{
	    Debug.Log(">>>> onPurchaseFailed: " + itemName);

	    if(loadingPopup != null)
	        Manager.PopupManager.HidePopup(loadingPopup.showTicket);
	    else
	        Manager.PopupManager.ForceHidePopup(PopupType.Loading);

		
		Localization localization = Localization.instance;


		string message = string.Empty;

		// show platform difference message 
		if (Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Google))
		{
			// Only the Google store gets a failure popup. A null item name formats as an empty
			// string here.
			message = string.Format(localization.Get("txt_IAPFailedMsgGoogle"), itemName);			
		}
		else
		{			
			// Other stores return silently, with only the loading popup closed.
			return;
		}
		

		
		Hashtable parameters = new Hashtable();
		parameters.Add("Title", localization.Get("txt_IAPFailedTitle"));
		parameters.Add("Message", message);
		parameters.Add("PopupIcon", "UI_popup_icon_warning");
		parameters.Add("OKButtonLabel", localization.Get("txt_OK"));
		string popupKey = ((int)PopupType.Massage).ToString();
		Definition popupDefinition = new Definition(popupKey);
		popupDefinition.AttributeMap = parameters;

		Manager.PopupManager.ShowPopup(null, popupDefinition);
			
			
	}

	public void onPurchaseCancelled(string itemName)
	{
		// Cancelling only closes the loading popup; nothing is granted or shown.
		if(loadingPopup != null)
		    Manager.PopupManager.HidePopup(loadingPopup.showTicket);
		else
		    Manager.PopupManager.ForceHidePopup(PopupType.Loading);
		
		Debug.Log(">>>> onPurchaseCancelled: " + itemName);
	}
	#endregion
	
	#region M2MessageDelegate
	private class M2MessageDelegate : Muneris.MessageListener
	{
		public void OnMessagesFailed(String error)
		{
			Debug.LogError (error);
		}
		public void OnMessagesReceived(Muneris.Message[] messages)
		{
			Debug.Log(">>> Muneris: OnMessagesRecived : " + messages.Length);
			if(messages.Length == 0)
				return;
			
			foreach (Muneris.Message message in messages)
			{
				string text = message.GetText();
				long credits = message.GetCredits();

				Debug.Log("You have received " +  credits +  " " + text + "!");
				
				if (credits > 0)
				{
					// Credits are only cached here; GetCredits later pays them out and shows the
					// popup.
					Manager.UserProfileManager.CachedGems += (int)credits;
				}
				
			}
		}
	}
	#endregion
}
