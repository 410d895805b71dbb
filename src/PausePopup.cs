/*
 * Pause menu popup. SetupPopUp copies an optional position and the button texts from the
 * Definition's attribute map. Show and Hide play the bounce tween forward or reversed and report
 * its end to PopupManager. FinishShow and FinishHide switch the backdrop and banner ads, and the
 * object is destroyed after hiding. Restart and exit open a second message popup whose response
 * callback loads a scene, and every button handler acts only while isReady and isShowing are both
 * true.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Globalization;

public class PausePopup : PopupController
{
    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel continueButtonLabel;
    [SerializeField]
    private UILabel restartButtonLabel;
    [SerializeField]
    private UILabel exitButtonLabel;
    [SerializeField]
    private GameObject continueButton;
    [SerializeField]
    private GameObject restartButton;
    [SerializeField]
    private GameObject exitButton;
    [SerializeField]

    private TweenScaleWithBounce animationObject;
    private Definition def;
    /// <summary>
    /// Set once the transparent Win button in OnGUI2 is pressed; from then on OnGUI2 also draws a
    /// visible hint over that button.
    /// </summary>
    private bool pressWin = false;
    public override PopupType GetPopupType()
    {
        return PopupType.Pause;
    }

    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;
        def = pDef;
        // PopupPosition holds "x,y", so "0,120" places the tween object at (0, 120, -1). Any other
        // part count leaves the position alone, and a non-numeric part makes float.Parse throw.
        // Invariant culture keeps '.' as the decimal point on every device locale, which leaves
        // the comma free as the separator.
        if (animationObject && pDef.AttributeMap["PopupPosition"] != null)
        {
            string[] pos = (pDef.GetAttributeValue("PopupPosition").Split(','));
            if (pos.Length == 2)
            {
                animationObject.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), -1);
            }
        }

        // Each text is replaced only when its key is present, so a missing key keeps the label's
        // prefab text.
        if (pDef.AttributeMap["Title"] != null)
        {
            title.text = pDef.GetAttributeValue("Title");
        }


        if (pDef.AttributeMap["ContinueButtonLabel"] != null)
        {
            continueButtonLabel.text = pDef.GetAttributeValue("ContinueButtonLabel");
        }
        if (pDef.AttributeMap["ExitButtonLabel"] != null)
        {
            exitButtonLabel.text = pDef.GetAttributeValue("ExitButtonLabel");
        }

        if (pDef.AttributeMap["RestartButtonLabel"] != null)
        {
            restartButtonLabel.text = pDef.GetAttributeValue("RestartButtonLabel");
        }
        // isReady goes true here, but Show clears it again until FinishShow, so presses during the
        // open animation are ignored.
        isReady = true;
    }

    public override void Show()
    {
        GetComponent<UIPanel>().enabled = true;
        // The backdrop object is activated now, but its sprite stays hidden until FinishShow, so
        // it appears only once the popup has finished opening.
        screenPlane.enabled = false;
        screenPlane.gameObject.active = true;
        isShowing = true;
        isReady = false;
        if (animationObject)
        {
            // When the tween finishes it calls OnShowAnimationEnd on this object, which hands
            // control to PopupManager.OnPopupShowFinished. Without a tween that step runs at once.
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnShowAnimationEnd";
            animationObject.reverseTween = false;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
            OnShowAnimationEnd();
        }
    }

    public override void Hide()
    {
        screenPlane.enabled = false;
        // Clearing isReady first blocks every button handler for the whole close animation.
        isReady = false;
        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnHideAnimationEnd";
            // The same tween played in reverse shrinks the popup, and then OnHideAnimationEnd
            // reports to PopupManager.
            animationObject.reverseTween = true;
            animationObject.Reset();
            animationObject.enabled = true;
        }
        else
        {
            OnHideAnimationEnd();
        }
    }

    public override void FinishShow()
    {
        // Banner ads are loaded only after the popup is fully shown and are hidden again in
        // FinishHide; both calls are skipped when M2Wrapper is null.
        if(Manager.M2Wrapper != null)
            Manager.M2Wrapper.LoadBannerAds();
        screenPlane.enabled = true;
        base.FinishShow();
    }

    public override void FinishHide()
    {
        if(Manager.M2Wrapper != null)
            Manager.M2Wrapper.HideBannerAds();
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.active = false;
        base.FinishHide();
        // The instance is destroyed after every hide, so it cannot be shown again.
        Destroy(gameObject);
    }


    public void RestartPressed()
    {
        Localization localization = Localization.instance;
        if (isReady && isShowing)
        {
            // The confirmation is a separate message popup whose Definition id is
            // PopupType.Massage as an integer string; ConfirmRestart receives its responses.
            Hashtable hashTable = new Hashtable();
            hashTable.Add("Title", localization.Get("txt_Warning"));
            hashTable.Add("Message", localization.Get("txt_RestartMsg"));
            hashTable.Add(PopupController.KEY_OK_BTN_LABEL, localization.Get("txt_Yes")); 
            hashTable.Add("CancelButtonLabel" , localization.Get("txt_No"));
            hashTable.Add("PopupIcon", "UI_popup_icon_warning");
            string id = ((int)PopupType.Massage).ToString();
            Definition pDef = new Definition(id);
            pDef.AttributeMap = hashTable;
            Manager.PopupManager.ShowPopup(ConfirmRestart, pDef);
        }
    }

    public void ResumeGame()
    {
        if (isReady && isShowing)
        {
            // Reports Cancel to whoever opened the pause popup, then hides it by its showTicket.
            // Nothing happens unless the popup is ready and showing.
            if (responseHandler != null)
                responseHandler(PopupResponse.Cancel);
            Debug.Log(this.name + "- ClosePressed ");
            Manager.PopupManager.HidePopup(showTicket);
        }
    }

    public void ExitPressed()
    {
        Localization localization = Localization.instance;
        if (isReady && isShowing)
        {
            // While the tutorial flag is unset, quitting skips the confirmation and exits at once
            // through ConfirmExit(Confirm).
            if (!Manager.UserProfileManager.isPassedTutorial)
            {
                // First time quit - mark isPassedTutorial as true
				Manager.UserProfileManager.isPassedTutorial = true;
				
                ConfirmExit(PopupResponse.Confirm);
            }
            else
            {
                Hashtable hashTable = new Hashtable();
                hashTable.Add("Title", localization.Get("txt_CWarning"));
                hashTable.Add("Message", localization.Get("txt_ExitMsg"));
                hashTable.Add(PopupController.KEY_OK_BTN_LABEL, localization.Get("txt_Yes")); //Yes
                hashTable.Add("CancelButtonLabel", localization.Get("txt_No")); // No
                hashTable.Add("PopupIcon", "UI_popup_icon_warning"); // Warning
                string id = ((int)PopupType.Massage).ToString();
                Definition pDef = new Definition(id);
                pDef.AttributeMap = hashTable;
                Manager.PopupManager.ShowPopup(ConfirmExit, pDef);
            }

        }
    }
    public void TweenScaleEnd()
    {
        Debug.Log("TweenScaleEnd");
    }
    
    private void ConfirmExit(PopupResponse response)
    {
        // This callback also receives the message popup's FinishShow and FinishHide responses from
        // PopupController, so only Confirm acts.
        if (response == PopupResponse.Confirm)
        {
            // ResumeGame sends Cancel to the pause popup's own handler and hides it before the
            // scene load is requested.
            ResumeGame();
            // Scenes are compared by name. When the last scene was MainMenu the exit returns
            // there; in every other case it goes to MapSelection.
            if (Manager.SceneManager.LastScene.ToString().Equals(Scene.MainMenu.ToString()))
            {
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
            }
            else
            {
                Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
            }

        }
    }

    private void ConfirmRestart(PopupResponse response)
    {
        if (response == PopupResponse.Confirm)
        {
            // As with exit, the pause popup is resumed and hidden before PlayGame is reloaded.
            ResumeGame();
            Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.PlayGame);
        }
    }

    public void OnGUI2()
    {
        // Only in PVE mode, draws a fully transparent 100x100 "Win" button at the right edge,
        // centred vertically. Pressing it ends the level as a win through the LevelManager on the
        // GameCore object.
        if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE)
        {
            GUI.color = new Color(0, 0, 0, 0);
            if (GUI.Button(new Rect(Screen.width - 100, Screen.height / 2 - 50, 100, 100), "Win"))
            {
                pressWin = true;
                LevelManager lm = GameObject.Find("GameCore").GetComponent<LevelManager>();
                lm.ProcessGameEnd(PlayerWinLose.Win);
            }
            if (pressWin)
            {
                // After a press the hint is drawn opaque over the same rectangle.
                GUI.color = new Color(1, 1, 1, 1);
                GUI.Label(new Rect(Screen.width - 100, Screen.height / 2 - 50, 100, 100), "Pressed \"Win\"\nPress continue and wait to win");
            }
        }
    }
}
