/*
 * Revive offer popup. SetupPopUp fills the title, message and button labels from the Definition's
 * attribute map, shows any picked coins, gems and item icons, and moves the message depending on
 * whether anything was picked. Show and Hide drive the bounce tween and report its end to
 * PopupManager. FinishShow reveals the backdrop, and FinishHide deactivates it and destroys the
 * object. Responses come from the inherited button handlers, gated by isReady and isShowing.
 */
using System;
using UnityEngine;

public class RevivePopup : PopupController
{
    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private UILabel pickedItemsMsg;
    [SerializeField]
    private UILabel coinNum;
    [SerializeField]
    private UILabel gemNum;
    [SerializeField]
    private UISprite coinIcon;
    [SerializeField]
    private UISprite gemIcon;
    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel cancelButtonLabel;

    [SerializeField]
    private UIImageButton okButton;
    [SerializeField]
    private UIImageButton cancelButton;
    [SerializeField]
    private Transform itemPanel;
    [SerializeField]
    private UISprite iconPrefab;

    [SerializeField]
    private TweenScaleWithBounce animationObject;
    private Definition def;
    private Configuration config;

    /// <summary>
    /// Set true by any of the picked coin, gem or item keys; it decides whether the picked-items
    /// block is shown.
    /// </summary>
    private bool isPickedSomething = false;

    public override PopupType GetPopupType()
    {
        return PopupType.Revive;
    }

    int iconScale = 56;
    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;
        if (pDef.AttributeMap["Title"] != null)
        {
            title.text = pDef.GetAttributeValue("Title");
        }

        if (pDef.AttributeMap["Message"] != null)
        {
            message.text = pDef.GetAttributeValue("Message");
        }


        // An OK label alone gives a one-button look: the cancel button stays active, but its
        // target is disabled and its label blanked.
        if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
        {
            okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
            cancelButton.target.enabled = false;
            cancelButton.gameObject.active = true;
            cancelButtonLabel.text = string.Empty;
        }

        // This check runs after the OK one, so with both labels present the cancel button is
        // re-enabled with its text.
        if (pDef.AttributeMap["CancelButtonLabel"] != null)
        {
            cancelButton.target.enabled = true;
            cancelButton.gameObject.active = true;
            cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
        }

        //picked things
        if (pDef.AttributeMap["PickedCoinNum"] != null)
        {
            Debug.Log("RevivePopup PickedCoinNum"+pDef.GetAttributeValue("PickedCoinNum"));
            // Counts are shown as " x " plus the raw value, so "12" displays as " x 12"; nothing
            // is parsed, so non-numbers pass through.
            coinNum.text = " x " + pDef.GetAttributeValue("PickedCoinNum");
            isPickedSomething = true;
        }

        if (pDef.AttributeMap["PickedGemNum"] != null)
        {
            Debug.Log("RevivePopup PickedGemNum" + pDef.GetAttributeValue("PickedGemNum"));
            gemNum.text = " x " + pDef.GetAttributeValue("PickedGemNum");
            isPickedSomething = true;
        }

        if (pDef.AttributeMap["PickedItemIcons"] != null)
        {
            Debug.Log("RevivePopup PickedItemIcons");
            isPickedSomething = true;
           

            string[] icons = pDef.GetAttributeValue("PickedItemIcons").Split(',');
            // Icons are centred on zero, 64 units apart: two icons land at -32 and 32, and one
            // sits at 0.
            int positionX = -32*(icons.Length - 1);
            for (int i = 0; i < icons.Length; i++)
            {
                UISprite icon = GameObject.Instantiate(iconPrefab) as UISprite;
                icon.spriteName = icons[i];
                icon.MakePixelPerfect();
                Transform trans = icon.transform;
                trans.parent = itemPanel;
                // After MakePixelPerfect, the width becomes iconScale and the height keeps the
                // ratio, so a 28x40 sprite becomes 56x80.
                trans.localScale = new Vector3(iconScale, trans.localScale.y * (iconScale/trans.localScale.x), 1f);
                trans.localPosition = new Vector3(positionX, 0, 1);
                positionX += 64;
            }
        }

        // When anything was picked, all five picked-item widgets show and the message moves down
        // to y = -49; otherwise they are hidden and the message sits at y = 65. Coin and gem
        // widgets show together even if only one key was given.
        if (isPickedSomething)
        {
            coinNum.enabled = true;
            coinIcon.enabled = true;
            gemNum.enabled = true;
            gemIcon.enabled = true;
            pickedItemsMsg.enabled = true;
            message.cachedTransform.localPosition = new Vector3(0, -49, -1);
        }
        else
        {
            coinNum.enabled = false;
            coinIcon.enabled = false;
            gemNum.enabled = false;
            gemIcon.enabled = false;
            pickedItemsMsg.enabled = false;
            message.cachedTransform.localPosition = new Vector3(0, 65, -1);
        }
        // Show clears isReady again, so the buttons stay inactive until the open animation
        // completes.
        isReady = true;
    }

    public override void Show()
    {
        GetComponent<UIPanel>().enabled = true;
        screenPlane.enabled = false;
        // The backdrop object is activated, but its sprite stays hidden until FinishShow.
        screenPlane.gameObject.active = true;
        isShowing = true;
        isReady = false;
        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            // The finished tween calls OnShowAnimationEnd here, handing control to PopupManager;
            // without a tween that runs at once.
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
        // isReady stays false through the close animation, so late presses cannot send a second
        // response.
        isReady = false;
        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            animationObject.callWhenFinished = "OnHideAnimationEnd";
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
        screenPlane.enabled = true;
        base.FinishShow();
    }

    public override void FinishHide()
    {
        GetComponent<UIPanel>().enabled = false;
        screenPlane.gameObject.active = false;
        base.FinishHide();
        // The instance is destroyed after every hide, so each revive offer needs a new popup
        // object.
        Destroy(gameObject);
    }
}
