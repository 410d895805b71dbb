/*
 * Lets the player convert gems into coins through one TransferPackage per coin package, each
 * calling TransferPressed with its gem cost and coin amount. A transfer the selected profile can
 * afford is sent through M2Wrapper and shown as two floating labels; otherwise a warning dialog
 * offers to open the shop. Show and Hide use the bounce tween. A request to open the shop waits
 * until FinishHide, after this popup is destroyed.
 */
using UnityEngine;
using System.Collections;

public class TransferPopup : PopupController
{
	[SerializeField] UISprite				screenPlane		= null;
	[SerializeField] UILabel				title;
	[SerializeField] UIImageButton			closeButton		= null;
	[SerializeField] TweenScaleWithBounce	animationObject = null;
	
	[SerializeField] UILabel				transferCoinEffect;
	[SerializeField] UILabel				transferGemEffect;

	[SerializeField] TransferPackage		transferPackage = null;
	[SerializeField] UITable				packageTable;

	/// <summary>
	/// Starting positions of the effect labels, captured during setup, so each transfer animates
	/// from the same place rather than from where the last tween left the label.
	/// </summary>
	Vector3	initCoinPos;
	Vector3	initGemPos;
	TweenPosition tweenTransferCoinPos;
	TweenPosition tweenTransferGemPos;
	TweenColor tweenTransferCoinColor;
	TweenColor tweenTransferGemColor;
	
	Definition	def;
	Configuration config;
	
	/// <summary>
	/// Set by GetGemsPressed and cleared in FinishHide, which opens the shop once the hide
	/// transition completes.
	/// </summary>
	bool		moreGemsPressed;
	int transferGemNum = 1;
	int	transferCoinsNum = 100;
	
	public override PopupType GetPopupType()
	{
		return PopupType.Transfer;
	}

	public override void SetupPopUp (PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;
		def = pDef;

		Localization textReader = Localization.instance;
		ArrayList packageList;
		packageList = Manager.PackageConfig.GetCoinPackageList();
			
		TransferPackage tp;
		// This loop variable shadows the def field only inside the loop; the field keeps pDef.
		foreach (Definition def in packageList)
		{
			tp = (TransferPackage)Instantiate(transferPackage);
			Transform t = tp.gameObject.transform;
			t.parent = packageTable.transform;
			t.localScale = Vector3.one;
			// The placeholder position is replaced when packageTable.Reposition lays out all
			// packages after the loop.
			t.localPosition = -Vector3.one;
			tp.SetupPackage(def, new TransferPackage.TransferHandler(TransferPressed));
		}
		packageTable.Reposition();

		title.text = textReader.Get("txt_TransferTitle");

		// The tween components are looked up once here; TransferPressed reconfigures and replays
		// them for each transfer.
		tweenTransferCoinPos = transferCoinEffect.GetComponent<TweenPosition>();
		tweenTransferCoinColor = transferCoinEffect.GetComponent<TweenColor>();
		tweenTransferGemPos = transferGemEffect.GetComponent<TweenPosition>();
		tweenTransferGemColor = transferGemEffect.GetComponent<TweenColor>();
		initCoinPos = transferCoinEffect.transform.localPosition;
		initGemPos = transferGemEffect.transform.localPosition;
		transferCoinEffect.text = string.Empty;
		transferGemEffect.text = string.Empty;
		isReady = true;
	}
	
	public override void SetupPopUp (PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		
		// The configuration is not used; setup depends only on the handler and definition.
		SetupPopUp( pHandler, pDef);
	}
	
	public override void Show ()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		if (animationObject)
		{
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
	
	public override void Hide ()
	{
		screenPlane.enabled = false;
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

	public override void FinishShow ()
	{
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		Destroy(gameObject);
			
		if (moreGemsPressed)
		{
			Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
			moreGemsPressed = false;
		}
	}
	
	public override void ClosePressed()
	{
		// Closing is refused while the close button is inactive.
		if(!closeButton.gameObject.active)
			return;
		
		base.ClosePressed();
	}
	
	/// <summary>
	/// The flag takes effect only in FinishHide, so the shop opens after this popup has closed.
	/// </summary>
	void GetGemsPressed()
	{
		ClosePressed();
		moreGemsPressed = true;
	}
	
	void TransferPressed(int gemNum, int coinNmu)
	{
		transferCoinsNum = coinNmu;
		transferGemNum = gemNum;

		// A transfer needs a non-zero gem cost no larger than the selected profile's gems. For
		// gemNum 5 and coinNmu 500, the labels read "- 5" and "+ 500", and each rises 30 units
		// from its captured start.
		if (Manager.UserProfileManager.GetSelectedProfile().Gems >= transferGemNum && transferGemNum != 0)
		{
			Manager.M2Wrapper.TransferGemToCoin(transferGemNum, transferCoinsNum);
			transferGemEffect.text = "- " + transferGemNum.ToString();
			transferCoinEffect.text = "+ " + transferCoinsNum.ToString();
			
			Vector3 posToEase = initCoinPos;
			posToEase.y += 30;
			tweenTransferCoinPos.from = initCoinPos;
			tweenTransferCoinPos.to = posToEase;
			
			posToEase = initGemPos;
			posToEase.y += 30;
			tweenTransferGemPos.from = initGemPos;
			tweenTransferGemPos.to = posToEase;
			
			// Reset restarts each tween from its beginning, so repeated presses replay the effect.
			tweenTransferCoinPos.Reset();
			tweenTransferCoinPos.enabled = true;
			tweenTransferGemPos.Reset();
			tweenTransferGemPos.enabled = true;
			
			tweenTransferCoinColor.Reset();
			tweenTransferCoinColor.enabled = true;
			tweenTransferGemColor.Reset();
			tweenTransferGemColor.enabled = true;

			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);
		}
		else 
		{
			Localization textReader = Localization.instance;
			Hashtable dialog2 = new Hashtable();
			dialog2.Add("Title", textReader.Get("txt_NotEnoughGemsTitle") );
			dialog2.Add("Message", textReader.Get("txt_NotEnoughGemsMsg") );
			dialog2.Add("PopupIcon","UI_popup_icon_warning");
			dialog2.Add(KEY_OK_BTN_LABEL , textReader.Get("txt_OK") );
			dialog2.Add("CancelButtonLabel", textReader.Get("txt_Cancel") );
			// This local def carries the warning dialog's attributes to the generic popup.
			Definition	def = new Definition("1");
			def.AttributeMap = dialog2;
			Manager.PopupManager.ShowPopup(ShopPopupResponse , def );
		}
	}

	/// <summary>
	/// Confirm in the not-enough-gems dialog opens the shop; Cancel and Close do nothing.
	/// </summary>
	private void ShopPopupResponse(PopupResponse response)
	{
		switch (response) 
		{
			case PopupResponse.Confirm:
				Manager.PopupManager.ShowPopup(PopupType.Shop,null, null, null);
				break;
			case PopupResponse.Cancel:
				break;
			case PopupResponse.Close:
				break;
		}
	}

}
