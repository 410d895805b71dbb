/*
 * Steps back one menu from the current scene through the scene manager's loading screen. Other
 * code can show or hide the button by switching this component and its child background sprite
 * together.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
	private UISprite backgoundImage;
    private bool isVisible;
	
    public bool Visible
    {
        get { return this.isVisible; }
        set {
                if (this != null)
				{
					this.enabled = value;
				}
                if (this.backgoundImage != null)
				{
					this.backgoundImage.enabled = value;
				}
                this.isVisible = value;
            }
    }
	
    /// <summary>
    /// The sprite is looked up here, so setting Visible before Start switches only the component,
    /// though the flag is still stored.
    /// </summary>
    public void Start()
    {
		this.backgoundImage = GetComponentInChildren<UISprite>();
    }
	
    public virtual void OnClick()
    {
        if (Manager.SceneManager.CurrentScene == Scene.UserProfile)
        {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
        }
        else if (Manager.SceneManager.CurrentScene == Scene.MapSelection)
        {
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UserProfile);
        }
        else if (Manager.SceneManager.CurrentScene == Scene.Lobby)
        {
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			Manager.NetworkEventManager.CreateRoom();
        }
		else if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu)
        {
			// From the upgrade menu, the profile's game mode picks the way back: PVE returns to
			// map selection and any other mode to the lobby. Scenes not listed here ignore the
			// click.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode==GamePlayMode.PVE)
			{
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			else
			{
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
			}
        }
		
    }
}
