using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Magic Point Button class.
/// </summary>
/// <remarks>
/// <para>Manage Between UI and MP class </para>
/// </remarks>
public class MPButton : UIButton
{
	public delegate void MpLevelUpHandler();
	public MpLevelUpHandler mpLevelUpHandler;
	public UIFilledSprite mpBar;
	public UILabel info;
	public UISprite[] blueBar;
	public UISprite readyImage;
	
	private MPGenerator mpGenerator;
	private UISlicedSprite background;
	private bool allowPass = true;
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="MPButton"/> allow pass.
	/// </summary>
	/// <value>
	/// <c>true</c> if allow pass; otherwise, <c>false</c>.
	/// </value>
	public bool AllowPass {
		get {
			return allowPass;
		}
		set {
			allowPass = value;
		}
	}
	
	
	// Use this for initialization
	public void Start ()
	{
		// Looked up by name once at start; every later MP read assumes a "GameCore" object with an
		// MPGenerator is present in the scene.
		mpGenerator = GameObject.Find("GameCore").GetComponent<MPGenerator>();
		background = GetComponentInChildren<UISlicedSprite>();
		
		// Lights one blue bar per level already reached, so blueBar must hold at least as many
		// sprites as the highest MP level.
		for (int i=0;i<mpGenerator.CurrentMPLevel;i++) {
			blueBar[i].enabled = true;
		}
		
		readyImage.enabled = false;
		
		
		// Subscribed here and never removed by this class, so this handler receives every
		// custom Photon event and must filter by response code itself.
		Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseUpgradeMP;
	}
	
	// Update is called once per frame
	public void Update ()
	{	
		//change magic point bar size
		mpBar.fillAmount =MPGenerator.PlayerMP / mpGenerator.Capacity;
		// Floored, so 9.8 MP shows as "9" and the label never claims MP the player cannot spend
		// yet.
		info.text = Mathf.Floor(MPGenerator.PlayerMP).ToString("0");
		
		// The enabled check makes the pulse tween start once per crossing of RequireMP instead of
		// every frame.
		if (MPGenerator.PlayerMP >= mpGenerator.RequireMP && !readyImage.enabled) {
			readyImage.enabled = true;
			iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.5, "time", 0.3, "LoopType", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear, "onupdate","UpdateSpriteAlpha"));
		}
		else if(MPGenerator.PlayerMP < mpGenerator.RequireMP && readyImage.enabled) {
			readyImage.enabled = false;
		}
		
	}
	
	private void UpdateSpriteAlpha(float value){
		readyImage.color = new Color(1,1,1,value);
	}
	
	/// <summary>
	/// Raises the MP bar click event.
	/// </summary>
	public void OnClick ()
	{
		if (!AllowPass)
			return;

		Debug.Log("OnClick mpBar");
		//Is enough to upgrade MP generator
		if(MPGenerator.PlayerMP >= mpGenerator.RequireMP){
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
			{
				if(mpGenerator.UpgradeMPGenerator ())
				{
					readyImage.enabled = false;
					blueBar[mpGenerator.CurrentMPLevel - 1].enabled = true;
					if(mpLevelUpHandler != null)
					{
						mpLevelUpHandler.Invoke();
					}
				}
			}
			else
			{
				// In multiplayer only the host upgrades locally; a guest sends false and waits for
				// HandleResponseUpgradeMP to apply the result.
				Hashtable customProp = new Hashtable();
				if(Manager.PhotonNetworkManager.IsHost())
				{
					if(mpGenerator.UpgradeMPGenerator ())
					{
						readyImage.enabled = false;
						blueBar[mpGenerator.CurrentMPLevel - 1].enabled = true;
						customProp.Add(ParamKeyUpgradeMP.IsHostUpgrade,true);
					}
				}
				else
				{
					customProp.Add(ParamKeyUpgradeMP.IsHostUpgrade,false);
				}
				
				Manager.RequestManager.SendRequestUpgradeMP(customProp);
			}
		}
	}
	
	public void HandleResponseUpgradeMP(byte eventCode, Hashtable evData){
		
		// Ignores every custom event that is not the UpgradeMP response.
		if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.UpgradeMP,evData))
		{	
			return;
		}
		
		// The upgrade flag and the MPData must both be present before either is cast.
		if(!evData.Contains((int)ParamKeyUpgradeMP.UpgradeSuccess) || !evData.Contains((int)ParamKeyUpgradeMP.MPData))
		{
			Debug.Log("Require ParamKeyDataSync not found");
			return;
		}
			
		bool hasUpgrade = (bool)evData[(int)ParamKeyUpgradeMP.UpgradeSuccess];
		if(hasUpgrade)
		{
			MPData newMpInfo = (MPData) evData[(int)ParamKeyUpgradeMP.MPData];
			mpGenerator.SyncMPInfo(newMpInfo);
			   
			mpGenerator.PlayUpLevelEffect(UnitOwner.Player);
			Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.MPLevelUp);
			readyImage.enabled = false;
				blueBar[mpGenerator.CurrentMPLevel - 1].enabled = true;
		}
	}
}
