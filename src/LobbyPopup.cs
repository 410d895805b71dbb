/*
 * Fills a lobby popup from a Definition's attribute map, shows and hides it with an optional
 * bounce-scale tween, and can run a timed countdown that closes it on its own. SetupPopUp must run
 * first: it sets labels, sprites, button visibility and layout, reads the countdown length, and
 * marks the popup ready. Show starts the open tween, whose end callback is named
 * OnShowAnimationEnd. FinishShow then turns on the screen plane and starts an iTween value tween
 * that calls UpdateCountDown and CompleteCountDown by method name. CompleteCountDown sets
 * isCompleteCountDown and hides the popup, so FinishHide can report Timesup to the response
 * handler before the object is destroyed.
 */
using UnityEngine;
using System;
using System.Globalization;

public class LobbyPopup : PopupController {
	private const float COUNT_DOWN_LIMIT = 60;

	// ui object
	[SerializeField]
	private UISprite popupIcon;
	[SerializeField]
	private UISprite screenPlane;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel message;
	[SerializeField]
	private UISprite messageIcon;
	[SerializeField]
	private UILabel countDownMessage;
	[SerializeField]
	private UILabel iconMessage;

	[SerializeField]
	private UILabel okButtonLabel;
	[SerializeField]
	private UILabel cancelButtonLabel;
	[SerializeField]
	private UIImageButton okButton;
	[SerializeField]
	private UIImageButton cancelButton;
	[SerializeField]
	private UIImageButton closeButton;

	[SerializeField]
	private TweenScaleWithBounce animationObject;

	// definition
	private Definition def;
	private Configuration config;

	// count down
	float countDownLimit;
	/// <summary>
	/// Set only by CompleteCountDown; it tells FinishHide that the close came from the timer rather
	/// than from a button.
	/// </summary>
	bool isCompleteCountDown;
	public TimesUpHandler timesupHandler;

	public delegate void TimesUpHandler();

	public override PopupType GetPopupType() {
		return PopupType.Lobby;
	}
	
	/// <summary>
	/// Passes a null Configuration. The three-argument overload never reads its configuration, so
	/// both overloads give the same result.
	/// </summary>
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		SetupPopUp(pHandler, null,  pDef);	
	}

	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		this.responseHandler = pHandler;

		//---- setup popup ------ 
		if ( pDef.AttributeMap["PopupIcon"]!=null ) {
			popupIcon.spriteName = pDef.GetAttributeValue("PopupIcon");
		} else {
			popupIcon.enabled = false;
		}
		
		if ( pDef.AttributeMap["Title"]!=null ) {
			title.text = pDef.GetAttributeValue("Title");
		} else {
			title.text = " ";
		}
		
		if ( pDef.AttributeMap["Message"]!=null ) {
			message.text = pDef.GetAttributeValue("Message");
		}
			// The position, line width and pivot below are applied whether or not a Message is
			// given. A position like "120.5,-40" becomes (120.5, -40, -1). A value that does not
			// split into exactly two parts is ignored, and InvariantCulture keeps the dot as the
			// decimal separator whatever the device locale.
			if(pDef.AttributeMap["MessagePosition"]!=null) {
				string[] localPos = pDef.GetAttributeValue("MessagePosition").Split(new char[] { ',' });
				if(localPos.Length == 2) {
					message.transform.localPosition = new Vector3(float.Parse(localPos[0], CultureInfo.InvariantCulture),float.Parse(localPos[1], CultureInfo.InvariantCulture),-1);
				}
			}
			if(pDef.AttributeMap["MessageLineWidth"]!=null) {
				message.lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
			}

			if(pDef.AttributeMap["MessagePivot"]!=null) {
				// The pivot name is matched case-insensitively, so "topleft" and "TopLeft" select
				// the same pivot.
				message.pivot = (UIWidget.Pivot) System.Enum.Parse( typeof(UIWidget.Pivot),  pDef.GetAttributeValue("MessagePivot"), true);
			}
		
		
		if ( pDef.AttributeMap["CountDownSecond"]!=null ) {
			// The label starts at the full length, for example "10", and counts down only once
			// FinishShow starts the tween.
			countDownLimit = int.Parse(pDef.GetAttributeValue("CountDownSecond"));
			countDownMessage.text = countDownLimit.ToString();
		} else {
			countDownMessage.text = " ";
		}
		
		if ( pDef.AttributeMap["MessageIcon"]!=null ) {
			messageIcon.spriteName = pDef.GetAttributeValue("MessageIcon");
			messageIcon.enabled = true;
		} else {
			messageIcon.enabled = false;
		}

		if ( iconMessage != null ) {
			if ( pDef.AttributeMap["IconMessage"]!=null ) {
				iconMessage.text = pDef.GetAttributeValue("IconMessage");
			} else {
				iconMessage.text = " ";
			}
		}
		//---- end setup popup ------ 

		// button
		if ( okButton!=null ) {
			// Without an OK label the OK button is hidden and its label disabled. This must be
			// settled before the cancel block, because that block reads okButton.gameObject.active
			// to choose the layout.
			if ( pDef.AttributeMap[KEY_OK_BTN_LABEL]!=null ) {
				okButton.target.enabled = true;
				okButton.gameObject.active = true;
				okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			} else {
				okButton.target.enabled = false;
				okButton.gameObject.active = false;
				okButtonLabel.enabled = false;
			}
			
			// The explicit OK position is applied before the cancel block, which can still reset x
			// to 0 when no cancel button is shown; "100,-80" then ends as (0, -80, 0).
			if(pDef.AttributeMap["OKButtonPosition"]!=null) {
					string[] localPos = pDef.GetAttributeValue("OKButtonPosition").Split(new char[] { ',' });
					if(localPos.Length == 2) {
						okButton.transform.localPosition = new Vector3(float.Parse(localPos[0], CultureInfo.InvariantCulture),float.Parse(localPos[1], CultureInfo.InvariantCulture),0);
					}
			}
		}
		
		if ( cancelButton!=null ) {
			if ( pDef.AttributeMap["CancelButtonLabel"]!=null ) {
				cancelButton.target.enabled = true;
				cancelButton.gameObject.active = true;
				cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
				
				if ( okButton==null || !okButton.gameObject.active ) {	// use "Cancel button" as OK button
					// Only x changes, so the lone button is centered horizontally and keeps its
					// designed height and depth.
					cancelButton.transform.localPosition = new Vector3( 0 , cancelButton.transform.localPosition.y , cancelButton.transform.localPosition.z );
				}
			} else {
				cancelButton.target.enabled = false;
				cancelButton.gameObject.active = false;
				cancelButtonLabel.enabled = false;

				if ( okButton!=null && okButton.gameObject.active ) {		// use "OK Button" as OK button
					okButton.transform.localPosition = new Vector3( 0 , okButton.transform.localPosition.y , okButton.transform.localPosition.z );
				}
			}
		}

		if ( closeButton!=null ) {
			if ( pDef.AttributeMap["CloseButtonVisible"]!=null ) {
				// The raw map value is cast to string and read by Boolean.Parse, which accepts
				// "true" or "false" in any letter case. When the key is absent, the close button
				// keeps its prefab state.
				bool visible = Boolean.Parse( (string)pDef.AttributeMap["CloseButtonVisible"]);
				closeButton.target.enabled = visible;
				closeButton.gameObject.active = visible;
			}
		}

		isReady = true;
	}

	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;

		// The screen plane's object is activated, but its sprite stays off until FinishShow, so it
		// appears only after the open tween ends.
		screenPlane.enabled = false;
		screenPlane.gameObject.active=true;

		isShowing = true;
		isReady = false;
		
		// play open animation
		if ( animationObject ) {
			// The tween calls back by method name on this object, so renaming OnShowAnimationEnd
			// breaks the open path. With no tween assigned, the callback runs at once inside Show.
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled=true;
		} else {
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide() {
		// disable the screen plane
		screenPlane.enabled = false;

		isReady =false;
		
		// play close animation
		if ( animationObject ) {
			animationObject.eventReceiver = this.gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			// Closing plays the same tween backwards and ends at the OnHideAnimationEnd callback
			// instead.
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled=true;
		} else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() {
		screenPlane.enabled = true;
		
		base.FinishShow();

		// count down
		if ( countDownLimit > 0 ) {
			// Tweens a value from 0 to countDownLimit over countDownLimit seconds with linear
			// easing, so the value equals the elapsed seconds. Both callbacks are looked up by
			// name.
			iTween.ValueTo( base.gameObject, iTween.Hash(  "from" , 0, "to" , countDownLimit , "time" , countDownLimit ,
					                                "easetype", iTween.EaseType.linear ,
					                               	"onupdate" , "UpdateCountDown" , "oncomplete" , "CompleteCountDown" ) );
		}
	}
	
	public override void FinishHide() {
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active=false;
		
		// base.FinishHide runs before the Timesup response and before Destroy, which Unity defers
		// to the end of the frame.
		base.FinishHide();

		// handle count down event
		if ( isCompleteCountDown && responseHandler!=null ) {
			// Timesup is sent only when the popup closed by running out of time, not when a button
			// closed it, and only once, though the handler hides the popup again.
			isCompleteCountDown = false;
			responseHandler(PopupResponse.Timesup);
		}
		
		// destroy after hide
		GameObject.Destroy(this.gameObject);
	}

	void UpdateCountDown( float value ) {
		// Shows the remaining seconds, clamped at 0 and rounded by the "0" format. With a limit of
		// 10 and a value of 3.4, the remainder 6.6 shows as 7.
		countDownMessage.text = Math.Max( 0 , countDownLimit-value ).ToString("0");
	}


	public void CompleteCountDown() {
		// The flag is set first: FinishHide reads it at the end of the close animation, or at once
		// when there is no animation.
		isCompleteCountDown = true;

		this.Hide();
	}


}
