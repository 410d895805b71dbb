/*
 * Staged area attack built from several ice sprites. Fire starts each ice piece's Appear clip on a
 * random frame. Charge switches the pieces to Charge and attaches an arc instance under each
 * paired anchor. DoIceDamage hits every unit inside the trigger and then destroys the arcs.
 * Explode plays Decay on any arcs still listed and Explode on every ice piece.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

public class IceFence : Ammo {
    private const string APPEAR_ANIMATION_NAME = "Appear";
    private const string CHARGE_ANIMATION_NAME = "Charge";
    private const string EXPLODE_ANIMATION_NAME = "Explode";
    private const string DECAY_ANIMATION_NAME = "Decay";
    private const string FLASH_ANIMATION_NAME = "Flash";

    /// <summary>
    /// Units inside the trigger, each listed once. The list is kept up to date by enter and exit
    /// events, not by contact damage.
    /// </summary>
    private List<Unit> targets;
    /// <summary>
    /// Arc instances created by Charge. DoIceDamage empties this list, so an Explode that follows a
    /// damage pass finds no arcs to decay.
    /// </summary>
    private List<GameObject> electricArcs;

    public exSpriteAnimation[] iceAnimations;
    public GameObject[] electricArcPrefabs;
    public Transform[] electricArcTransforms;

    protected override void Awake() {
        base.Awake();

        targets = new List<Unit>();
        electricArcs = new List<GameObject>();
    }

    protected override void Fire() {
        IsFlying = true;

        foreach (exSpriteAnimation iceAnimation in iceAnimations) {
            exSpriteAnimState animState = iceAnimation.GetAnimation(APPEAR_ANIMATION_NAME);
            int frameCount = animState.frameTimes.Count;
            // Random start frames keep the pieces out of step: with 8 frames, each piece starts
            // somewhere between frame 0 and frame 7.
            int frameIndex = Random.Range(0, frameCount);
            iceAnimation.Play(APPEAR_ANIMATION_NAME, frameIndex);
        }
    }

    private void Charge() {
        foreach (exSpriteAnimation iceAnimation in iceAnimations) {
            iceAnimation.Play(CHARGE_ANIMATION_NAME);
        }

        // Prefabs and anchors pair by index, and surplus prefabs are skipped, so 3 prefabs and 2
        // anchors give 2 arcs.
        for (int i = 0; i < electricArcPrefabs.Length; ++i) {
            if (electricArcTransforms.Length > i) {
                GameObject electricArcPrefab = electricArcPrefabs[i];
                GameObject electricArc = Instantiate(electricArcPrefab) as GameObject;

                Transform electricArcTransform = electricArc.transform;
                // Parenting with a zeroed local position and rotation and a unit scale puts the
                // arc exactly on its anchor, so it follows the anchor.
                electricArcTransform.parent = electricArcTransforms[i];
                electricArcTransform.localPosition = Vector3.zero;
                electricArcTransform.localRotation = Quaternion.identity;
                electricArcTransform.localScale = Vector3.one;

                electricArcs.Add(electricArc);
            }
        }
    }

    protected override void Explode() {
        IsFlying = false;

        foreach (GameObject electricArc in electricArcs) {
            // Each arc instance needs an exSpriteAnimation component.
            exSpriteAnimation electricArcAnimation = electricArc.GetComponent<exSpriteAnimation>();
            electricArcAnimation.Play(DECAY_ANIMATION_NAME);
        }

        foreach (exSpriteAnimation iceAnimation in iceAnimations) {
            iceAnimation.Play(EXPLODE_ANIMATION_NAME);
        }
    }

    /// <summary>
    /// This overrides the base, so contact alone deals no damage and IsFlying is not checked.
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

    private void DoIceDamage() {
        // Each call hits every unit inside once, with hit effects placed as in Ammo's trigger
        // handler; running it twice hits twice.
        foreach (Unit target in targets) {
            if (hitEffects != null && hitEffects.Length > 0) {
                GameObject hitEffect = hitEffects[UnityEngine.Random.Range(0, hitEffects.Length)];
                BoxCollider collider = (BoxCollider) target.collider;
                Vector2 offsetLimit = new Vector2(collider.size.x / 4, collider.size.y / 4);
                Vector2 offset = new Vector2(Random.Range(-offsetLimit.x, offsetLimit.x), Random.Range(-offsetLimit.y, offsetLimit.y));
                Transform targetTransform = target.transform;
                Vector3 center = targetTransform.TransformPoint(((BoxCollider) target.collider).center);
                Vector3 position = new Vector3(center.x + offset.x, center.y + offset.y, targetTransform.position.z - 0.001f);
                Instantiate(hitEffect, position, Quaternion.identity);
            }

            target.DealDamage(AttackPower, CriticalRate, KnockbackDistance);
        }

        // Destroy takes effect at the end of the frame, and clearing the list keeps Explode from
        // touching the destroyed arcs.
        foreach (GameObject electricArc in electricArcs) {
            Destroy(electricArc);
        }

        electricArcs.Clear();
    }

    public void PlayAmmoSfx(int index) {
        if (sfxClips.Length > index) {
            Manager.Audio.Play(sfxClips[index]);
        }
    }
}
