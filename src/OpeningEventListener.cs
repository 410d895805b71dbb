/*
 * Runs the opening animation: Escape closes a popup or tries to skip, skipping works only between
 * EnableSkip and DisableSkip, and both the natural end and a skip freeze every clip, then load the
 * profile scene or, for a player who has not passed the tutorial, the tutorial in the game scene.
 */
using UnityEngine;

public class OpeningEventListener : MonoBehaviour {

    Animation opening;
    bool isPaused;
    bool canSkip = false;
    public GameObject tutorialManager;

    void Awake()
    {
        opening = GetComponent<Animation>();
		Manager.Audio.PlayBackgroundMusic(Manager.Audio.SoundControl.BgmSound, false);
    }

	
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{					
			if (Manager.PopupManager.IsShowing)
			{
				Manager.PopupManager.HideLastPopup();
			}
			else
			{
				SkipAnimation();
			}
		}	 
	}

	public void EnableSkip()
	{
		canSkip = true;
	}

	public void DisableSkip()
	{
		canSkip = false;
	}
	
    public void AnimationStart()
    {

    }
	
    public void AnimationEnd()
    {
        // Speed 0 freezes each clip on its current frame rather than stopping it.
        foreach (AnimationState state in opening)
        {   
            state.speed = 0;
        }

		
		if(Manager.UserProfileManager.isPassedTutorial)
        {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
        }
        else
        {
	    LoadTutorialScene();
        }
    }

    public void SkipAnimation()
    {
		if(canSkip)
		{
	        // isPaused lets a Cancel in StartTutorial resume the frozen clips at speed 1.
	        isPaused = true;
	        foreach (AnimationState state in opening)
	        {
	            state.speed = 0;
	        }
            // Goes on as the opening's end does, so a player past the tutorial skips it.
            AnimationEnd();

      	}

    }

    public void LoadTutorialScene()
    {
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
        Manager.UserProfileManager.isWatchedOpening = true;
        Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
		opening.Stop();
		
		Instantiate(tutorialManager);
		

		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
    }

    /// <summary>
    /// Popup callback: Confirm loads the tutorial; Cancel resumes a skipped, frozen opening, or
    /// loads the tutorial when nothing was paused.
    /// </summary>
    public void StartTutorial(PopupResponse response)
    {
        switch (response)
        {
            case PopupResponse.Confirm:
                LoadTutorialScene();
                break;
            case PopupResponse.Cancel:
                if (isPaused)
                {
                    isPaused = false;
                    foreach (AnimationState state in opening)
                    {
                        state.speed = 1;
                    }
                }
                else
                {

                    LoadTutorialScene();
                }
                break;
        }
    }

}
