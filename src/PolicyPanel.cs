/*
 * Shows the policy text in the profile's language and records acceptance. On enable it hooks the
 * agree button, enables the matching label, destroys the other label's object and repositions the
 * table; agreeing stores the acceptance and loads the main menu behind a loading screen.
 */
using UnityEngine;
 
public class PolicyPanel : MonoBehaviour {

	[SerializeField] private UILabel contentEngLable;
	[SerializeField] private UILabel contentKorLable;
	[SerializeField] private UIButtonEventDispatcher argeeButton;
	[SerializeField] private UITable lableTable;

	void OnEnable ()
	{
		argeeButton.ClickHandler += HandleArgeeButtonClick;
		if (Manager.UserProfileManager.CurrentLanguage == GameLanguage.Korean) {
			contentKorLable.enabled = true;
			if (contentEngLable != null)
				Destroy( contentEngLable.gameObject );
		} else {
			contentEngLable.enabled = true;
			if (contentKorLable != null)
				Destroy( contentKorLable.gameObject );
		}
		lableTable.Reposition ();
	}

	void OnDisable ()
	{
		// Unhooking here pairs with OnEnable, so repeated enable cycles do not register the
		// handler twice.
		argeeButton.ClickHandler -= HandleArgeeButtonClick;
	}

	void HandleArgeeButtonClick(GameObject sender) {
		Manager.UserProfileManager.ArgeePolicy = true;
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
	}
	
}
