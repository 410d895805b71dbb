/*
 * End-of-battle result popup. SetupPopUp fills the title, the OK button, coin and gem amounts with
 * their totals, and a centred row of picked item icons from the Definition's attribute map. Show
 * and Hide play the bounce tween forward or reversed and report its end to PopupManager.
 * FinishShow reveals the backdrop, while FinishHide deactivates it and destroys the object.
 * Buttons use the inherited handlers, gated by isReady and isShowing.
 */
using UnityEngine;

public class ResultPopup : PopupController
{
    /// <summary>
    /// Attribute-map key names for the result Definition; SetupPopUp reads the title, coin, gem and
    /// item-icon keys.
    /// </summary>
    public const string KEY_BATTLE_RESULT = "BattleResult";
    public const string KEY_RESULT_TITLE = "ResultTitle";
    public const string KEY_AWARD_COIN_NUM = "AwardCoinNum";
    public const string KEY_PICKED_COIN_NUM = "PickedCoinNum";
    public const string KEY_PICKED_ITEM_ICONS = "PickedItemIcons";
	
    public const string KEY_AWARD_GEM_NUM = "AwardGemNum";
    public const string KEY_PICKED_GEM_NUM = "PickedGemNum";

    public const string KEY_BATTLE_REULT = "BattleResult";

    [SerializeField]
    private UISprite screenPlane;
    [SerializeField]
    private UISprite resultTitle;
    [SerializeField]
    private UILabel resultTitleLabel;

    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel[] coinLabels;

    [SerializeField]
    private UIImageButton okButton;

    [SerializeField]
    private Transform itemPanel;
    [SerializeField]
    private UISprite iconPrefab;

    [SerializeField]
    private TweenScaleWithBounce animationObject;
    private Definition def;
    private Configuration config;
    public override PopupType GetPopupType()
    {
        return PopupType.Result;
    }

    /// <summary>
    /// Target width in units for each item icon; the height is scaled by the same factor to keep
    /// the sprite's aspect ratio.
    /// </summary>
    int iconScale = 56;
    public override void SetupPopUp(PopupHandler pHandler, Definition pDef)
    {
        responseHandler = pHandler;
        if (pDef.AttributeMap[KEY_RESULT_TITLE] != null)
        {
            resultTitleLabel.text = pDef.GetAttributeValue(KEY_RESULT_TITLE);
        }

        // Without an OK label the button keeps its prefab state; with one it is activated and its
        // target enabled.
        if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
        {
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
            okButton.target.enabled = true;
            okButton.gameObject.active = true;
        }

        // Labels 0 to 2 show the awarded coins, the picked coins and their sum, and labels 3 to 5
        // do the same for gems, so coinLabels needs at least six entries. Award "100" plus picked
        // "25" gives 125. A missing key adds nothing, so with neither key the total reads 0.
        // int.Parse throws on a non-integer value.
        int totalCoin = 0;
        if (pDef.AttributeMap[KEY_AWARD_COIN_NUM] != null)
        {
            coinLabels[0].text = pDef.GetAttributeValue(KEY_AWARD_COIN_NUM);
			totalCoin+= int.Parse(pDef.GetAttributeValue(KEY_AWARD_COIN_NUM));
        }
        if (pDef.AttributeMap[KEY_PICKED_COIN_NUM] != null)
        {
            coinLabels[1].text = pDef.GetAttributeValue(KEY_PICKED_COIN_NUM);
			totalCoin+= int.Parse(pDef.GetAttributeValue(KEY_PICKED_COIN_NUM));
        }
		coinLabels[2].text = totalCoin.ToString();
       
        int totalGem = 0;
        if (pDef.AttributeMap[KEY_AWARD_GEM_NUM] != null)
        {
            coinLabels[3].text = pDef.GetAttributeValue(KEY_AWARD_GEM_NUM);
			totalGem += int.Parse(pDef.GetAttributeValue(KEY_AWARD_GEM_NUM));
        }
        if (pDef.AttributeMap[KEY_PICKED_GEM_NUM] != null)
        {
            coinLabels[4].text = pDef.GetAttributeValue(KEY_PICKED_GEM_NUM);
			totalGem += int.Parse(pDef.GetAttributeValue(KEY_PICKED_GEM_NUM));
        }
		coinLabels[5].text = totalGem.ToString();

        if (pDef.AttributeMap[KEY_PICKED_ITEM_ICONS] != null)
        {
            string[] icons = pDef.GetAttributeValue(KEY_PICKED_ITEM_ICONS).Split(',');
            // Icons sit 64 units apart, centred on zero. The first starts at -32*(n-1), so three
            // icons land at -64, 0 and 64.
            int positionX = -32 * (icons.Length - 1);
            for (int i = 0; i < icons.Length; i++)
            {
                UISprite icon = GameObject.Instantiate(iconPrefab) as UISprite;
                icon.spriteName = icons[i];
                // MakePixelPerfect first sizes the sprite to its source image. The width is then
                // set to iconScale and the height scaled by the same ratio, so 112x84 becomes
                // 56x42.
                icon.MakePixelPerfect();
                Transform trans = icon.transform;
                // The parent is set before the local scale and position, so both are read in
                // itemPanel's space.
                trans.parent = itemPanel;
                trans.localScale = new Vector3(iconScale, trans.localScale.y * (iconScale / trans.localScale.x), 1f);
                trans.localPosition = new Vector3(positionX, 0, 1);
                positionX += 64;
            }
        }
       
        // Show clears isReady again until FinishShow, so the button waits for the open animation.
        isReady = true;
    }

    public override void Show()
    {
        GetComponent<UIPanel>().enabled = true;
        // The backdrop object is activated, but its sprite is drawn only from FinishShow on.
        screenPlane.enabled = false;
        screenPlane.gameObject.active = true;
        isShowing = true;
        isReady = false;
        if (animationObject)
        {
            animationObject.eventReceiver = gameObject;
            // When the tween ends it calls OnShowAnimationEnd here, which reports to PopupManager;
            // without a tween that runs immediately.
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
        // Clearing isReady blocks the inherited button handlers while the popup closes.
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
        // Destroying the object after every hide means each result display needs a new instance.
        Destroy(gameObject);
    }
}
