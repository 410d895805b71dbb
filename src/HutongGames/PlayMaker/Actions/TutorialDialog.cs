using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Shows the manager's dialog popup with the steps of a section, points the step's arrow, and
	/// sends the event once the player has closed the dialog.
	/// </summary>
	[ActionCategory("Game Logic - Tutorial")]
	public class TutorialDialog : FsmStateAction
	{
		public FsmOwnerDefault ownerDefault;
		
		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;

		public int tutorialSection;
		
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			TutorialManager tutorialManager = go.GetComponent<TutorialObjectCollector> ().tutorialManager;
			tutorialManager.tutorialSection = tutorialSection;

			Definition def = new Definition(((int)PopupType.Tutorial).ToString());
			def.AttributeMap["tutorialType"] = ((int)TutorialType.InGame).ToString();
			def.AttributeMap["Section"] = tutorialSection.ToString();
			DialogPopup dialog = (DialogPopup)Manager.PopupManager.ShowPopup(DialogResponse, def);
			tutorialManager.tutorialID = dialog.tutorialID;
			tutorialManager.setArrowPoint(true);
		}

		private void DialogResponse(PopupResponse response){
			if(response == PopupResponse.Close){
				Fsm.Event(sendEvent);
			}
		}
	}
}
