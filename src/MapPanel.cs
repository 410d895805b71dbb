/*
 * Builds the dungeon map screen as a trail of stage points joined by lines, scrolls it to the
 * player's current stage, and plays an unlock animation when the map has grown since the last
 * visit. Awake gathers the config and the selected profile, then Init reads progress and calls
 * CreateMap, which fills pointList and lineList and sets the current, last and line sprites that
 * Start needs to scroll and animate. The animation ends in NewStageAnimationFinshed, which stores
 * the point count on the profile, adds a wave marker and chooses between a new-dungeon popup and a
 * rating prompt. Back, continue, reward buttons and Escape route to the scene and popup managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // List<>
using System.Globalization;

public class MapPanel : MonoBehaviour
{
	/// <summary>
	/// Scroll origin used in Start; together with MAP_PANEL_MAX_Y it bounds the relative move to at
	/// least -1572 (-1952 minus -380).
	/// </summary>
	public static int MAP_PANEL_START_Y = -380;
	public static int MAP_PANEL_MAX_Y = -1952;


	public GameObject linePrefabs;
	public GameObject pointPrefabs;
	
	public GameObject lineGroup;
	public GameObject pointGroup;
	
	/// <summary>
	/// Point buttons in build order; Start and CreateMap take entry currentPoint - 1 as the current
	/// stage and currentPoint - 2 as the one before it.
	/// </summary>
	List<UIEnhancedImageButton> pointList;
	/// <summary>
	/// Line sprites where entry i joins pointList[i] to pointList[i+1], so after CreateMap it holds
	/// one fewer entry than a non-empty pointList.
	/// </summary>
	List<UISprite> lineList;

	UserProfileManager userProfileMgr;
	UserProfile userProfile;
	DungeonConfiguration config;
	
	// use NEW sprite on scene UI.
	[SerializeField]
	UIEnhancedImageButton lastPointSP;
	[SerializeField]
	UIEnhancedImageButton currentPointSP;
	[SerializeField]
	UIEnhancedImageButton growPointSP;
	
	UISprite lastLineSP;
	
	Transform mapPanelTran;	
	int lastDungeon;
	int lastStage;
	/// <summary>
	/// Global stage level of the profile's current dungeon and stage, read from GetStageLevel; it
	/// also sets how many points CreateMap builds.
	/// </summary>
	int currentPoint;
	int totalLevel;
	/// <summary>
	/// Set in Init from the ComingSoon attribute only when the last stage passed 20; while true,
	/// ShowNewDungeonMessage does not record the notification, so it can fire again on later
	/// visits.
	/// </summary>
	bool comingSoon;
	
	[SerializeField]
	private PVPAlert pvpAlert;	
	
    // this is the redpoint
	[SerializeField]
	private UISprite pvpArrow;
    
    [SerializeField]
    private UIButtonEventDispatcher rewardButton;
    
    [SerializeField]
    private UIButtonEventDispatcher backBtn;
    
    [SerializeField]
    private UIButtonEventDispatcher continueBtn;
    
    [SerializeField]
    private UIDraggablePanel draggablePanel;
    

    
    /////DEBUG DEBUG DEBUG/////
	public bool showLevels = false;
	/// <summary>
	/// Stage level of the last button pressed in the OnGUI2 level grid, shown in its confirm label.
	/// </summary>
	int lastTouchLevel;	
	/////DEBUG DEBUG DEBUG/////
	
	void Awake()
	{
		config = Manager.DungeonConfig;
		userProfileMgr = Manager.UserProfileManager;
		userProfile = userProfileMgr.GetSelectedProfile();
		
		pointList = new List<UIEnhancedImageButton>();
		lineList = new List<UISprite>();
				
		Init();
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so re-enabling the panel does not attach
    /// them twice.
    /// </summary>
    void OnEnable()
    {
        if (backBtn != null)
        {
            backBtn.ClickHandler += HandleBackButtonClick;
        }

        if (continueBtn != null)
        {
            continueBtn.ClickHandler += HandleContinueButtonClick;
        }

        if (rewardButton != null)
        {
            rewardButton.ClickHandler += HandleRewardButtonClick;
        }
    }

    void OnDisable()
    {
        if (backBtn != null)
        {
            backBtn.ClickHandler -= HandleBackButtonClick;
        }

        if (continueBtn != null)
        {
            continueBtn.ClickHandler -= HandleContinueButtonClick;
        }

        if (rewardButton != null)
        {
            rewardButton.ClickHandler -= HandleRewardButtonClick;
        }
    }

    void HandleBackButtonClick(GameObject sender)
    {
        Manager.SceneManager.OnClickBack();
    }

    void HandleContinueButtonClick(GameObject sender)
    {
        Manager.SceneManager.OnClickContinue();
    }

    void HandleRewardButtonClick(GameObject sender)
    {
        Manager.DailyRewardManager.ShowDailyRewardPopup();
        // Hidden right after the popup opens; RefreshRewardButton shows it again on Start or on an
        // application pause or resume if HasDailyReward still reports a reward.
        rewardButton.gameObject.SetActiveRecursively(false);
    }
	
	void Update()
	{
        // Credits are requested every frame while no popup is open.
        if (!Manager.PopupManager.IsShowing)
        {
            Manager.M2Wrapper.GetCredits();
        }

		// quit
		if(Input.GetKeyUp(KeyCode.Escape))
		{					
			// Escape closes the top popup first and leaves the map only when none is showing.
			if (Manager.PopupManager.IsShowing)
			{
				Manager.PopupManager.HideLastPopup();
			}
            else
            {
                Manager.SceneManager.OnClickBack();
            }
		}	
	}	

	void Init()
	{		
		// Opening the map always switches the selected profile to PVE mode.
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
		
		mapPanelTran = this.transform;
		
		lastDungeon = userProfile.GetLastDungeon();
		lastStage = userProfile.GetLastStage(lastDungeon);
		Definition def = config.getDungeonSetting(userProfile.CurrentDungeon);
		// Read before CreateMap because it limits how many points are built and where the
		// current-point sprite goes.
		currentPoint = config.GetStageLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);

		// 20 stage than this is a coming soon
		if(lastStage > 20)
		{
            // The attribute comes from the current dungeon's definition, and the flag stays false
            // when the attribute is missing.
            if (def.AttributeMap["ComingSoon"] != null)
            {
                this.comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
            }
			
			lastStage = 20;
		}

		CreateMap(userProfile.CurrentDungeon);
	}
	
	void Start()
	{
		Debug.Log("currentPoint - " + currentPoint );	
		
		// the sprite need a animation.
		currentPointSP = pointList[currentPoint - 1];
		
		// Offset that brings the current point to the panel origin: with the point at y = 500,
		// targetY = -500 - (-380) = -120 and the panel moves by -120; at y = 2000 it would be
		// -1620 and is clamped to -1572. A point at y of 380 or less gives targetY of zero or more
		// and leaves the panel where it is.
		float y = (currentPointSP.transform.localPosition.y);
		float targetY = -y - MAP_PANEL_START_Y;
		
		if(targetY < 0)
		{
			if(targetY < MAP_PANEL_MAX_Y - MAP_PANEL_START_Y)
			{
				targetY = MAP_PANEL_MAX_Y - MAP_PANEL_START_Y;
			}
			
			Debug.Log("targetY - " + targetY );	
			draggablePanel.MoveRelative( new Vector3(0, targetY, 0));
		}
		
		// The unlock animation runs only below level 60 and when more points are built now than
		// the LastMapPoint count stored by the previous finish; otherwise the finishing step runs
		// at once. With LastMapPoint 22 and 23 points built it animates, then
		// NewStageAnimationFinshed stores 23 so the next visit skips it.
		if(currentPoint < 60  &&  userProfile.LastMapPoint < pointList.Count)
		{
			NewStageAnimation();
		}
		else
		{
			NewStageAnimationFinshed();
		}

        this.RefreshRewardButton();
	}

	void OnApplicationPause(bool pause)
	{
        this.RefreshRewardButton();
	}

    /// <summary>
    /// Shows the reward button and enables its scale and alpha tweens only while a daily reward is
    /// waiting, and disables the tweens when it is hidden. Called from Start and on every
    /// application pause or resume.
    /// </summary>
    void RefreshRewardButton()
    {
        bool hasReward = Manager.DailyRewardManager.HasDailyReward();
        this.rewardButton.gameObject.SetActiveRecursively(hasReward);

        TweenScale scale = this.rewardButton.GetComponent<TweenScale>();
        if (scale != null)
            scale.enabled = hasReward;

        TweenAlpha alpha = this.rewardButton.GetComponentInChildren<TweenAlpha>();
        if (alpha != null)
            alpha.enabled = hasReward;
    }

	/// <summary>
	/// When a previous point exists: a copy of it fades out from 0.5 s to 1.0 s, the last line, if
	/// any, grows from 1.0 s to 1.5 s, and the hidden current point fades in from 1.5 s to 2.0 s,
	/// after which its tween calls NewStageAnimationFinshed. Without a previous point only the
	/// fade-in runs, from 0.5 s to 1.0 s.
	/// </summary>
	void NewStageAnimation()
	{
		// init
		currentPointSP.target.alpha = 0 ;
		// The current point starts invisible and without its number; the fade-in and
		// NewStageAnimationFinshed bring both back.
		currentPointSP.lable.enabled = false; 

		if(lastPointSP != null)
		{
			// new Sprite at last's pos.
			growPointSP = NGUITools.AddChild(pointGroup, pointPrefabs ).GetComponent<UIEnhancedImageButton>();
			// Collider off so the overlay sprite does not take touches meant for the points
			// beneath it.
			growPointSP.collider.enabled = false;

			if(lastPointSP.target.spriteName == "point_boss")
			{
				growPointSP.target.spriteName = "point_boss_grow";
				growPointSP.normalSprite = "point_boss_grow";
				growPointSP.pressedSprite = "point_boss_grow";
				growPointSP.hoverSprite = "point_boss_grow";
			}
			else
			{
				growPointSP.target.spriteName = "point_blue_grow";
			}

			// this is the sorting order.
			growPointSP.target.depth = 3;

			growPointSP.transform.localScale = lastPointSP.transform.localScale ;
			growPointSP.transform.localPosition = lastPointSP.transform.localPosition;

			#region color
			// Fades the grow sprite from opaque white to fully transparent.
			TweenColor tColor = growPointSP.target.gameObject.AddComponent<TweenColor>();
			tColor.to = new Vector4(1,1,1,0);
			tColor.delay = 0.5f;
			tColor.from = Vector4.one;
			
			// this is the grow sp durtion.
			tColor.duration = 0.5f;
			tColor.method = UITweener.Method.EaseInOut;
			tColor.style = UITweener.Style.Once;
			tColor.Reset();
			#endregion

			#region Map Lerp
			if(lastLineSP != null)
			{
				TweenScale lineScale = lastLineSP.gameObject.AddComponent<TweenScale>();
				// Starts the line squeezed to 1 in x and grows it back to the (distance, 10, 1)
				// scale CreateMap gave it, so it appears to extend from the last point toward the
				// current one.
				lineScale.from = new Vector3(1, 10, 1);
				lineScale.to = lastLineSP.cachedTransform.localScale ;
				lineScale.delay = 1f;
				lineScale.duration = 0.5f;
				lineScale.method = UITweener.Method.EaseInOut;
				lineScale.style = UITweener.Style.Once;
				lineScale.Reset();
			}
			#endregion
			
		}
		
		
		
		if(currentPointSP != null  &&  currentPointSP.target.spriteName != "point_boss" )
		{
			currentPointSP.target.spriteName = "point_blue";
			currentPointSP.normalSprite = "point_blue";	
			currentPointSP.pressedSprite = "point_red";
			currentPointSP.hoverSprite = "point_red";
		}


		// current SP
		#region color
		TweenColor tColor2 = currentPointSP.target.gameObject.AddComponent<TweenColor>();
		tColor2.from = new Vector4(1,1,1,0);
		tColor2.to = Vector4.one;
		// The longer delay waits until the grow fade and the line growth have finished.
		tColor2.delay = (lastPointSP == null) ? 0.5f : 1.5f;
		tColor2.duration = 0.5f;
		tColor2.method = UITweener.Method.EaseInOut;
		tColor2.style = UITweener.Style.Once;
		
		tColor2.eventReceiver = this.gameObject;
		// The tween calls this method by name on this GameObject when it finishes, so renaming
		// NewStageAnimationFinshed breaks the callback.
		tColor2.callWhenFinished = "NewStageAnimationFinshed";
		
		tColor2.Reset();
		#endregion
		
	}
	
	// this function alway be call after NewStageAnimation.
	void NewStageAnimationFinshed()
	{	
		// Recording the point count here is what stops Start from animating again until the map
		// gains more points.
		userProfile.LastMapPoint = pointList.Count ;
		
		// right.
		currentPointSP.lable.enabled = true;
		Debug.Log("lastDungeon:"+lastDungeon+" UnlockNotif:"+userProfile.UnlockNotificationDungeon);

		// A dungeon newer than the last one notified gets the unlock message, otherwise the rating
		// prompt may appear, so at most one of the two popups comes from this call.
		if(lastDungeon > userProfile.UnlockNotificationDungeon)
		{
			ShowNewDungeonMessage();
		}
		else
		{
			DisplayRatingPopup();
		}
		
		// distoy grow sprite.
		if(growPointSP != null)
		{
			Destroy(growPointSP.gameObject);
		}
		
		// new wave sprite.
		growPointSP = NGUITools.AddChild(pointGroup, pointPrefabs ).GetComponent<UIEnhancedImageButton>();
		growPointSP.collider.enabled = false;
		
		// init (not use).
		growPointSP.target.alpha = 0;
		
		if(currentPointSP.target.spriteName == "point_boss")
		{
			growPointSP.target.spriteName = "wave_point";
		}
		else
		{
			growPointSP.target.spriteName = "wave_point";
		}
		
		// on current, best pos.
		growPointSP.target.depth = 3;
		growPointSP.target.MakePixelPerfect();
		growPointSP.transform.localPosition = currentPointSP.transform.localPosition;
		
		TweenColor tColor2 = growPointSP.target.gameObject.AddComponent<TweenColor>();
		tColor2.from = new Vector4(1,1,1,0);
		tColor2.to = Vector4.one;
		
		// this is the animation time which is the sprite forever do.
		tColor2.duration = 1f;
		tColor2.method = UITweener.Method.EaseInOut;
		tColor2.style = UITweener.Style.PingPong;
		tColor2.Reset();
	}
	
	void ShowNewDungeonMessage()
	{
        Localization localization = Localization.instance;
        // The PVP reminder, alert sound and arrow appear only while no dungeon unlock has been
        // recorded on the profile.
        if (userProfile.UnlockNotificationDungeon == 0)
        {
            Hashtable setting = new Hashtable();
            setting.Add("PopupIcon", "UI_popup_icon_unlock");
            setting.Add("Image", "bt_pvpstage");
            setting.Add("ImagePosition", "-190,0");
            setting.Add("Title", "   [00FFFF]" + localization.Get("txt_PVPArena"));
            setting.Add("Message", localization.Get("txt_RemindPVP"));
            setting.Add("MessagePosition", "170,0");
            setting.Add("MessageLineWidth", "350");
            setting.Add("OKButtonLabel", localization.Get("txt_OK"));
            setting.Add("CloseButtonVisible", "false");

            // The popup type travels as its numeric value in the definition's sequence, and the
            // Hashtable supplies layout and texts.
            string sequence = ((int)PopupType.Massage).ToString();
            Definition msgDef = new Definition(sequence);
            msgDef.AttributeMap = setting;

            Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ConfirmUnlockDungeon), msgDef);

            // play new message sound.
            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.AlertSound);

            // use the new sprite to alert
            pvpAlert.showArrow = true;
            pvpArrow.enabled = true;
        }

		// just good for on time.
		if(comingSoon == false)
		{
			// Saving lastDungeon here makes the check in NewStageAnimationFinshed fail on later
			// visits until a newer dungeon is reached.
			userProfile.UnlockNotificationDungeon = lastDungeon;
			userProfile.SaveUserProfile();
		}
	}
	
	// the function that can not unlock the new world, do nothing.
	public void ConfirmUnlockDungeon(PopupResponse response)
	{
	}
	
	void LoadNextDungeon(int nextDungeon)
	{
	}
	
	// This is very UGLY
	void OnGUI2()
	{
        #region level define
        // Debug overlay with a position dump, a line reset and a clickable grid of every level
        // that sets the profile's current stage.
        string btnName;
        if (showLevels == false)
        {
            btnName = "Shows Levels";
        }
        else
        {
            btnName = "Hide Levels";
        }
        #endregion
        

		if(GUI.Button (new Rect(150, 10, 150, 30), "PointPos"))
		{
			PrintPos();
		}

		if(GUI.Button (new Rect(300, 10, 150, 30), "ResetLine"))
		{
			ResetLine();
		}
		
		if(GUI.Button (new Rect(Screen.width / 2 + 10, 10, 150, 30), btnName))
		{
			showLevels = !showLevels;
		}

		if(showLevels == false) 
		{
			return;
		}
		#region my old level UI.
		Vector2 bPos = new Vector2(Screen.width / 2 - 225 , 50 );
		GUI.Label(new Rect(110,10,200f,20f), "Dungeon :" + (userProfile.CurrentDungeon + 1));
		if(userProfileMgr != null  &&  userProfileMgr.GetSelectedHero() != null)
		{
			GUI.Label(new Rect(Screen.width - 150 ,10,200f,20f), "Selected Hero:" + userProfileMgr.GetSelectedHero());
		}

		if(lastTouchLevel != -1)
		{
			GUI.Label(new Rect(Screen.width /2 - 150 ,10, 150f,40f), "Confirm to level " + lastTouchLevel + "?\ntap again to confirm");
		}

		totalLevel = Manager.LevelConfig.DefParser.GetTotalChildren();
		int dungeonCount =  Manager.DungeonConfig.GetTotalDungeons();

        #region for each dungeon
		for(int i = 0; i < dungeonCount; i ++)
		{
			Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(i+1);

			Definition levelConfig = (Definition)dungeonDef.ChildObjectMap["levelConfig"];

			if(levelConfig != null)
			{
				int lCount = 0;
				// Keys are expected to run from "1" to the attribute count, each holding a stage
				// level string that int.Parse reads.
				for(int j = 1; j < levelConfig.AttributeMap.Keys.Count + 1; j ++)
				{
					int stageLevel = int.Parse(levelConfig.AttributeMap[j.ToString()] as string);

					// Ten buttons per row, and each dungeon gets a block of two rows: for dungeon
					// i = 1 and lCount = 13 the button sits at column 3, row 1 + 2 = 3, that is
					// bPos plus (135, 135).
					if(GUI.Button (new Rect(bPos.x + 45 * (lCount % 10),
					            bPos.y + 45 * (lCount / 10 + i * 2),
					            40, 40),
					            "Lv "+stageLevel
					           ))
					{
						// The chosen dungeon and stage are saved to the profile at once; the map
						// itself is not rebuilt here.
						userProfile.CurrentDungeon = i + 1;
						userProfile.CurrentStage = j ;
						lastTouchLevel = stageLevel;

						userProfileMgr.GetSelectedProfile().SaveUserProfile();
					}

					lCount ++;
				}
			}
		}
        #endregion
		#endregion
	}
	
	void DisplayRatingPopup()
	{
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		// A chance of zero turns the prompt off for good, which PressRatingPopup sets after a
		// confirm or after enough declines.
		if (userProfileMgr.RatingPopupPercentage == 0)
			return;
			
		UserProfile userProfile = userProfileMgr.GetSelectedProfile();
		int stageLevel = Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
		Localization localization = Localization.instance;
		
		Debug.Log("DisplayRatingPopup - "+userProfileMgr.RatingPopupPercentage);
		Debug.Log("DisplayRatingPopup - "+stageLevel);
		// Only stage levels 5, 10 and 15 can prompt, each time with probability
		// RatingPopupPercentage; at 0.5 about half of such visits show it.
		switch (stageLevel)
		{
		case 5:
		case 10:
		case 15:
			float rand = UnityEngine.Random.Range( 0.0f, 1.0f );
			if (rand < userProfileMgr.RatingPopupPercentage)
			{	
				Debug.Log("DisplayRatingPopup - Popup");
				Hashtable setting = new Hashtable();
				setting.Add("Title", " ");
				setting.Add("Message", localization.Get("txt_askRatingMsg"));
				setting.Add("OKButtonLabel", localization.Get("txt_OK"));
				setting.Add("CancelButtonLabel", localization.Get("txt_askMeLater"));
				
				setting.Add("CloseButtonVisible", "false");
				setting.Add("PopupIcon", "icon_caution");

				
				string sequence = ((int)PopupType.Massage).ToString();
				Definition msgDef = new Definition(sequence);
				msgDef.AttributeMap = setting;
				
				Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressRatingPopup), msgDef);
			}
			break;
		}
		

	}
	
	/// <summary>
	/// Confirm turns the prompt off and opens the store page picked by comparing
	/// Manager.CurrentStore with the Store enum names. Cancel or close halves the chance and drops
	/// it to zero below 0.25: from 0.8 it becomes 0.4, then 0.2, which is cut to 0, so two declines
	/// end it.
	/// </summary>
	public void PressRatingPopup(PopupResponse response) 
    {
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		switch (response) 
        {
			case PopupResponse.Confirm:
				{
					userProfileMgr.RatingPopupPercentage = 0;
					
                    if (Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Google))
                    {
                        Application.OpenURL("market://details?id=YOUR_GOOGLE_PACKAGE_ID");
                    }
                    else if (Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Olleh))
                    {
                        Application.OpenURL("http://market.olleh.com/appDetail?ptype=C&pid=YOUR_OLLEH_APP_ID");
                    }
                    else
                    {
                        Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=YOUR_AMAZON_PACKAGE_ID");
                    }
                    
					break;
				}

			case PopupResponse.Cancel:
		    case PopupResponse.Close:
				UserProfile userProfile = userProfileMgr.GetSelectedProfile();
				userProfileMgr.RatingPopupPercentage = userProfileMgr.RatingPopupPercentage * 0.5f;
				if (userProfileMgr.RatingPopupPercentage < 0.25f)
				{
					userProfileMgr.RatingPopupPercentage = 0;	
				}
				break;
		}
		
	}
	
	/// <summary>
	/// Destroys any earlier points and lines, then walks the stage point definitions dungeon by
	/// dungeon from the first until currentPoint points exist, and finally sets the current, last
	/// and line sprites.
	/// </summary>
	public void CreateMap(int dungeonID)
	{
		if(pointList.Count > 0)
		{
			foreach(UIEnhancedImageButton sp in pointList)
			{
				Destroy(sp.gameObject);
			}
			
			pointList.Clear();
			Debug.Log("Clear :pointList");
			
		}
		if(lineList.Count > 0)
		{
			foreach(UISprite sp in lineList)
			{
				Destroy(sp.gameObject);
			}
			
			lineList.Clear();
			Debug.Log("Clear :lineList");
		}

		// count all levels and call function to set up the point.
		bool fillIsDone = false;
		// j is the zero-based dungeon index; each attribute of its stage point definition is one
		// point, and the last attribute of each dungeon is drawn as a boss point.
		int j = 0;
		while(fillIsDone == false)
		{
			
			Definition dungeonDef = config.GetStagePointDefinition(j+1);			
			
			for(int i =0; i< dungeonDef.AttributeMap.Count; i ++)
			{
				UIEnhancedImageButton sp = NGUITools.AddChild(pointGroup, pointPrefabs ).GetComponent<UIEnhancedImageButton>(); 
				sp.lable.text = "" + Manager.DungeonConfig.GetStageLevel(j+1,i+1);
				// 20 certainly. 
				sp.collider.enabled = false;
				sp.lable.enabled = true;
				
				// set the sprit to separate different point
				if(i == dungeonDef.AttributeMap.Count - 1)
				{
					sp.target.spriteName = "point_boss";
					sp.normalSprite = "point_boss";
					sp.pressedSprite = "point_boss";
					sp.hoverSprite = "point_boss";
				}
				else if(i+j*20>currentPoint) //after current level
				{
					sp.target.spriteName = "point_blue";
				}
				else if(i+j*20<currentPoint)//before current level
				{
					sp.target.spriteName = "point_gray";
				}
				
				sp.transform.localScale = Vector3.one;
				sp.target.MakePixelPerfect();
				
				// set the postion to point
				string positionSetting = dungeonDef.AttributeMap[ (i + 1).ToString() ] as string;
				
				// A point without a position is destroyed and not listed, so it does not count
				// toward currentPoint.
				if(string.IsNullOrEmpty(positionSetting))
				{
					Destroy(sp.gameObject);
					continue;
				}
				
				// Positions are "x,y" strings parsed with the invariant culture so a decimal point
				// reads the same under any device locale; a value without exactly one comma leaves
				// the sprite at the prefab's position.
				string[] x_AND_y = positionSetting.Split(',');
				
				if(x_AND_y.Length == 2)
				{
					sp.transform.localPosition = new Vector3(float.Parse(x_AND_y[0], CultureInfo.InvariantCulture), float.Parse(x_AND_y[1], CultureInfo.InvariantCulture), 0 );
				}
				
				// the number on sp, alway one level.
				sp.target.depth = 2;
				
				// add this sprite to the list.
				pointList.Add(sp);
				
				// just create to current level.
				if(pointList.Count >= currentPoint)
				{
					// Ends both loops once the list reaches currentPoint: at level 23 with 20
					// points per dungeon, the first dungeon supplies 20 and the second 3, stopping
					// at i = 2 with j = 1.
					fillIsDone = true;
					break;
				}
				
			}
			
			j++;
		}

		// set up current & last point.
		currentPointSP = pointList[currentPoint - 1];
		if(currentPointSP.target.spriteName != "point_boss" )
		{
			currentPointSP.target.spriteName = "point_blue";
			currentPointSP.normalSprite = "point_blue";	
			currentPointSP.pressedSprite = "point_red";
			currentPointSP.hoverSprite = "point_red";
		}
		
		// With a single point there is no previous one, so lastPointSP keeps its serialized value,
		// which NewStageAnimation checks for null.
		if(pointList.Count > 1)
		{	
			lastPointSP = pointList[currentPoint - 2];
		}

		#region line
		// Line
		for(int i = 0; i < pointList.Count - 1; i ++)
		{
				// Each line starts at point i with a left pivot, is stretched in x to the distance
				// to point i+1 and rotated toward it: from (0,0) to (30,40) the x scale is 50 and
				// the angle Atan2(40,30) is about 53.13 degrees. The y scale of 10 is its
				// thickness, and depth 0 keeps it under the points at depth 2.
				UISprite line = NGUITools.AddChild(lineGroup, linePrefabs ).GetComponent<UISprite>();
				line.name = "MapLine" + i;
				
				// set the pivot left and set the pos on point pos
				line.pivot = UIWidget.Pivot.Left;
				line.cachedTransform.localPosition = pointList[i].transform.localPosition;
				line.enabled = true;
				
				// calc distance
				float distance = Vector3.Distance( pointList[i].transform.localPosition, 
			                                  		pointList[i+1].transform.localPosition);
				line.cachedTransform.localScale = new Vector3(distance, 10, 1); 
				
				// calc degree
				float dx = pointList[i + 1].transform.localPosition.x - pointList[i].transform.localPosition.x;
				float dy = pointList[i + 1].transform.localPosition.y - pointList[i].transform.localPosition.y;
				float angle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
				line.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
				
				// depth
				line.depth = 0;
				
				lineList.Add(line);
		}
		#endregion
		
		// just use last sp 
		if(lineList.Count > 0)
		{
			// The line leading into the current point, which NewStageAnimation grows.
			lastLineSP = lineList[lineList.Count - 1] ;
		}		
	}	
    
    /// <summary>
    /// Recomputes start, length and angle of the existing lines after points have moved, with the
    /// same math as CreateMap; lineList must hold at least pointList.Count - 1 lines.
    /// </summary>
    public void ResetLine()
    {
        // Line
        for (int i = 0; i < pointList.Count - 1; i++)
        {
            UISprite line = lineList[i];

            // set the pivot left and set the pos on point pos
            line.pivot = UIWidget.Pivot.Left;
            line.cachedTransform.localPosition = pointList[i].transform.localPosition;


            // calc distance
            float distance = Vector3.Distance(pointList[i].transform.localPosition, pointList[i + 1].transform.localPosition);
            line.cachedTransform.localScale = new Vector3(distance, 10, 1);

            // calc degree
            float dx = pointList[i + 1].transform.localPosition.x - pointList[i].transform.localPosition.x;
            float dy = pointList[i + 1].transform.localPosition.y - pointList[i].transform.localPosition.y;
            float angle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
            line.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }

	/// <summary>
	/// Logs the point positions, floored to whole numbers, as an object block of numbered "x,y"
	/// attributes, the same format CreateMap reads back from the stage point definitions.
	/// </summary>
	public void PrintPos()
	{
		string outputPointPos = "<object name=\"pointPositions\" id=\"1\">\n";

		for(int i = 0; i < pointList.Count ; i ++)
		{
			outputPointPos += "\t<attribute name=\""+ (i+1) + "\" value=\"" 
				+ Mathf.FloorToInt(pointList[i].transform.localPosition.x) 
					+ "," + Mathf.FloorToInt(pointList[i].transform.localPosition.y) + "\" />\n";
		}
		
		outputPointPos += "</object>";
		
		// The dungeon number is zero-padded to three digits, so 3 prints as 003.
		Debug.Log("level postion config for dungeon"+ (userProfile.CurrentDungeon).ToString("000") +" :\n" + outputPointPos );
	}
}
