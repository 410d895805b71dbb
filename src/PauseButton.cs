/*
 * Opens the pause popup and pauses the level and music from a click, the Escape key or the app
 * going to the background, then resumes when the popup answers. In PVP and FakePVP the object is
 * deactivated at Start and clicks are ignored. LevelManager.PauseInGame is called both to pause
 * and to resume, each time guarded by isGamePaused, so it is used as a toggle. pauseButtonHandler
 * tells listeners which image to show.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Pause button class.
/// </summary>
public class PauseButton : MonoBehaviour {
	
	/// <summary>
	/// The pause image.
	/// </summary>
	[SerializeField]
	private UISprite pauseImage;
	
	private LevelManager levelManager;
	private PlayMakerFSM gameCoreFsm;
	
	public delegate void PauseButtonHandler (bool isPaused);
	public PauseButtonHandler pauseButtonHandler;
	
	public void Start (){
		
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
		{
			// Deactivating the object also stops Update, so Escape does nothing in these modes.
			gameObject.SetActiveRecursively(false);
			pauseImage.enabled = false;
		}
		
		levelManager = GameObject.Find("GameCore").GetComponent<LevelManager>();
		gameCoreFsm = levelManager.GetComponent<PlayMakerFSM>();
	}
	
	
	private void Update(){
		// Skipped while any popup is open, so Escape cannot stack a second pause popup on the
		// first.
		if(!Manager.PopupManager.IsShowing && Input.GetKeyDown(KeyCode.Escape)){
			OnClick();
		}	
	}
	
	/// <summary>
	/// Raises the pause button click event.
	/// </summary>
	public void OnClick () {
		
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			return;

		ShowPausePopup();
	}
	
	void PauseResponse(PopupResponse response){
		
		switch (response) {
		case PopupResponse.Confirm:
		// All three answers fall through to the same resume path; any other response leaves the
		// game paused.
		case PopupResponse.Cancel:
		case PopupResponse.Close:

				if (levelManager.isGamePaused ()) {
					Manager.Audio.ResumeBackgroundMusic ();
					levelManager.PauseInGame ();

					//set pause button to play button image
					if (response == PopupResponse.Cancel && pauseButtonHandler != null) {
							pauseButtonHandler.Invoke (false);
					} else if (pauseButtonHandler != null) {
							pauseButtonHandler.Invoke (true);
					}
				}

				break;
		}
	}

	private void OnApplicationPause(bool pause) {

		if (pause) {
			// levelManager is still null if the app pauses before Start; that case counts as not
			// paused, and the popup is shown without pausing the level.
			if (levelManager == null || !levelManager.isGamePaused()) {
				if (!Manager.PopupManager.IsShowing) {
						ShowPausePopup ();
				}
			}
		
		}
	}

	private void ShowPausePopup(){

		Localization local = Localization.instance;
		Hashtable data = new Hashtable();
		data.Add("Title", local.Get("txt_CPause"));
		data.Add("ContinueButtonLabel", local.Get("txt_Continue"));
		data.Add("RestartButtonLabel", local.Get("txt_Restart"));
		data.Add("ExitButtonLabel", local.Get("txt_Exit"));
			
		string pausePopupKey = ((int)PopupType.Pause).ToString();
		Definition pausePopupDef = new Definition(pausePopupKey);
		pausePopupDef.AttributeMap = data;
		Manager.PopupManager.ShowPopup(PauseResponse, pausePopupDef);
		
		//if game is not paused then pause game (before Start there is no game to pause yet)
		if (levelManager != null && !levelManager.isGamePaused()) {
			Manager.Audio.StopBackgroundMusic ();
			levelManager.PauseInGame();
			if(pauseButtonHandler != null)
			{
				//set pause button to pause button image
				pauseButtonHandler.Invoke(true);
			}
		}
	}
}
