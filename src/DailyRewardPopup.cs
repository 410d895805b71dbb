using UnityEngine;
using System;

/// <summary>
/// daily reward popup
/// </summary>
public class DailyRewardPopup : PopupController
{
	[SerializeField]
	private UISprite screenPlane;	// main background of the popup

	[SerializeField]
	private UILabel title;	// title label of the popup

	[SerializeField]
	private UILabel message;	// message label of the popup
	
	[SerializeField]
	private UILabel okButtonLabel;	// label of the OK button
	
	[SerializeField]
	private UILabel cancelButtonLabel;	// label of the cancel button

	[SerializeField]
	private UIImageButton okButton;

	[SerializeField]
	private UIImageButton cancelButton;

	[SerializeField]
	private UIImageButton closeButton;
	
	[SerializeField]
	private TweenScaleWithBounce animationObject;	// choose which animation plug to the object

	// calendar list
	[SerializeField]
	private Transform	dayContent;
	
	[SerializeField]
	private DailyRewardContent dailyRewardContent;
	
	[SerializeField]
	private DailyRewardContent[] rewardContentList;
	
	private Definition def;	// definition of the popup
	private Configuration config;	// reference to the configuration of the popup item config
	
	[SerializeField]
	private PopupType popupType = PopupType.DailyReward;
	
	private int imageScale = 71;
	
	#region MonoBehaviour functions
	#endregion
	
	#region PopupController functions
	/// <summary>
	/// Gets the type of popup this controller is using
	/// </summary>
	/// <returns>Type of popup this controller is using</returns>
	public override PopupType GetPopupType( )
	{
		return popupType;
	}
	
	/// <summary>
	/// Sets up a popup for simple message
	/// </summary>
	/// <param name="pHandler">PHandler, handler for ...s.</param>
	/// <param name="pDef">PDef.</param>
	public override void SetupPopUp( PopupHandler pHandler, Definition pDef )
	{
		responseHandler = pHandler;
		def = pDef;

		if( pDef.AttributeMap["Title"] != null )
		{
			title.text = pDef.GetAttributeValue("Title");
		}

		if( pDef.AttributeMap["Message"] != null )
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		
		if( closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null )
		{
			// if there is close button
			bool closeButtonVisibility = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			closeButton.target.enabled = closeButtonVisibility;
			closeButton.gameObject.active = closeButtonVisibility;
		}
		
		// Days run from 1 to 7 and are looked up by internal key "1".."7". Cells beyond
		// rewardContentList.Length are skipped, so a shorter list shows fewer days without error.
		for( int i = 1; i <= 7; i++ ) 
		{
			// setup content of daily calendar..
			
			if( i-1 < rewardContentList.Length ) 
			{
				// Exactly one cell glows, the one whose day number equals AwardGift; if AwardGift
				// is outside 1..7, every cell is greyed.
				bool highLight = ( Manager.DailyRewardManager.AwardGift == i ) ? true : false;
				// A missing definition for a day would make SetupContent fail on giftDef.
				Definition dailyRewardDef = Manager.GiftConfig.GetDefinitionByInternalKey( i.ToString() );
				rewardContentList[i-1].SetupContent( dailyRewardDef, highLight );
			}
		}
		
		isReady = true;
	}
	
	/// <summary>
	/// Sets up a popup for purchases, need name label and cost label and a description label
	/// </summary>
	/// <param name="pHandler">PHandler, handler for ...s.</param>
	/// <param name="pDef">PDef.</param>
	public override void SetupPopUp( PopupHandler pHandler, Configuration pConfig, Definition pDef )
	{
		responseHandler = pHandler;
		
		if( pDef.AttributeMap["Title"] != null )
		{
			title.text = pDef.GetAttributeValue("Title");
		}

		if( pDef.AttributeMap["Message"] != null )
		{
			message.text = pDef.GetAttributeValue("Message");
		}
		
		// The confirm-only layout centres OK and shows close; the cancel block after it overrides
		// this when a cancel label is also given.
		if( pDef.AttributeMap[KEY_OK_BTN_LABEL] != null )
		{
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			// this will drops the confirm button to center
			okButton.transform.localPosition = new Vector3(0, -168, 0);
			closeButton.target.enabled = true;
			closeButton.gameObject.active = true;
			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			// label will hide
			cancelButtonLabel.text = " ";
		}
		
		if( pDef.AttributeMap["CancelButtonLabel"] != null )
		{
			// both labels are exist
			cancelButton.transform.localPosition = new Vector3(-75, -168, 0);
			okButton.transform.localPosition = new Vector3(75, -168, 0);
			closeButton.target.enabled = false;
			closeButton.gameObject.active = false;
			cancelButton.target.enabled = true;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}

		// Calendar cells are not filled on this overload, only on the two-argument one.
		isReady = true;
		
		
	}

	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		// isReady is cleared until the show tween ends, so buttons do nothing during the
		// animation.
		isShowing = true;
		isReady = false;
		
		// if there is animation object attached to the object play it else just show it.
		if(animationObject)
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
	
	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;
		
		// if there is animation object attached to the object play it else just hide it.
		if(animationObject)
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
	
	/// <summary>
	/// Finishes the SHW.
	/// </summary>
	public override void FinishShow()
	{
		screenPlane.enabled = true;
		base.FinishShow();
	}
	
	/// <summary>
	/// Finishes the hide.
	/// </summary>
	public override void FinishHide()
	{
		GetComponent<UIPanel>().enabled = false;
		
		screenPlane.gameObject.active = false;
		base.FinishHide();
		
		// clean up done. we get rid of this popup
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Confirms the pressed.
	/// </summary>
	public override void ConfirmPressed()
	{
		if( okButton != null && !okButton.gameObject.active )
		{
			return;
		}
		base.ConfirmPressed();
	}
	
	/// <summary>
	/// Cancels the pressed.
	/// </summary>
	public override void CancelPressed()
	{
		if( cancelButton != null && !cancelButton.gameObject.active )
		{
			return;
		}
		base.CancelPressed();
	}
	
	/// <summary>
	/// Closes the pressed.
	/// </summary>
	public override void ClosePressed()
	{
		if( closeButton != null && !closeButton.gameObject.active )
		{
			return;
		}
		base.ClosePressed();
	}
	#endregion

	#region Utility
	#endregion
}
