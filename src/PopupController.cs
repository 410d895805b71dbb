/*
 * Base for the game's popups. It holds the response callback, the ticket handed to
 * PopupManager.HidePopup, and the isReady/isShowing pair that gates each button handler.
 * Subclasses override Show, Hide and SetupPopUp, and the animation-end methods report to
 * PopupManager. FinishShow and FinishHide set the flags and send FinishShow or FinishHide to the
 * same callback that later gets Confirm, Cancel or Close.
 */
using UnityEngine;

public class PopupController : MonoBehaviour
{
    public const string KEY_OK_BTN_LABEL = "OKButtonLabel";

    /// <summary>
    /// Each button handler passes this to PopupManager.HidePopup to name the shown popup.
    /// </summary>
    public int showTicket;

    /// <summary>
    /// This callback receives every response, including FinishShow and FinishHide, so it must check
    /// which value it got.
    /// </summary>
    public PopupHandler responseHandler;

    public delegate void PopupHandler(PopupResponse response);

    protected bool skipAnimation;
    /// <summary>
    /// Buttons act only when both flags are true. isShowing spans Show to FinishHide, and isReady
    /// is cleared while an animation runs and set again in FinishShow.
    /// </summary>
    protected bool isReady;
    protected bool isShowing;
    
    public bool SkipAnimation
    {
        get { return skipAnimation; }
        set { skipAnimation = value; }
    }

    public bool IsReady
    {
        get { return isReady; }
        set { isReady = value;}
    }

    public virtual PopupType GetPopupType()
    {
        return PopupType.None;
    }

    public virtual void Show()
    {
        Debug.Log("Show");
    }
    
    public virtual void Hide()
    {
        Debug.Log("Hide");
    }
    
    public virtual void OnShowAnimationEnd()
    {
        Manager.PopupManager.OnPopupShowFinished(this);
    }
    
    public virtual void OnHideAnimationEnd()
    {
        Manager.PopupManager.OnPopupHideFinished(this);        
    }

    public virtual void FinishShow()
    {
        isReady = true;
        if (responseHandler != null)
            responseHandler(PopupResponse.FinishShow);
    }

    public virtual void FinishHide()
    {
        isShowing = false;
        if (responseHandler != null)
            responseHandler(PopupResponse.FinishHide);
    }


    public virtual void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        Debug.Log("SetupPopUp");
    }
    public virtual void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef)
    {
        Debug.Log("SetupPopUp");
    }

    public virtual void ConfirmPressed()
    {
        // The callback runs before HidePopup, so it sees the popup still showing. With no callback
        // the popup is still hidden.
        if (isReady && isShowing)
        {
            if (responseHandler != null)
                responseHandler(PopupResponse.Confirm);
            Manager.PopupManager.HidePopup(showTicket);
        }
    }

    public virtual void CancelPressed()
    {
        if (isReady && isShowing)
        {
            if (responseHandler != null)
                responseHandler(PopupResponse.Cancel);
            Manager.PopupManager.HidePopup(showTicket);
        }
    }

    public virtual void ClosePressed()
    {
        Debug.Log("ClosePressed");
        // Unlike Confirm and Cancel, a close also plays the common popup-close sound before
        // hiding. The log line above is written even when the press is ignored.
        if (isReady && isShowing)
        {
            if (responseHandler != null)
            {
                responseHandler(PopupResponse.Close);
                Debug.Log("ClosePressed");
            }
            //hide
            Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.PopupClose);
            Manager.PopupManager.HidePopup(showTicket);
        }
    }
}
