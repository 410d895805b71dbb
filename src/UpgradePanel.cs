/*
 * Wires the upgrade screen's back and continue buttons to the scene manager while the panel is
 * enabled. Each frame it polls credits and handles the Escape key.
 */
using UnityEngine;

public class UpgradePanel : MonoBehaviour
{
    [SerializeField]
    private UIButtonEventDispatcher backBtn;
    [SerializeField]
    private UIButtonEventDispatcher continueBtn;

	void OnEnable()
    {
        if (backBtn != null)
        {
            // Handlers are added on enable and removed on disable, so re-enabling the panel never
            // adds a second call per click.
            backBtn.ClickHandler += HandleBackButtonClick;
        }
        if (continueBtn != null)
        {
            continueBtn.ClickHandler += HandleContinueButtonClick;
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
	}

    private void HandleBackButtonClick(GameObject sender)
    {
        Manager.SceneManager.OnClickBack();
    }

    private void HandleContinueButtonClick(GameObject sender)
    { 
        Manager.SceneManager.OnClickContinue();
    }
	
	private void Update()
	{
        if(!Manager.PopupManager.IsShowing)
            Manager.M2Wrapper.GetCredits();

		// Escape first closes the topmost popup; only when no popup is showing does it go back a
		// scene.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
           PopupManager popupMgr = Manager.PopupManager;
           if(popupMgr.IsShowing)
           {
               popupMgr.HideLastPopup();
           }
           else
           {
                Manager.SceneManager.OnClickBack();
           }
		}
        Manager.M2Wrapper.GetCredits();
	}
}
