using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// Straight-flying bullet that plays an optional "Fly" clip and, when it has an "Explode" clip,
/// plays it before being destroyed.
/// </summary>
public class Bullet : Ammo {
    private const string FLY_ANIMATION_NAME = "Fly";
    private const string EXPLODE_ANIMATION_NAME = "Explode";

    private exSpriteAnimation spriteAnimation;
    private exSpriteAnimState anim;

    public float speed = 10;

    protected override void Awake() {
        base.Awake();

        spriteAnimation = GetComponent<exSpriteAnimation>();
    }

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        // "speed" rather than "time", so travel time scales with distance, e.g. 5 units at speed
        // 10 takes 0.5 s. The callback name resolves to the Explode method.
        iTween.MoveBy(gameObject, iTween.Hash(
            "x", distance, "speed", speed, "easetype", iTween.EaseType.linear,
            "oncomplete", EXPLODE_ANIMATION_NAME));

        if (spriteAnimation != null && spriteAnimation.GetAnimation(FLY_ANIMATION_NAME) != null) {
            spriteAnimation.Play(FLY_ANIMATION_NAME);
        }
    }

    protected override void Explode() {
        IsFlying = false;

        // Without an explode clip the bullet vanishes at once; otherwise the object lingers, with
        // IsFlying false, until Update sees the clip end.
        if (spriteAnimation == null || spriteAnimation.GetAnimation(EXPLODE_ANIMATION_NAME) == null) {
            Destroy(gameObject);
        } else {
            iTween.Stop(gameObject);
            spriteAnimation.Play(EXPLODE_ANIMATION_NAME);
        }
    }

    protected void Update() {
        if (spriteAnimation != null) {
            if (!IsFlying) {
                anim = spriteAnimation.GetCurrentAnimation();

                // Destruction waits for the explode clip to run out, or comes once no clip is left.
                if (anim == null || (anim.name.Equals(EXPLODE_ANIMATION_NAME) && anim.time > anim.length)) {
                    Destroy(gameObject);
                }
            }
        }
    }
}
