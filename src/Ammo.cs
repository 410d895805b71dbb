/*
 * Base class for projectile and area attacks. Awake caches the rigidbody and transform and puts
 * the body to sleep, and Start then calls the subclass's Fire once. Start runs only after the
 * spawning code has returned from Instantiate. Stats such as AttackPower, FlyingDirection and
 * FloorHeight that are assigned right after spawning are therefore already set when Fire reads
 * them. While IsFlying is true, touching a Unit spawns a hit effect and deals damage.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public abstract class Ammo : MonoBehaviour {
    protected Rigidbody ammoRigidbody;
    protected Transform ammoTransform;
    public GameObject[] hitEffects;
    public AudioClip[] sfxClips;
    public bool singleTarget = true;
    public float distance = 5;
    public Character.Direction FlyingDirection { get; set; }
    public float AttackPower { get; set; }
    public float CriticalRate { get; set; }
    public float KnockbackDistance { get; set; }
    public bool IsFlying { get; protected set; }
    public float FloorHeight { get; set; }

    protected virtual void Awake() {
        ammoRigidbody = rigidbody;
        ammoTransform = transform;

        // Sleeping keeps physics from moving the body until a subclass's Fire wakes it.
        ammoRigidbody.Sleep();
    }

    protected virtual void Start() {
        Fire();
    }

    /// <summary>
    /// Example: a distance of 5 with Left becomes -5, and a second call keeps it at -5.
    /// Direction.None leaves the value as it is.
    /// </summary>
    protected virtual void RefreshFlyingDirection() {
        if (FlyingDirection == Character.Direction.Left) {
            distance = Mathf.Abs(distance) * -1;
        } else if (FlyingDirection == Character.Direction.Right) {
            distance = Mathf.Abs(distance);
        }
    }

    protected abstract void Fire();
    protected abstract void Explode();

    protected virtual void OnTriggerEnter(Collider other) {
        if (IsFlying) {
            Unit target = other.GetComponent<Unit>();

            if (target != null) {
                if (hitEffects != null && hitEffects.Length > 0) {
                    GameObject hitEffect = hitEffects[Random.Range(0, hitEffects.Length)];
                    BoxCollider collider = (BoxCollider) target.collider;
                    // The effect lands within the middle half of the target's box: a size of 2 by
                    // 4 gives offsets of up to ±0.5 and ±1. The target's collider must be a
                    // BoxCollider.
                    Vector2 offsetLimit = new Vector2(collider.size.x / 4, collider.size.y / 4);
                    Vector2 offset = new Vector2(Random.Range(-offsetLimit.x, offsetLimit.x), Random.Range(-offsetLimit.y, offsetLimit.y));
                    Transform targetTransform = target.transform;
                    Vector3 center = targetTransform.TransformPoint(((BoxCollider) target.collider).center);
                    Vector3 position = new Vector3(center.x + offset.x, center.y + offset.y, targetTransform.position.z - 0.001f);
                    Instantiate(hitEffect, position, Quaternion.identity);
                }

                target.DealDamage(AttackPower, CriticalRate, KnockbackDistance);

                // Without singleTarget the ammo keeps flying and damages every unit it passes.
                if (singleTarget) {
                    Explode();
                }
            }
        }
    }

    protected virtual void SelfDestroy() {
        Destroy(gameObject);
    }

    public void PlayAmmoSfx(int index) {
        // Indexes at or past the length of the clip array are ignored.
        if (sfxClips.Length > index) {
            Manager.Audio.Play(sfxClips[index]);
        }
    }
}
