using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// show a tutorial dialog popup
/// </summary>
public class DialogPopup : PopupController
{
	[SerializeField]
	private UISprite screenPlane;	// main background of the popup

	[SerializeField]
	private UILabel message;	// name label of the item
	
	[SerializeField]
	private UIImageButton nextButton;

	[SerializeField]
	private UILabel nextButtonLabel;
	
	public string tutorialName;
	public int tutorialID;

	[SerializeField]
	private UISprite tutorSprite;
	
	[SerializeField]
	private TweenPosition dialogBox;

	private Definition def;	// definition of the popup
	private TutorialConfiguration config;	// reference to the configuration of the popup item config
	private TutorialType tType;
	private ArrayList tutorialList;
	private int tutorialIndex = 0;
	
	public TutorialManager manager;
	
	#region MonoBehaviour functions
	#endregion
	
	#region PopupController functions
	/// <summary>
	/// Gets the type of popup this controller is using
	/// </summary>
	/// <returns>Type of popup this controller is using</returns>
	public override PopupType GetPopupType( )
	{
		return PopupType.Tutorial;
	}

	/// <summary>
	/// Sets up a popup for simple message
	/// </summary>
	/// <param name="pHandler">PHandler, handler for ...s.</param>
	/// <param name="pDef">PDef.</param>
	public override void SetupPopUp( PopupHandler pHandler, Definition pDef )
	{
		// Both overloads ignore the configuration argument and read Manager.TutorialConfig
		// instead.
		SetupPopUp( pHandler, null, pDef );
	}
	
	/// <summary>
	/// Sets up a popup for purchases, need name label and cost label and a description label
	/// </summary>
	/// <param name="pHandler">PHandler, handler for ...s.</param>
	/// <param name="pDef">PDef.</param>
	public override void SetupPopUp( PopupHandler pHandler, Configuration pConfig, Definition pDef )
	{
		responseHandler = pHandler;
		config = Manager.TutorialConfig;
		LoadPopUpDef(pDef);

	}
	
	public override void Show()
	{
		GetComponent<UIPanel>().enabled = true;
		// The background is hidden during show and only enabled in FinishShow; there is no tween
		// here.
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
		
		// if there is no animation object attached to the object just call the end animation event.
		OnShowAnimationEnd();
	}
	
	public override void Hide()
	{
		screenPlane.enabled = false;
		isReady = false;

		OnHideAnimationEnd();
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
	#endregion
	
	// Tutorial message system
	public void LoadPopUpDef(Definition pDef)
	{
		def = pDef;
		// "tutorialType" must be an integer string; int.Parse throws otherwise, and Enum.ToObject
		// accepts values outside the enum without error.
		tType = (TutorialType) Enum.ToObject(typeof(TutorialType), int.Parse((string)def.AttributeMap["tutorialType"]));
		tutorialList = config.GetTutorialListBySection(tType, (string)def.AttributeMap["Section"]);		
		tutorialIndex = 0;
		LoadNextDialog();
		isReady = true;
	}
		
	private void LoadNextDialog()
	{
		// Only InGame tutorials advance; for other types and past the last entry nothing is
		// displayed and the previous dialog remains.
		if(tType == TutorialType.InGame && tutorialList.Count > tutorialIndex)
		{
			// Next and the message stay hidden until the box has finished moving, so they cannot
			// be pressed mid-move.
			nextButton.gameObject.active = false;
			nextButton.target.enabled = false;
			nextButtonLabel.text = String.Empty;
			
			message.enabled = false;
			
			Definition itemDef = (Definition)tutorialList[tutorialIndex];
			tutorialID = itemDef.Id;
			tutorialName = itemDef.Key;
			
			if(itemDef.AttributeMap["dialogPosition"] != null)
			{
				dialogBox.from = dialogBox.transform.localPosition;
				
				// "dialogPosition" is "x,y"; any other number of parts leaves the box where it is.
				string[] toPosition = itemDef.GetAttributeValue("dialogPosition").Split(',');
				if( toPosition.Length == 2 )
				{
					if(tutorialIndex == 0)
					{
						// The first step slides in from x 1280 at the target height, and later
						// steps move from the current position.
						dialogBox.from = new Vector3(1280,float.Parse(toPosition[1], CultureInfo.InvariantCulture),0);
					}
					else
					{
						dialogBox.from = dialogBox.transform.localPosition;
					}
					dialogBox.to = new Vector3(float.Parse(toPosition[0], CultureInfo.InvariantCulture),float.Parse(toPosition[1], CultureInfo.InvariantCulture),0);
				}
				else
				{
					dialogBox.from = dialogBox.transform.localPosition;
					dialogBox.to = dialogBox.from;
				}
				
				// A zero-length move skips the tween and finishes at once, so dialogBoxMoveEnd is
				// always reached.
				if(dialogBox.to == dialogBox.from)
				{
					dialogBoxMoveEnd();
				}
				else
				{
					dialogBox.duration = 0.1f;
					dialogBox.eventReceiver = gameObject;
					dialogBox.callWhenFinished = "dialogBoxMoveEnd";
					dialogBox.Reset();
					dialogBox.enabled = true;
				}
			}
			else
			{
				dialogBoxMoveEnd();
			}
		}

	}
	
	private void dialogBoxMoveEnd()
	{
		// The final position is set directly so it is exact whether or not the tween ran.
		dialogBox.transform.localPosition = dialogBox.to;
		
		Definition itemDef = (Definition)tutorialList[tutorialIndex];
			
		if(itemDef.AttributeMap["tutorFace"] != null)
		{
			tutorSprite.spriteName = itemDef.GetAttributeValue("tutorFace");
			tutorSprite.MakePixelPerfect();
		}
		
		
		if(itemDef.AttributeMap["message"] != null)
		{
			if(itemDef.AttributeMap["messageTag"] != null)
			{
				string messageTag = string.Empty;
		
				// Any hero other than the three listed leaves messageTag empty, and the name is
				// looked up with an empty key.
				string currentHero = Manager.UserProfileManager.GetSelectedHero();

				if(currentHero == "Hero1")
				{
					messageTag = "txt_Hero01Name";
				}
				if(currentHero == "Hero2")
				{
					messageTag = "txt_Hero02Name";
				}
				if(currentHero == "Hero3")
				{
					messageTag = "txt_Hero03Name";
				}
				
				message.text = string.Format( Localization.instance.Get( itemDef.GetAttributeValue("message") ), Localization.instance.Get( messageTag ) ) ;
			}
			else
			{
				message.text = Localization.instance.Get( itemDef.GetAttributeValue("message") );
			}
			message.enabled = true;
		}
		
		if(itemDef.AttributeMap["nextButtonLabel"] != null)
		{
			nextButtonLabel.text = Localization.instance.Get( itemDef.GetAttributeValue("nextButtonLabel") );
			nextButton.gameObject.active = true;
			nextButton.target.enabled = true;
		}
	}
	
	/// <summary>
	/// Each step after the first reports Confirm to the handler; reaching the end reports Close and
	/// hides the popup.
	/// </summary>
	private void NextPressed()
	{
		tutorialIndex++;
		if(tutorialList.Count > tutorialIndex) 
		{
			if( responseHandler != null )
			{
				// call the calling object's response handler.
				responseHandler( PopupResponse.Confirm );
			}
			LoadNextDialog();
			
		}
		else
		{
			if( responseHandler != null )
			{
				// call the calling object's response handler.
				responseHandler( PopupResponse.Close );
			}
			Manager.PopupManager.HidePopup(showTicket);
		}

	}
	
	#region Utility
	#endregion
}
