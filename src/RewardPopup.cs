/*
 * Builds a message or reward dialog from the string attributes of a Definition and runs its show
 * and hide transitions. SetupPopUp reads optional keys from the definition's AttributeMap. It
 * applies text, sprite names, positions and button visibility to whichever serialized widgets are
 * assigned, then adds one item per rewarded entry under the item panel. Show and Hide pass control
 * to the bounce tween, which calls back by message name when it ends; with no tween the end
 * handler runs at once. FinishShow turns the background plane on, and FinishHide turns it off and
 * destroys the popup object.
 */
using UnityEngine;
using System;
using System.Globalization;

public class RewardPopup : PopupController
{
	/// <summary>
	/// Attribute key whose value lists rewards as icon,quantity pairs separated by semicolons; the
	/// INDEX constants give each field's position within a pair.
	/// </summary>
	public const string KEY_REWARDED_ITEM		= "RewardedItem";
	public const int	INDEX_REWARD_ICON		= 0;
	public const int	INDEX_REWARD_QTY		= 1;
	[SerializeField] UISprite			screenPlane		= null;
	[SerializeField] UISprite			icon = null;
	[SerializeField] UILabel			title = null;
	[SerializeField] UILabel			message = null;
	[SerializeField] UILabel			bottomMessage = null;
	[SerializeField] UILabel			okButtonLabel = null;
	[SerializeField] UILabel			cancelButtonLabel = null;
	[SerializeField] UIImageButton		okButton = null;
	[SerializeField] UIImageButton		cancelButton = null;
	[SerializeField] UIImageButton		closeButton = null;
	[SerializeField] Transform			itemPanel = null;
	[SerializeField] GameObject			itemPrefab = null;
	/// <summary>
	/// Tween played forward on Show and in reverse on Hide; when it is not assigned, both
	/// transitions complete immediately.
	/// </summary>
	[SerializeField] TweenScaleWithBounce animationObject = null;
	
	Definition	def;
	Configuration config;
	
	/// <summary>
	/// Serialized so each prefab instance can report its own popup type through GetPopupType.
	/// </summary>
	[SerializeField] PopupType popupType = PopupType.Massage;
	/// <summary>
	/// Horizontal span, in panel units, across which reward items are spread; it is used with
	/// integer division.
	/// </summary>
	int	ITEM_PANEL_WIDTH	= 350;
	
	public override PopupType GetPopupType()
	{
		return popupType;
	}
	
	public override void SetupPopUp (PopupHandler pHandler, Definition pDef)
	{
		responseHandler = pHandler;

		def = pDef;
		
		// Each position attribute is an "x,y" string parsed with the invariant culture, so the
		// decimal separator is always a dot; values with any other number of commas are ignored.
		// The z value depends on the widget: -1 here and for the icon, -3 for title and message
		// text, 0 for the OK button.
		if (animationObject && pDef.AttributeMap["PopupPosition"] != null)
		{
			string[] pos = pDef.GetAttributeValue("PopupPosition").Split(',');
			if (pos.Length == 2)
			{
				animationObject.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), -1);
			}
		}
		
		if(icon != null)
		{
			// Without a PopupIcon attribute the icon sprite is disabled rather than left showing
			// the prefab's default sprite.
			if (pDef.AttributeMap["PopupIcon"] != null)
			{
				icon.spriteName = pDef.GetAttributeValue("PopupIcon");
				icon.MakePixelPerfect();
			}
			else
			{
				icon.enabled = false;
			}
			
			if (pDef.AttributeMap["PopupIconPosition"] != null)
			{
				string[] pos = pDef.GetAttributeValue("PopupIconPosition").Split(',');
				if (pos.Length == 2)
				{
					icon.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), -1);
				}
			}
		}
		
		if (title)
		{
			if (pDef.AttributeMap["Title"] != null)
			{
				title.text = pDef.GetAttributeValue("Title");
			}
			
			if (pDef.AttributeMap["TitlePosition"] != null)
			{
				string[] pos = pDef.GetAttributeValue("TitlePosition").Split(',');
				if (pos.Length == 2)
				{
					title.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), -3);
				}
			}
		}
		
		if (message)
		{
			if (pDef.AttributeMap["Message"] != null)
			{
				message.text = pDef.GetAttributeValue("Message");
			}
			
			if (pDef.AttributeMap["MessagePosition"] != null)
			{
				string[] pos = pDef.GetAttributeValue("MessagePosition").Split(',');
				if (pos.Length == 2)
				{
					message.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), -3);
				}
			}
			
			if (pDef.AttributeMap["MessageScale"] != null)
			{
				string[] scale = pDef.GetAttributeValue("MessageScale").Split(',');
				if (scale.Length == 2)
				{
					// Only x and y scale come from the attribute; z stays 1.
					message.transform.localScale = new Vector3(float.Parse(scale[0], CultureInfo.InvariantCulture), float.Parse(scale[1], CultureInfo.InvariantCulture), 1);
				}
			}
			
			if (pDef.AttributeMap["MessageLineWidth"] != null)
			{
				// int.Parse uses the current culture and throws on a non-numeric value.
				message.lineWidth = int.Parse( pDef.GetAttributeValue("MessageLineWidth") ) ;
			}
			
			if (pDef.AttributeMap["MessagePivot"] != null)
			{
				// The parse ignores case, so "center" and "Center" give the same pivot; an unknown
				// name throws.
				message.pivot = (UIWidget.Pivot)System.Enum.Parse(typeof(UIWidget.Pivot) , pDef.GetAttributeValue("MessagePivot") , true ) ;
			}
		}

		if (bottomMessage && pDef.AttributeMap["BottomMessage"] != null)
		{
			Debug.Log(pDef.GetAttributeValue("BottomMessage"));
			bottomMessage.text = pDef.GetAttributeValue("BottomMessage");
		}
		
		if(okButton != null)
		{
			// An OK label centres the OK button and leaves the cancel button active but with its
			// target disabled and a blank label. The CancelButtonLabel block below reverses this
			// when a cancel label is also given.
			if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null)
			{
				okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);
				okButton.transform.localPosition = Vector3.zero;

				if(cancelButton != null)
				{
					cancelButton.target.enabled = false;
					cancelButton.gameObject.active = true;
					cancelButtonLabel.text = " ";
				}
			}

			if (pDef.AttributeMap["OKButtonVisible"] != null)
			{
				// bool.Parse accepts only true or false, in any case; whatever the value, the OK
				// label is blanked.
				bool val = bool.Parse((string)pDef.AttributeMap["OKButtonVisible"]);
				okButton.target.enabled = val;
				okButton.gameObject.active = val;
				okButtonLabel.text = " ";
			}
			
			if (pDef.AttributeMap["OKButtonPosition"] != null)
			{
				string[] pos = pDef.GetAttributeValue("OKButtonPosition").Split(',');
				if (pos.Length == 2)
				{
					okButton.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), 0);
				}
			}
		}
		
		// This block runs after the OK block, so a CancelButtonLabel moves the OK button to x =
		// 120 and overrides any OKButtonPosition applied above.
		if(cancelButton != null)
		{
			if (pDef.AttributeMap["CancelButtonLabel"] != null)
			{
				cancelButton.target.enabled = true;
				cancelButton.gameObject.active = true;
				cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
				if (okButton != null)
					okButton.transform.localPosition = new Vector3(120, 0, 0);
				cancelButton.transform.localPosition = new Vector3(-120, 0, 0);
			}
			
			if (pDef.AttributeMap["CancelButtonVisible"] != null)
			{
				bool val = bool.Parse((string)pDef.AttributeMap["CancelButtonVisible"]);
				cancelButton.target.enabled = val;
				cancelButton.gameObject.active = val;
				cancelButtonLabel.text = " ";
			}
		}

		if (closeButton != null && pDef.AttributeMap["CloseButtonVisible"] != null)
		{
			bool val = bool.Parse((string)pDef.AttributeMap["CloseButtonVisible"]);
			closeButton.target.enabled = val;
			closeButton.gameObject.active = val;
		}

		// The loop stops before the last split segment, so the value is expected to end with a
		// semicolon. For example, "gem,5;coin,100;" splits into three parts, the last one empty,
		// and two items are created. Segments without exactly one comma are skipped.
		if (pDef.AttributeMap[KEY_REWARDED_ITEM] != null)
		{
			string[] rewardedItems = pDef.GetAttributeValue(KEY_REWARDED_ITEM).Split(';');
			
			for (int i = 0; i < rewardedItems.Length - 1; i++)
			{
				string[] reward = rewardedItems[i].Split(',');
				
				if(reward.Length == 2)
				{
					GameObject rewardItem = (GameObject)Instantiate(itemPrefab);
					
					UISprite iconSprite = rewardItem.GetComponentInChildren<UISprite>();
					iconSprite.spriteName = reward[INDEX_REWARD_ICON];
					
					UILabel quantity = rewardItem.GetComponentInChildren<UILabel>();
					quantity.text = "x " + reward[INDEX_REWARD_QTY];
					
					rewardItem.transform.parent = itemPanel;
					rewardItem.transform.localScale = Vector3.one;
					Vector3 pos = Vector3.zero;
					
					// Items are spaced ITEM_PANEL_WIDTH / (segments - 2) apart, starting at -175.
					// With three segments the step is 350, so the two items land at x = -175 and
					// 175; with two segments the single item is centred at 0.
					if (rewardedItems.Length > 2)
					{
						pos.x = i * (ITEM_PANEL_WIDTH / (rewardedItems.Length - 2)) - (ITEM_PANEL_WIDTH / 2);
					}
					else
					{
						pos.x = 0f;
					}
					
					rewardItem.transform.localPosition = pos;
				}
			}
		}
		
		// Setup is complete here; Show clears the flag again when the transition starts.
		isReady = true;
	}
	
	public override void Show ()
	{
		// The background plane is made active but stays disabled until FinishShow, so it is off
		// while the tween plays.
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		if (animationObject)
		{
			// The tween reports completion by sending the named message to this object, so the
			// receiver and method name must be set before it is reset and enabled.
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
		// The plane is hidden before the reverse tween runs; OnHideAnimationEnd is the callback
		// once it finishes.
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
		// After the base class finishes hiding, the whole popup object is destroyed, so each
		// showing needs a new instance.
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		Destroy(gameObject);
	}
}
