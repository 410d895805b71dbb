/*
 * Plays the object's default sprite clip. When distance is non-zero, it also slides the object
 * along x by the signed distance over exactly the clip's length, so motion and animation end
 * together. Update polls the clip and calls Explode once its time passes its length, which stops
 * tweens and destroys the object. Contact damage comes from the base trigger.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Blowout : Ammo {
    private exSpriteAnimation spriteAnimation;
    private exSpriteAnimState blowoutAnimation;

    protected override void Awake() {
        base.Awake();

        spriteAnimation = GetComponent<exSpriteAnimation>();
        blowoutAnimation = spriteAnimation.GetAnimation(spriteAnimation.defaultAnimation.name);
    }

    protected override void Fire() {
        IsFlying = true;

        if (distance != 0) {
            RefreshFlyingDirection();

            iTween.MoveBy(gameObject, iTween.Hash(
                "x", distance, "time", blowoutAnimation.length, "easetype", iTween.EaseType.linear));
        }

        spriteAnimation.Play(blowoutAnimation.name);

        // HACK to fix exSprite bug
        Vector3 position = ammoTransform.position;
        // Moving the transform far away and straight back within the same call leaves its final
        // position unchanged.
        ammoTransform.position = new Vector3(short.MaxValue, short.MaxValue, short.MaxValue);
        ammoTransform.position = position;
    }

    protected override void Explode() {
        IsFlying = false;
        iTween.Stop(gameObject);
        Destroy(gameObject);
    }

    private void Update() {
        if (blowoutAnimation.time > blowoutAnimation.length) {
            Explode();
        }
    }

    public void PlayAmmoSfx(int index) {
        if (sfxClips.Length > index) {
            Manager.Audio.Play(sfxClips[index]);
        }
    }
}
