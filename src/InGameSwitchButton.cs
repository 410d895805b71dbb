/*
 * Swaps the skills and summon button groups between a front and a back position with two position
 * tweens, and changes this button's sprite. Clicks are ignored while either tween is still enabled
 * or disableSwitch is set. The flag showingSkills records which group is in front and decides the
 * direction of the next swap.
 */
using UnityEngine;

public class InGameSwitchButton : MonoBehaviour {

  private UIImageButton switchButton;

  [SerializeField]
  private TweenPosition skillsTween;

  [SerializeField]
  private TweenPosition summonTween;

  public bool disableSwitch;
  private Vector3 BUTTON_FRONT_POS = new Vector3( 90f, 80f, -2f );
  private Vector3 BUTTON_BACK_POS = new Vector3( 110f, 60f, 0f );

  private bool showingSkills = true;

  void Start() {
    switchButton = GetComponent<UIImageButton>();

    // Only the skills tween reports its end, and it reports to an empty handler.
    skillsTween.eventReceiver = this.gameObject;
    skillsTween.callWhenFinished = "HandleButtonSwitchEnd";
  }

  void OnClick() {
    if( skillsTween.enabled || summonTween.enabled || disableSwitch )
      return;
    Switch();
  }

  public void Switch() {
    // With skills in front, the skills group moves back, the summon group moves forward and the
    // button takes btn_g_base. The other branch mirrors this with btn_r_base.
    if( showingSkills ) {
      switchButton.normalSprite = "btn_g_base";
      switchButton.hoverSprite = "btn_g_base";
      switchButton.pressedSprite = "btn_g_base";
      switchButton.target.spriteName = "btn_g_base";

      skillsTween.from = BUTTON_FRONT_POS;
      skillsTween.to = BUTTON_BACK_POS;

      summonTween.from = BUTTON_BACK_POS;
      summonTween.to = BUTTON_FRONT_POS;

    } else {
      switchButton.normalSprite = "btn_r_base";
      switchButton.hoverSprite = "btn_r_base";
      switchButton.pressedSprite = "btn_r_base";
      switchButton.target.spriteName = "btn_r_base";

      skillsTween.from = BUTTON_BACK_POS;
      skillsTween.to = BUTTON_FRONT_POS;

      summonTween.from = BUTTON_FRONT_POS;
      summonTween.to = BUTTON_BACK_POS;
    }

    // Resetting before enabling starts both tweens from their new from positions.
    skillsTween.Reset();
    summonTween.Reset();

    skillsTween.enabled = true;
    summonTween.enabled = true;

    // The flag flips when the move starts, not when it ends, so during the tweens it already gives
    // the target state.
    showingSkills = !showingSkills;
  }

  void HandleButtonSwitchEnd() { }

}
