/*
 * Drives a hero summon button that shows an MP cost, pulses a ready sprite and runs a cooldown
 * countdown. SetupButton takes the label and sprite from a unit definition and starts the pulse.
 * OnClick asks the summon control for a summon only while the ready sprite is enabled.
 * CoolDownButton starts the timer and the fill animation, and FixedUpdate counts the timer down,
 * then restores the MP label and a slower pulse when it runs out. The enabled flag of readyImage
 * is what OnClick, FixedUpdate and DisableButton share as the ready gate.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public class AutoHeroSummonButton : SummonButton {
  public UISprite readyImage;

  private float coolDownTimerLimit;
  private float coolDownTimer;

  private string requireMP;

  #region " Properties "

  public float CoolDownTimerLimit {
    get { return coolDownTimerLimit; }
    set { coolDownTimerLimit = value; }
  }

  #endregion

  public override void Awake() {
    base.Awake();
    filledButton.allowPress = false;
  }

  public override void LockButton() {
    filledButton.enabled = false;
    readyImage.enabled = false;
    filledButton.target.enabled = false;
    filledButton.fillTarget.enabled = false;
    gameObject.active = false;
  }

  public override void SetupButton( Definition unitDef ) {
    // The label is set only when a label exists and the definition has a requireMP attribute.
    // Otherwise requireMP stays null, and FixedUpdate writes that null to the label when a
    // cooldown ends.
    if ( label != null && unitDef.AttributeMap["requireMP"] != null ) {
      requireMP = unitDef.GetAttributeValue( "requireMP" );
      label.text = requireMP;
    }
    // Both sprite names come from the shortIcon attribute with a suffix, e.g. a shortIcon of X
    // gives X_on and X_off.
    buttonOnImageName = unitDef.GetAttributeValue( "shortIcon" ) + "_on";
    buttonOffImageName = unitDef.GetAttributeValue( "shortIcon" ) + "_off";


    // Every button state uses the on sprite, so the button looks the same in any state. The off
    // name is stored but not applied here.
    filledButton.normalSprite = buttonOnImageName;
    filledButton.hoverSprite = filledButton.normalSprite;
    filledButton.disabledSprite = filledButton.normalSprite;
    filledButton.pressedSprite = filledButton.normalSprite;
    filledButton.target.spriteName = filledButton.normalSprite;
    filledButton.target.MakePixelPerfect();

    // Fades the alpha from 1 to 0.5 and back over 0.3 seconds through UpdateSpriteAlpha, which
    // iTween calls by name on this game object.
    iTween.ValueTo( gameObject, iTween.Hash(
      "from", 1,
      "to", 0.5,
      "time", 0.3,
      "LoopType", iTween.LoopType.pingPong,
      "easetype", iTween.EaseType.linear,
      "onupdate", "UpdateSpriteAlpha" ) );

  }

  public override void FixedUpdate() {
    if ( coolDownTimer > 0 ) {
      // Shows the remaining time to one decimal under the original text, e.g. 2.34 seconds reads
      // as 2.3.
      filledButton.Label.text = originalText + "\n" + coolDownTimer.ToString( "0.0" );
      // Inside FixedUpdate, Time.deltaTime is the fixed step, so the timer drops by one physics
      // step per call.
      coolDownTimer -= Time.deltaTime;
      if ( coolDownTimer <= 0 ) {
        // When the timer crosses zero, the ready sprite comes back at full alpha, the label
        // returns to the MP cost and a one-second pulse starts.
        readyImage.alpha = 1;
        readyImage.enabled = true;
        filledButton.Label.text = requireMP;
        iTween.ValueTo( gameObject, iTween.Hash(
          "from", 1,
          "to", 0.5,
          "time", 1,
          "LoopType", iTween.LoopType.pingPong,
          "easetype", iTween.EaseType.linear,
          "onupdate", "UpdateSpriteAlpha" ) );
      }
    }
  }

  private void UpdateSpriteAlpha( float value ) {
    readyImage.color = new Color( 1, 1, 1, value );
  }

  public override void OnClick() {
    // A summon is tried only when this component is enabled, a summon control is set and the ready
    // sprite is enabled.
    if (this.enabled && summonControl != null && readyImage.enabled) {
      GameObject summonObject = summonControl.PressedSummonButton( summonIndex, coolDownTimerIndex );
      // A null result leaves the button as it is. On success, presses are blocked and the button
      // is triggered with false.
      if ( summonObject != null ) {
        filledButton.allowPress = false;
        filledButton.TriggerButton( false );
      }
    }
  }

  public void CoolDownButton( object sender ) {
    // The countdown and the fill both take their length from CoolDownTimerLimit, which must be set
    // first. With a limit of 0, FixedUpdate never counts down.
    coolDownTimer = coolDownTimerLimit;
    filledButton.FillDuration = coolDownTimer;
    filledButton.TriggerButton( true );
  }

  public override void DisableButton( bool disable ) {
    base.DisableButton( disable );
    // Hiding the ready sprite also makes OnClick ignore clicks.
    readyImage.enabled = !disable;
  }
}
