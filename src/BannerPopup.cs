using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// show a popup with two choice
/// </summary>
public class BannerPopup : PopupController
{
	[SerializeField]
	private UISprite screenPlane;	// main background of the popup

	[SerializeField]
	private UILabel title;	// name label of the item

	[SerializeField]
	private UILabel message;	// name label of the item
	
	[SerializeField]
	private UILabel okButtonLabel;	// name label of the item
	
	[SerializeField]
	private UILabel cancelButtonLabel;	// name label of the item

	[SerializeField]
	private UIImageButton okButton;

	[SerializeField]
	private UIImageButton cancelButton;

	[SerializeField]
	private UIImageButton closeButton;
	
	[SerializeField]
	private TweenScaleWithBounce animationObject;	// choose which animation plug to the object
	
	[SerializeField]
	private UITexture bannerImg;	// banner image of the item

	private Definition def;	// definition of the popup
	private Configuration config;	// reference to the configuration of the popup item config
	
	[SerializeField]
	private PopupType popupType = PopupType.Massage;
	
	private int imageScale = 71;
	
	private Material mMat;
	Texture2D	mTex;
	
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
		title.text = " ";
		message.text = " ";

		// Only a present "imgUrl" starts the download; the banner stays empty until the coroutine
		// finishes, and setup does not wait for it.
		if( pDef.AttributeMap["imgUrl"] != null )
		{
			// load banner texture
			StartCoroutine(LoadTexture(((string)pDef.AttributeMap["imgUrl"])));
		}
		
		// Any value under "OKButtonVisible" takes this path, even "false", because only presence
		// is checked. The close button is switched on and the cancel button keeps its object
		// active but loses its target and label.
		if( pDef.AttributeMap["OKButtonVisible"] != null )
		{
			// if there is only a OK button
			closeButton.target.enabled = true;
			closeButton.gameObject.active = true;
			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = " ";
		}

		// bool.Parse accepts only "true" or "false" in any letter case; any other text throws and
		// leaves isReady false.
		if( closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null )
		{
			// if there is close button
			closeButton.target.enabled = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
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
		
		// This block runs after the OK block, so when both labels are present the two-button
		// layout wins and the close button is hidden.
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
		

		isReady = true;
	}

	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		isShowing = true;
		// isReady stays false while the show tween runs, so input is ignored until
		// OnShowAnimationEnd.
		isReady = false;
		
		// if there is animation object attached to the object play it else just show it.
		if(animationObject)
		{
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			// Reset before enabling so the tween replays from its start, and reverseTween sets the
			// direction for this run.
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
		
		// the banner's own material and texture go with it
		if( mMat != null )
			Destroy(mMat);
		if( mTex != null )
			Destroy(mTex);
		// clean up done. we get rid of this popup
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Confirms the pressed.
	/// </summary>
	public override void ConfirmPressed()
	{
		// A press routed here while the button's object is inactive is dropped, so only a visible
		// button can answer the handler.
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

	#region Banner
	/// <summary>
	/// load texture from url
	/// </summary>
	/// <param name="bannerUrl">Banner url.</param>
	IEnumerator LoadTexture( string bannerUrl )
	{
		WWW www = new WWW(bannerUrl);
		yield return www;

		// On a failed request the texture may be null or a placeholder; only the texture of a
		// request without an error replaces the material.
		mTex = www.texture;
		if (string.IsNullOrEmpty(www.error) && mTex != null)
		{
			// if there is no previous mat, create one
			if(bannerImg.material == null)
			{
				mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
			else
			{
				// copy existing mat
				mMat = new Material(bannerImg.material);
			}
			
			// make texture work
			bannerImg.material = mMat;
			mMat.mainTexture = mTex;
			bannerImg.MakePixelPerfect();
		}
		// Dispose runs whether or not a texture was produced, and mTex stays referenced by the
		// material.
		www.Dispose();
	}
	#endregion
	#region Utility
	#endregion
}
