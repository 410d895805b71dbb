/*
 * PlayMaker action that writes a fixed direction into the MoveDirection of the Character on the
 * target object. It finishes at once, so it acts once per state entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	/// <summary>
	/// Set character's movement direction.
	/// </summary>
	[ActionCategory(ActionCategory.Gameplay)]
    [Tooltip(" on a Game Object.")]
	public class SetMoveDirection : FsmStateAction
	{
          [RequiredField]
          [CheckForComponent(typeof(Character))]
          public FsmOwnerDefault characterObject;

		  [RequiredField]
          public Character.Direction moveDirection;

		public override void Reset()
		{
			characterObject = null;
			// None is the default direction after a reset.
			moveDirection = Character.Direction.None;
		}

		public override void OnEnter()
		{
			DoSetMoveDirection();

			Finish();
		}

		void DoSetMoveDirection()
		{
            GameObject go = Fsm.GetOwnerDefaultTarget(characterObject);
            // If the object or its Character is missing, the action does nothing but still
            // finishes.
            if (go != null) {
                Character character = go.GetComponent<Character>();
                if (character != null) {
                    character.MoveDirection = moveDirection;
                }
            }
		}
	}
}
