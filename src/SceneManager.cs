/*
 * Loads game scenes by enum through a table of scene names, either directly or behind a Loading
 * scene with fades. LoadSceneWithLoadingScreen stores the target in nextScene, raises isLoading
 * and starts a fade whose EndFadeIn callback opens the Loading scene. LoadNextScene then loads the
 * stored target, either synchronously or through the LoadingScene coroutine depending on IsAsync.
 * OnLevelWasLoaded fades back out, and EndFadeOut hides the fade plane. OnClickContinue and
 * OnClickBack choose the next scene from the current one and the profile's game mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour 
{
	private Dictionary<Scene, string> sceneName;
	private Scene currentScene;
	private Scene nextScene;
	private Scene lastScene;
	
	private bool isLoading = false;
	private bool isAsync = false;
	
	public float loadStart;
	public float loadEnd;
	
	/// <summary>
	/// A time-based estimate rather than measured progress, written by LoadingScene.
	/// </summary>
	private float loadProgress;
	
	private bool waitTap = true;
	
	public bool forceLoading = true;
	public bool IsAsync 
	{
		get {
			return isAsync;
		}
		set {
			isAsync = value;
		}
	}
	
	public float LoadProgress
	{
		get {
			return loadProgress;
		}
		set {
			loadProgress = value;
		}
	}
	
	/// <summary>
	/// Re-resolves the cached currentScene from the loaded level's name on each read. A level
	/// missing from the table keeps the previous value.
	/// </summary>
	public Scene CurrentScene 
	{ 
		get 
		{
			foreach(KeyValuePair<Scene, string> kvp in sceneName)
			{
				if(kvp.Value.Equals(Application.loadedLevelName))
				{
					currentScene = kvp.Key;
				}
			}
			return currentScene;
		}
	}
	
	public Scene LastScene {
		get 
        {
			foreach(KeyValuePair<Scene, string> kvp in sceneName)
			{
				if(kvp.Value.Equals(lastScene))
				{
					return kvp.Key;
				}
			}
			return lastScene;
		}
	}
	
	public void Awake()
	{
		// Maps enum values to scene names, which differ in places, such as SelectionMenu to
		// "SelectMenu". Loading must be present because EndFadeIn indexes it directly.
		sceneName = new Dictionary<Scene, string>();
		sceneName.Add( Scene.MainMenu, "MainMenu" );
		sceneName.Add( Scene.MapSelection, "MapSelection" );
		sceneName.Add( Scene.UserProfile, "UserProfile" );
		sceneName.Add( Scene.UpgradeMenu, "UpgradeMenu" );
		sceneName.Add( Scene.SelectionMenu, "SelectMenu" );
		sceneName.Add( Scene.PlayGame, "CoreGame" );

		sceneName.Add( Scene.Loading, "Loading" );
				
		sceneName.Add( Scene.OP_Slayer, "OP_slayer" );
		sceneName.Add( Scene.OP_Gunner, "OP_gunner" );
		sceneName.Add( Scene.OP_Mage, "OP_mage" );
		
		sceneName.Add( Scene.Lobby, "Lobby" );
		
		
		sceneName.Add( Scene.Ending, "Ending" );
		
		sceneName.Add( Scene.PrivacyPolicy, "Policy" );

	}
	
	public void LoadScene(Scene scene)
	{
		LoadScene(scene, false);
	}
	
	public void LoadScene(Scene scene, bool isAsync)
	{
		// Scenes missing from the table are ignored without any message.
		if(sceneName.ContainsKey(scene))
		{
            // Reads the cached field, which is refreshed only when CurrentScene is read. Skipping
            // Loading keeps lastScene pointing at the real previous screen.
            if(currentScene != Scene.Loading)
                lastScene = currentScene;
			// Cleared before the coroutine starts, so LoadingScene started from here never takes
			// its isLoading branch.
			isLoading = false;
			Manager.PanelManager.ResetPanelManager();
			if(isAsync)
			{
				StartCoroutine(LoadingScene(scene));
			}
			else
			{
				Application.LoadLevel(sceneName[scene]);
			}
		}
	}
	
	public IEnumerator LoadingScene(Scene scene)
	{
		AsyncOperation async = null;
		
		if(isLoading)
		{
			Application.LoadLevel(sceneName[Scene.Loading]);
			yield return true;
		}
		
		async = Application.LoadLevelAsync(sceneName[scene]);
		loadStart = Time.time;
		// Progress fills linearly over 9 seconds and is capped at 0.9 until the load is done. For
		// example, 4.5 seconds in reports 0.5, and from 8.1 seconds on it reports 0.9.
		loadEnd = loadStart + 9.0f;
		LoadProgress = 0;
		
		while(!async.isDone)
		{
			LoadProgress = Mathf.InverseLerp(loadStart, loadEnd, Time.time);
			LoadProgress = Mathf.Clamp(LoadProgress, 0, 0.9f);
			yield return new WaitForEndOfFrame();
		}
		
		// 1.0 is reported only after isDone, so a fast load jumps straight from a low value to
		// full.
		LoadProgress = 1.0f;
		
		Resources.UnloadUnusedAssets();
		yield return async;
		
		Debug.Log( Mathf.RoundToInt( loadProgress * 100 ) );
	}
	
	public void OnLevelWasLoaded(int level)
	{
		Manager.PanelManager.FadeOut(gameObject, "EndFadeOut");
	}
	
	public void LoadSceneWithLoadingScreen(Scene scene)
	{
        // With forceLoading off, the target loads synchronously with no fade and no Loading scene.
        if(!forceLoading)
        {
            LoadScene(scene);
            return;
        }
		
		nextScene = scene;
		if(sceneName.ContainsKey(scene))
		{
			//load ads
			Manager.M2Wrapper.LoadAdsWithScene(scene);
			// Both branches fade in and move to the Loading scene, but only this one sets
			// isLoading, which LoadNextScene needs in order to continue.
			if(sceneName.ContainsKey(Scene.Loading))
			{
				isLoading = true;
                lastScene = currentScene;
				Manager.PanelManager.ResetPanelManager();
				Manager.PanelManager.FadeIn(gameObject, "EndFadeIn");
			}
			else
			{
                lastScene = currentScene;
				Manager.PanelManager.ResetPanelManager();
				Manager.PanelManager.FadeIn(gameObject, "EndFadeIn");
			}
			
		}
	}
	
	public void LoadNextScene()
	{
		// isLoading guards against loading the stored target twice.
		if(!isLoading)
			return;
		
		isLoading = false;
		LoadScene(nextScene, isAsync);
	}
	
	public void EndFadeIn()
	{
		Application.LoadLevel(sceneName[Scene.Loading]);
	}
	
	public void EndFadeOut()
	{
		Manager.PanelManager.ScreenPlaneClone.SetActiveRecursively( false );
	}
	
	public void OnClickContinue()
	{
        if(CurrentScene == Scene.UserProfile)
        {
            if(Manager.UserProfileManager.isWatchedOpening)
            {
                LoadSceneWithLoadingScreen(Scene.MapSelection);
            }
            else
            {
                string hero = Manager.UserProfileManager.GetSelectedHero();
                // Hero keys other than the three listed load nothing.
                if(hero == "Hero1") LoadSceneWithLoadingScreen(Scene.OP_Slayer);
                else if(hero == "Hero2") LoadSceneWithLoadingScreen(Scene.OP_Gunner);
                else if(hero == "Hero3") LoadSceneWithLoadingScreen(Scene.OP_Mage);
            }
        }
		else if(CurrentScene == Scene.MapSelection)
		{
			int totalLevel = Manager.LevelConfig.GetTotalLevel();
			// Continuing from MapSelection always switches the profile to PVE.
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
			LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
		}
		else if(CurrentScene == Scene.UpgradeMenu)
		{
			Manager.UserProfileManager.ReloadPVPProfile();
			LoadSceneWithLoadingScreen(Scene.SelectionMenu);
		}
		else if(CurrentScene == Scene.SelectionMenu)
		{
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
				LoadSceneWithLoadingScreen(Scene.PlayGame);
			else
			{
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
        }
        else if(CurrentScene == Scene.Ending)
        {
            LoadSceneWithLoadingScreen(Scene.MapSelection);
        }
	}
	
	public void OnClickBack()
	{
        if(CurrentScene == Scene.UserProfile)
		{
			LoadSceneWithLoadingScreen(Scene.MainMenu);
		}
        else if(CurrentScene == Scene.MapSelection)
		{
			LoadSceneWithLoadingScreen(Scene.UserProfile);
		}
		else if(CurrentScene == Scene.Lobby)
		{
			LoadSceneWithLoadingScreen(Scene.MapSelection);
			// Leaving the lobby also asks the network manager to create a room.
			Manager.NetworkEventManager.CreateRoom();
		}
		else if(CurrentScene == Scene.UpgradeMenu)
		{			
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
				LoadSceneWithLoadingScreen(Scene.MapSelection);
			else
			{
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}
		else if(CurrentScene == Scene.SelectionMenu)
		{
			Debug.Log( Manager.NetworkEventManager.StartGameState );
			// PVE players, and PVP players whose start state is Normal, return to UpgradeMenu.
			// Every other case reloads the PVP profile and goes to the lobby.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE 
				|| ( Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP 
					&& Manager.NetworkEventManager.StartGameState == StartGameState.Normal )
			)
				LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			else
			{
				Manager.UserProfileManager.ReloadPVPProfile();
				LoadSceneWithLoadingScreen(Scene.Lobby);
			}
		}
	}
}
