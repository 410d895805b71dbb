/*
 * Runs a tutorial as a popup, one step after another, from the step definitions for a tutorial
 * type and section. SetupPopUp parses the type and section, loads the step list, caches the
 * camera, pointer and arrow tweeners, and starts at step 0. For InGame tutorials each step runs a
 * chain: LoadNextTutorial hides every control and may move the camera; cameraMoveEnd slides the
 * dialog box; dialogBoxMoveEnd fills the face, message and buttons and places the pointer and
 * arrow; pointerMoveEnd starts the pointer animation. Each stage calls the next one directly when
 * nothing has to move, or lets a tween call it by name when the tween finishes. NextPressed moves
 * on or finishes, and SkipPressed closes early.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

public class TutorialPopup : PopupController 
{
	public TutorialManager manager;
	
	[SerializeField]
	private UISprite screenPlane;
	[SerializeField]
	private UISprite pointer;
	[SerializeField]
	private UISprite arrow;
	[SerializeField]
	private UILabel message;
	[SerializeField]
	private UIImageButton nextButton;
	[SerializeField]
	private UIImageButton skipButton;
	[SerializeField]
	private UILabel nextButtonLabel;
	[SerializeField]
	private UILabel skipButtonLabel;
	[SerializeField]
	private UISprite tutorSprite;
	[SerializeField]
	private TweenPosition dialogBox;
	[SerializeField]
	private UISprite tutorFace;
	
	/// <summary>
	/// The pointer returns to this sprite at the start of every step.
	/// </summary>
	public static string StartPointerSpriteName = "tap01";

	private TutorialType tType;
	
	private Definition	def;
	private TutorialConfiguration config;

	private UISpriteAnimationAdvanced pointerAni;
	private TweenPosition pointerTweener;
	private TweenPosition arrowTweener;
	
	private TweenPosition cameraTweener;
	private CameraMove cameraMove;
		
	private ArrayList tutorialList;
	/// <summary>
	/// Index into tutorialList, read by LoadNextTutorial, cameraMoveEnd and dialogBoxMoveEnd. A
	/// value of 0 also selects the off-screen start positions for the dialog box and pointer.
	/// </summary>
	private int tutorialIndex;
		
	public string tutorialName;
	public int    tutorialID;
	
	public override PopupType GetPopupType ()
	{
		return PopupType.Tutorial;
	}
	
	public override void SetupPopUp (PopupController.PopupHandler pHandler, Definition pDef)
	{
		SetupPopUp(pHandler, null, pDef);
		return;
	}
	
	public override void SetupPopUp (PopupController.PopupHandler pHandler, Configuration pConfig, Definition pDef)
	{
		responseHandler = pHandler;
		def = pDef;
		config = Manager.TutorialConfig;
		// The tutorialType attribute holds the enum's integer value as text. A non-numeric value
		// makes int.Parse throw.
		tType = (TutorialType)Enum.ToObject(typeof(TutorialType), int.Parse((string)def.AttributeMap["tutorialType"]));
		tutorialList = config.GetTutorialListBySection(tType, (string)def.AttributeMap["Section"]);
		if (tType == TutorialType.InGame) {
			// The camera tween and CameraMove are fetched only for InGame tutorials.
			cameraTweener = Camera.mainCamera.GetComponent<TweenPosition>();
			cameraMove = Camera.mainCamera.GetComponent<CameraMove>();
		}
		arrowTweener = arrow.GetComponent<TweenPosition>();

		pointerTweener = pointer.GetComponent<TweenPosition>();
		// Both ends start at the same point. dialogBoxMoveEnd overwrites them before any pointer
		// movement.
		pointerTweener.from = new Vector3(700,0,-1);
		pointerTweener.to = new Vector3(700,0,-1);
		pointerAni = pointer.GetComponent<UISpriteAnimationAdvanced>();
		pointerAni.enabled = false;			
		
		tutorialIndex = 0;
		
		// The first step is loaded before isReady becomes true.
		LoadNextTutorial();
		
		isReady = true;
	}

	public override void Show ()
	{
		// No show animation is played: the end handler runs at once. The screen plane stays
		// disabled until FinishShow.
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
		screenPlane.gameObject.active = true;
		isShowing = true;
		isReady = false;
			
		OnShowAnimationEnd();
			
	}
	
	public override void Hide ()
	{
		screenPlane.enabled = false;
		isReady = false;
			
		OnHideAnimationEnd();
			
	}
	
	public override void FinishShow ()
	{
		screenPlane.enabled = true;
	
		base.FinishShow ();
	}

	public override void FinishHide ()
	{
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		// The popup destroys itself after hiding, so each instance is shown only once.
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Confirm and close presses do nothing. The tutorial moves on and ends only through
	/// NextPressed and SkipPressed.
	/// </summary>
	public override void ConfirmPressed ()
	{
		return;
	}
	
	public override void ClosePressed ()
	{
		return;
	}

	void LoadNextTutorial ()
	{
		// Only InGame steps are processed. Any other type, or an index past the end of the list,
		// leaves the popup unchanged.
		if (tType == TutorialType.InGame &&
			tutorialList.Count > tutorialIndex) {

			// Every control is hidden first, so each step's attributes turn on only what they
			// name.
			pointerAni.enabled = false;
			pointer.spriteName = StartPointerSpriteName;			
			pointer.enabled = false;

			arrow.enabled = false;
			
			nextButton.gameObject.active = false;
			nextButton.target.enabled = false;
			nextButtonLabel.text = string.Empty;
			
			skipButton.gameObject.active = false;
			skipButton.target.enabled = false;
			skipButtonLabel.text = string.Empty;
			skipButtonLabel.enabled = false;
			
			message.enabled = false;
			
			Definition stepDef = (Definition)tutorialList[tutorialIndex];
			tutorialID = stepDef.Id;
			tutorialName = stepDef.Key;

			// Focus camera
			if (stepDef.AttributeMap["cameraXPosition"] != null) {
				cameraTweener.from = cameraTweener.transform.localPosition;
				float cameraX = float.Parse(stepDef.GetAttributeValue("cameraXPosition"), CultureInfo.InvariantCulture);
				cameraTweener.to = new Vector3(cameraX, cameraTweener.transform.localPosition.y, cameraTweener.transform.localPosition.z);
				// When the camera is already at the target, CameraMove is enabled again and the
				// chain continues at once. Otherwise CameraMove is off while the tween runs, and
				// the tween calls cameraMoveEnd when it finishes.
				if (cameraTweener.to == cameraTweener.from) {
					cameraMove.enabled = true;
					cameraMoveEnd();
				} else {
					cameraMove.enabled = false;
					cameraTweener.eventReceiver = this.gameObject;
					cameraTweener.callWhenFinished = "cameraMoveEnd";
					cameraTweener.Reset();
					cameraTweener.enabled = true;
				}
			} else {
				cameraMoveEnd();
			}
					
		}
	}
	
	void NextPressed ()
	{
		tutorialIndex = tutorialIndex + 1;
		// With 3 steps, pressing at index 2 makes the index 3, which is not less than the count,
		// so the finish branch runs. Each intermediate step sends Confirm.
		if (tutorialList.Count > tutorialIndex) {
			if (responseHandler != null)
				responseHandler(PopupResponse.Confirm);
							
			LoadNextTutorial();
		} else {
			cameraMove.enabled = true;
			Manager.PopupManager.HidePopup(showTicket);
			if (responseHandler != null) {
				// On the final step Confirm is sent first, then Close.
				responseHandler(PopupResponse.Confirm);
				responseHandler(PopupResponse.Close);
			}
		}
		return;
	}

	void SkipPressed ()
	{
		Manager.PopupManager.HidePopup(showTicket);
		if (responseHandler != null) {
			responseHandler(PopupResponse.Cancel);
		}
		Debug.Log(name + "- SkipPressed");
		return;
	}

	void cameraMoveEnd() {
		Definition stepDef = (Definition)tutorialList[tutorialIndex];
		
		// Move dialog box
		if (stepDef.AttributeMap["dialogPosition"] != null) {
			dialogBox.from = dialogBox.transform.localPosition;						
			// dialogPosition is "x,y". On step 0 the box starts at x = 1280 at the target height.
			// For example, "200,-100" slides it from (1280,-100,0) to (200,-100,0). Any other
			// number of parts keeps the box in place.
			string[] dialogPositions = stepDef.GetAttributeValue("dialogPosition").Split(',');
			if (dialogPositions.Length == 2) {
				if (tutorialIndex == 0) {
					dialogBox.from = new Vector3(1280,float.Parse(dialogPositions[1], CultureInfo.InvariantCulture),0);
				} else {
					dialogBox.from = dialogBox.transform.localPosition;	
				}
				dialogBox.to = new Vector3(float.Parse(dialogPositions[0], CultureInfo.InvariantCulture), float.Parse(dialogPositions[1], CultureInfo.InvariantCulture), 0);
			} else {
				dialogBox.from = dialogBox.transform.localPosition;
				dialogBox.to = dialogBox.from;
			}
			if (dialogBox.to == dialogBox.from) {
				dialogBoxMoveEnd();
			} else {
				dialogBox.callWhenFinished = "dialogBoxMoveEnd";
				dialogBox.Reset();
				dialogBox.enabled = true;
			}
		} else {
			dialogBoxMoveEnd();
		}
	}

	void dialogBoxMoveEnd() {
		// Snapping to the tween's end makes the box's position exact whether or not a tween ran.
		dialogBox.transform.localPosition = dialogBox.to;
		Definition stepDef = (Definition)tutorialList[tutorialIndex];

		if (stepDef.AttributeMap["tutorFace"] != null) {
			tutorFace.spriteName = stepDef.GetAttributeValue("tutorFace");
        }
		
		if (stepDef.AttributeMap["message"] != null) {
			message.text = Localization.instance.Get(stepDef.GetAttributeValue("message"));
			message.enabled = true;
		}
		
		// The next button label is localized, but the skip label below is shown as the raw
		// attribute text.
		if (stepDef.AttributeMap["nextButtonLabel"] != null) {
			nextButtonLabel.text = Localization.instance.Get(stepDef.GetAttributeValue("nextButtonLabel"));
			nextButton.gameObject.active = true;
			nextButton.target.enabled = true;
		}
		
		if (stepDef.AttributeMap["skipButtonLabel"] != null) {
			skipButtonLabel.text = stepDef.GetAttributeValue("skipButtonLabel");
			skipButtonLabel.enabled = true;
			skipButton.gameObject.active = true;
			skipButton.target.enabled = true;
		}
		
		if (stepDef.AttributeMap["pointerPosition"] != null) {
			pointer.enabled = true;
			// On the first step the pointer starts from the local position (750,-360,0) before it
			// moves to its target.
			if (tutorialIndex == 0) {
				pointer.transform.localPosition = new Vector3(750,-360,0);
			}			
			// The pointer target is a world position, while the tween works in local space, so the
			// tween's end is the target in the pointer's parent space.
			Vector3 pointerTarget = GetTargetPointFromString(stepDef.GetAttributeValue("pointerPosition"), pointer.cachedTransform.position);
			// With pointerMovement set, the pointer tweens from its current local position.
			// Without it, the pointer jumps to the target and its animation starts at once.
			if (stepDef.AttributeMap["pointerMovement"] != null) {
				pointerTweener.from = pointerTweener.cachedTransform.localPosition;
				pointerTweener.to = pointerTweener.cachedTransform.parent.InverseTransformPoint(pointerTarget);
				if (pointerTweener.to == pointerTweener.from) {
					pointerMoveEnd();
				} else {
					pointerTweener.callWhenFinished = "dialogBoxMoveEnd";
					pointerTweener.Reset();
					pointerTweener.enabled = true;					
				}
			} else {
				pointer.cachedTransform.position = pointerTarget;
				pointerMoveEnd();
			}
		} else {
			pointer.enabled = false;
		}
		
		if (stepDef.AttributeMap["arrowPosition"] != null) {
			arrow.enabled = true;
			// The arrow is placed at its target in world space. arrowDirection is a rotation in
			// degrees around z.
			arrow.transform.position = GetTargetPointFromString(stepDef.GetAttributeValue("arrowPosition"), arrow.cachedTransform.position);
			if (stepDef.AttributeMap["arrowDirection"] != null) {
				float zRot = float.Parse(stepDef.GetAttributeValue("arrowDirection"), CultureInfo.InvariantCulture);
				arrow.transform.eulerAngles = new Vector3(0,0,zRot);
			}
		} else {			
			arrow.enabled = false;
		}
	}

	void pointerMoveEnd() {
		// For the step whose id is 8, the pointer animation is left off.
		if (tutorialID == 8) {
			return;
		}
		pointerAni.mode = UISpriteAnimationAdvanced.AnimationMode.PingPong;
		pointerAni.loop = true;
		pointerAni.enabled = true;		
		Debug.Log(name + "- pointerMoveEnd");
	}

	/// <summary>
	/// The format is "UI:name", which uses a named transform from the manager, or "Point:x,y" with
	/// z = 0; anything else returns defaultPoint. For example "Point:100,-50" gives (100, -50, 0).
	/// </summary>
	Vector3 GetTargetPointFromString(string src, Vector3 defaultPoint) {
		string[] targetComponents = src.Split(':');
		if (targetComponents.Length == 2) {
			// With manager null, a "UI:" target falls through to defaultPoint. A "Point:" value
			// with fewer than two comma-separated numbers throws.
			if (targetComponents[0] == "UI" && manager != null) {
				return manager.TutorialPointsObject[targetComponents[1]].position;
			} else if (targetComponents[0] == "Point") {
				string[] pos = targetComponents[1].Split(',');
				return new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), 0);
			} else {
				return defaultPoint;
			}
		} else {
			return defaultPoint;
		}
	}
}
