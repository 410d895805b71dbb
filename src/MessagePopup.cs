/*
 * Fills a general message popup from a Definition's attribute map, runs its show and hide tweens,
 * and destroys itself once hidden. SetupPopUp must run first. It places the popup, icon, title,
 * message, image and caption from optional "x,y" attributes, chooses which of the OK, cancel and
 * close buttons appear, centers a lone OK or cancel button, and marks the popup ready. Show
 * enables the panel and screen plane and starts the open tween, whose callback is named
 * OnShowAnimationEnd. Hide plays the reversed tween toward OnHideAnimationEnd, and FinishHide
 * destroys the object. The three press overrides drop presses for buttons that SetupPopUp hid.
 */
using UnityEngine;
using System;
using System.Globalization;

public class MessagePopup : PopupController {
	// ui object
	[SerializeField]
	private UISprite screenPlane;
    [SerializeField]
    private UISprite icon;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel message;
	
	[SerializeField]
	private UISprite image;
	[SerializeField]
	private UILabel imageText;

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
	/// <summary>
	/// Set per prefab in the inspector, so this one class can answer for different PopupType
	/// values; it defaults to Massage.
	/// </summary>
	[SerializeField]
	private PopupType popupType = PopupType.Massage;
	
	// definition
	private Definition def;
	private Configuration config;

    private int imageScale = 71;

	public override PopupType GetPopupType() {
		return this.popupType;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		this.responseHandler = pHandler;
		def = pDef;
		
		// PopupPosition moves the tween target rather than this object; "0,50" places it at (0,
		// 50, -1). A value that does not split into exactly two parts is ignored, as with every
		// position attribute below.
		if(animationObject && pDef.AttributeMap["PopupPosition"]!=null) {
			string[] triggerPos = pDef.GetAttributeValue("PopupPosition").Split(new char[] { ',' });
			if(triggerPos.Length == 2) {
				animationObject.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-1);
			}
		}
		
		if ( icon != null ) {
            if (pDef.AttributeMap["PopupIcon"]!=null) {
                icon.spriteName = pDef.GetAttributeValue("PopupIcon");
                // MakePixelPerfect resizes the sprite to the native size of the sprite just
                // chosen, so icons of different sizes are not stretched to the prefab's size.
                icon.MakePixelPerfect();
            } else {
                icon.enabled = false;
            }
        
    		if(pDef.AttributeMap["PopupIconPosition"]!=null) {
    			string[] triggerPos = pDef.GetAttributeValue("PopupIconPosition").Split(new char[] { ',' });
    			if(triggerPos.Length == 2) {
    				icon.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-1);
    			}
    		}
        }

		
		// Unlike the lobby popup, an absent Title leaves the prefab text in place instead of
		// blanking it. Title, message, image and caption positions all use z -3.
		if ( title ) {
			if ( pDef.AttributeMap["Title"]!=null ) {
				title.text = pDef.GetAttributeValue("Title");
			}
			if(pDef.AttributeMap["TitlePosition"]!=null) {
				string[] triggerPos = pDef.GetAttributeValue("TitlePosition").Split(new char[] { ',' });
				if(triggerPos.Length == 2) {
					title.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-3);
				}
			}
		}
		
		if ( message ) {
			if ( pDef.AttributeMap["Message"]!=null ) {
				message.text = pDef.GetAttributeValue("Message");
			}
			if(pDef.AttributeMap["MessagePosition"]!=null) {
				string[] triggerPos = pDef.GetAttributeValue("MessagePosition").Split(new char[] { ',' });
				if(triggerPos.Length == 2) {
					message.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-3);
				}
			}
			// MessageScale sets only x and y, with z fixed at 1; "0.8,0.8" draws the message at 80
			// percent size.
			if(pDef.AttributeMap["MessageScale"]!=null) {
				string[] triggerPos = pDef.GetAttributeValue("MessageScale").Split(new char[] { ',' });
				if(triggerPos.Length == 2) {
					message.transform.localScale = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),1);
				}
			}
			if(pDef.AttributeMap["MessageLineWidth"]!=null) {
				message.lineWidth = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
			}
			if(pDef.AttributeMap["MessagePivot"]!=null) {
				// The pivot name is matched without regard to letter case.
				message.pivot = (UIWidget.Pivot) System.Enum.Parse( typeof(UIWidget.Pivot),  pDef.GetAttributeValue("MessagePivot"), true);
			}
		}

		if ( image != null ) {
			// The image and its caption are enabled only when their attribute is present;
			// otherwise they keep the enabled state the prefab gives them.
			if ( pDef.AttributeMap["Image"]!=null ) {
                Debug.Log("Image :" + pDef.GetAttributeValue("Image"));
                image.spriteName = pDef.GetAttributeValue("Image");
                image.MakePixelPerfect();
				image.enabled = true;
			}
			if(pDef.AttributeMap["ImagePosition"]!=null) {
				string[] triggerPos = pDef.GetAttributeValue("ImagePosition").Split(new char[] { ',' });
				if(triggerPos.Length == 2) {
					image.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-3);
				}
			}
			// The caption is handled inside the image check, so no ImageText attribute is applied
			// when no image sprite is assigned.
			if ( pDef.AttributeMap["ImageText"]!=null ) {
				imageText.text = pDef.GetAttributeValue("ImageText");
				imageText.enabled = true;
			}
			if(pDef.AttributeMap["ImageTextPosition"]!=null) {
				string[] triggerPos = pDef.GetAttributeValue("ImageTextPosition").Split(new char[] { ',' });
				if(triggerPos.Length == 2) {
					imageText.transform.localPosition = new Vector3(float.Parse(triggerPos[0], CultureInfo.InvariantCulture),float.Parse(triggerPos[1], CultureInfo.InvariantCulture),-3);
				}
			}
		}

		// button
		if ( okButton!=null ) {
			// The OK result must be settled first, because the cancel block reads
			// okButton.gameObject.active to choose the layout.
			if ( pDef.AttributeMap[KEY_OK_BTN_LABEL]!=null ) {
				okButton.target.enabled = true;
				okButton.gameObject.active = true;
				okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
			} else {
				okButton.target.enabled = false;
				okButton.gameObject.active = false;
				okButtonLabel.enabled = false;
			}
			 
			// The OK position keeps z at 0, and the centering step in the cancel block can still
			// reset its x when no cancel button is shown.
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
					// Only x is reset to 0, which centers the lone button while keeping its height
					// and depth.
					cancelButton.transform.localPosition = new Vector3( 0 , cancelButton.transform.localPosition.y , cancelButton.transform.localPosition.z );
				}
			} else {
				cancelButton.target.enabled = false;
                cancelButton.gameObject.active = false;
                cancelButtonLabel.enabled = false;

				if ( okButton != null && okButton.gameObject.active ) {		// use "OK Button" as OK button
					okButton.transform.localPosition = new Vector3( 0 , okButton.transform.localPosition.y , okButton.transform.localPosition.z );
				}
			}
		}

		if ( closeButton!=null ) {
			if ( pDef.AttributeMap["CloseButtonVisible"]!=null ) {
				// Boolean.Parse accepts "true" or "false" in any letter case. When the key is
				// absent, the close button keeps its prefab state.
				bool visible = Boolean.Parse( (string)pDef.AttributeMap["CloseButtonVisible"]);
				closeButton.target.enabled = visible;
				closeButton.gameObject.active = visible;
			}
		}

		isReady = true;
	}

	public override void Show() {
		this.GetComponent<UIPanel>().enabled = true;
		
		// Unlike the lobby and option popups, the screen plane sprite is enabled immediately, so
		// it is visible during the open tween.
		screenPlane.enabled = true;
		screenPlane.gameObject.active=true;

		isShowing = true;
		isReady = false;
		
		// play open animation
		if ( animationObject ) {
			// The tween reports back by method name on this object, so OnShowAnimationEnd must
			// keep that name. With no tween, the callback runs directly.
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
			// Closing plays the same tween in reverse and then calls OnHideAnimationEnd.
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
	}
	
	public override void FinishHide() {
		this.GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active=false;
		
		// base.FinishHide runs before Destroy, which Unity defers to the end of the frame.
		base.FinishHide();
		
		// destroy after hide
		GameObject.Destroy(this.gameObject);
	}

	public override void ConfirmPressed() {
		// A press is dropped only when the button is assigned but was hidden by SetupPopUp. With
		// no OK button assigned, the press still reaches base.ConfirmPressed.
		if ( okButton!=null && !okButton.gameObject.active ) {
			return;
        }
        base.ConfirmPressed();
    }

	public override void CancelPressed() {
        // Same rule as confirm: a cancel button hidden for lack of a CancelButtonLabel gives no
        // Cancel response.
        if ( cancelButton != null && !cancelButton.gameObject.active ) {
			return;
        }
        base.CancelPressed();
    }

	public override void ClosePressed() {
		// A close button hidden by CloseButtonVisible "false" gives no Close response, even if a
		// close press arrives.
		if ( closeButton!=null && !closeButton.gameObject.active ) {
			return;
        }
        base.ClosePressed();
    }
}
