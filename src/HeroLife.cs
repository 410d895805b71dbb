/*
 * Keeps a hero's life bar in step with its Hp, plays an effect tween when life drops and flashes
 * an alert below a threshold. Start takes the player's or the enemy's hero from the UnitManager on
 * GameCore and sets the name label; the enemy bar turns itself off outside PVP and FakePVP. Update
 * writes Hp into the fill, retargets the effect tween on a drop and toggles the alert sprites. The
 * looping animation started by FlashSprite fades the alert sprites while they are shown.
 */
using UnityEngine;

public class HeroLife : MonoBehaviour {
  // player or enemy
  [SerializeField]
  private bool IsPlayer = true;
  private Hero hero;

  // ui
  [SerializeField]
  private UIFilledSprite lifeSprite;

  [SerializeField]
  private UILabel name;

  private float lifeAmount = 1;

  // hp alert
  [SerializeField]
  private UISprite lifeAlertSprite;
  [SerializeField]
  private UISprite lifeAlertIcon;
  /// <summary>
  /// Fill fraction at or below which the alert shows, e.g. 0.3 is 30% of max Hp.
  /// </summary>
  public float hpAlertPoint = 0.3f;

  // hp tween
  [SerializeField]
  private UISprite lifeEffect;
  private TweenScale lifeEffectTween;
  
  public void Start () {
    UserProfile playerProfile = Manager.UserProfileManager.GetSelectedProfile();
    lifeEffectTween = lifeEffect.GetComponent<TweenScale>();

    // A GameCore object with a UnitManager must exist in the scene, or Start fails here.
    UnitManager unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();

    if( IsPlayer ) {
      hero = unitManager.SummonedHero;
      if( playerProfile.GameMode == GamePlayMode.PVP || playerProfile.GameMode == GamePlayMode.FakePVP )
        name.text = Manager.NetworkEventManager.PlayerName;
      else
        name.text = string.Empty;
    } else {
      // Outside PVP there is no enemy hero, so the bar has nothing to follow and does not update.
      if( playerProfile.GameMode == GamePlayMode.PVP || playerProfile.GameMode == GamePlayMode.FakePVP ) {
        name.text = Manager.UserProfileManager.EnemyProfile.PlayerName;
        hero = unitManager.SummonedEnemyHero;
        base.gameObject.SetActiveRecursively( true );
      } else {
        name.text = string.Empty;
        enabled = false;
      }
    }

    // The flash loops from the start, and SetSpriteColor skips its work while the alert is hidden.
    FlashSprite();
  }

  public void Update() {
    // life sync
    lifeAmount = lifeSprite.fillAmount;
    // Fill is Hp over MaxHp, capped at 1 so Hp above the max never overfills the bar, e.g. 45 of
    // 150 gives 0.3.
    lifeSprite.fillAmount = System.Math.Min( hero.Hp / hero.MaxHp, 1 );

    // tween
    if( lifeAmount - lifeSprite.fillAmount > 0 ) {
      lifeEffect.enabled = true;

      lifeEffectTween.enabled = false;

      // The tween starts from its last target and scales to 323 times the new fill by 35, e.g. a
      // fill of 0.5 gives 161.5. Disabling it, resetting and enabling it again restarts it from
      // the new start.
      lifeEffectTween.from = lifeEffectTween.to;
      lifeEffectTween.to = new Vector3( 323f * lifeSprite.fillAmount, 35, 1 );
      lifeEffectTween.Reset();
      lifeEffectTween.enabled = true;
    }

    // alert
    if( lifeSprite.fillAmount > hpAlertPoint ) {
      lifeAlertSprite.enabled = false;
      lifeAlertIcon.enabled = false;
    } else {
      lifeAlertSprite.enabled = true;
      lifeAlertIcon.enabled = true;
    }
  }

  // called by tween script: life effect
  private void LifeScaleFinished() {
    lifeEffect.enabled = false;

    // Setting the start to the reached target makes the next drop begin where this one ended.
    if( lifeEffectTween )
      lifeEffectTween.from = lifeEffectTween.to;
  }

  private void FlashSprite() {
    iTween.ValueTo(base.gameObject, iTween.Hash(
      "from", 0.0,
      "to", 1,
      "time", 1.0f,
      "looptype", iTween.LoopType.pingPong,
      "easetype", iTween.EaseType.linear,
      "onupdate", "SetSpriteColor" ) );
  }

  /// <summary>
  /// iTween calls this each update with an alpha that fades between 0 and 1 over one second. Only
  /// the alpha changes; the red, green and blue channels stay as they were.
  /// </summary>
  private void SetSpriteColor( float value ) {
    if( !lifeAlertSprite.enabled )
      return;

    if( lifeAlertSprite != null )
      lifeAlertSprite.color = new Color( lifeAlertSprite.color.r, lifeAlertSprite.color.g, lifeAlertSprite.color.b, value );

    if( lifeAlertIcon != null )
      lifeAlertIcon.color = new Color( lifeAlertIcon.color.r, lifeAlertIcon.color.g, lifeAlertIcon.color.b, value );
  }

}
