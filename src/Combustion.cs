/*
 * Area attack that lasts as long as its default sprite clip and, when distance is non-zero, drifts
 * along x over that time. It does not damage on contact. Instead it keeps a list of the units
 * inside its trigger, adding them on enter and removing them on exit, and DoCombustionDamage hits
 * every listed unit once per call. Update calls Explode when the clip's time passes its length,
 * which stops tweens and destroys the object.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

public class Combustion : Ammo {
    /// <summary>
    /// The Contains check keeps each unit listed once, however many times it enters.
    /// </summary>
    private List<Unit> targets;
    private exSpriteAnimation spriteAnimation;
    private exSpriteAnimState combustionAnimation;

    protected override void Awake() {
        base.Awake();

        spriteAnimation = GetComponent<exSpriteAnimation>();
        combustionAnimation = spriteAnimation.GetAnimation(spriteAnimation.defaultAnimation.name);
        targets = new List<Unit>();
    }

    protected override void Fire() {
        IsFlying = true;

        if (distance != 0) {
            RefreshFlyingDirection();

            iTween.MoveBy(gameObject, iTween.Hash(
                "x", distance, "time", combustionAnimation.length, "easetype", iTween.EaseType.linear));
        }

        spriteAnimation.Play(combustionAnimation.name);
    }

    private void Update() {
        if (combustionAnimation.time > combustionAnimation.length) {
            Explode();
        }
    }

    protected override void Explode() {
        IsFlying = false;
        iTween.Stop(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// This does not call the base, so touching a unit deals no damage by itself and IsFlying is
    /// not checked.
    /// </summary>
    protected override void OnTriggerEnter(Collider other) {
        Unit target = other.GetComponent<Unit>();

        if (target != null) {
            if (!targets.Contains(target)) {
                targets.Add(target);
            }
        }
    }

    protected void OnTriggerExit(Collider other) {
        Unit target = other.GetComponent<Unit>();

        if (target != null) {
            targets.Remove(target);
        }
    }

    /// <summary>
    /// Each call hits the units that are inside at that moment, so a unit that stays inside through
    /// three calls takes three hits. Hit effects are placed as in Ammo's trigger handler.
    /// </summary>
    private void DoCombustionDamage() {
        foreach (Unit target in targets) {
            if (hitEffects != null && hitEffects.Length > 0) {
                GameObject hitEffect = hitEffects[UnityEngine.Random.Range(0, hitEffects.Length)];
                BoxCollider collider = (BoxCollider) target.collider;
                Vector2 offsetLimit = new Vector2(collider.size.x / 4, collider.size.y / 4);
                Vector2 offset = new Vector2(UnityEngine.Random.Range(-offsetLimit.x, offsetLimit.x), UnityEngine.Random.Range(-offsetLimit.y, offsetLimit.y));
                Transform targetTransform = target.transform;
                Vector3 center = targetTransform.TransformPoint(((BoxCollider) target.collider).center);
                Vector3 position = new Vector3(center.x + offset.x, center.y + offset.y, targetTransform.position.z - 0.001f);
                Instantiate(hitEffect, position, Quaternion.identity);
            }

            target.DealDamage(AttackPower, CriticalRate, KnockbackDistance);
        }
    }

    public void PlayAmmoSfx(int index) {
        if (sfxClips.Length > index) {
            Manager.Audio.Play(sfxClips[index]);
        }
    }
}
