/*
 * Projectile that moves along x by the signed distance over `time` seconds while scaling by
 * `scale`. With fadeOut it also fades its sprite alpha from 1 to 0. When the move ends, iTween
 * calls Explode by name, which stops all tweens and destroys the object. Hits go through the base
 * trigger logic.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Blast : Ammo {
    private exSprite sprite;

    public bool fadeOut;
    public bool damageTideOut;
    public float scale = 1;
    public float time = 0.5f;

    protected override void Awake() {
        base.Awake();

        sprite = GetComponent<exSprite>();
    }

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        if (fadeOut) {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1, "to", 0, "time", time, "easetype", iTween.EaseType.linear,
                "onupdate", "UpdateSpriteAlpha"));
        }

        iTween.ScaleBy(gameObject, iTween.Hash(
            "amount", new Vector3(scale, scale, 0), "time", time, "easetype", iTween.EaseType.linear));

        iTween.MoveBy(gameObject, iTween.Hash(
            "x", distance, "time", time, "easetype", iTween.EaseType.linear,
            "oncomplete", "Explode"));
    }

    private void UpdateSpriteAlpha(float value) {
        sprite.color = new Color(1, 1, 1, value);
    }

    protected override void Explode() {
        IsFlying = false;
        iTween.Stop(gameObject);
        Destroy(gameObject);
    }

    protected override void OnTriggerEnter(Collider other) {
        Unit target = other.GetComponent<Unit>();

        if (target != null) {
            // Hp is read before the base hit so that the damage dealt can be measured afterwards.
            float hpBeforeHit = target.Hp;
            float hpAfterHit = target.Hp;

            base.OnTriggerEnter(other);

            // With damageTideOut the blast spends its power on each hit. Example: a unit at 30 Hp
            // driven to -20 counts as 30 damage, because the floor at 0 excludes overkill, so
            // AttackPower 100 leaves 70 for the next target.
            if (damageTideOut) {
                hpAfterHit = Mathf.Max(target.Hp, 0);
                float damageDone = hpBeforeHit - hpAfterHit;
                AttackPower -= damageDone;
            }
        }
    }
}
