/*
 * Physics-driven shell. Fire sets the rigidbody velocity and wakes the body. While the shell is
 * flying, Update calls Explode as soon as it falls below FloorHeight. Explode sleeps the body,
 * spawns explosionPrefab at the shell's position when one is set, and destroys the shell.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Bomb : Ammo {
    private const string EXPLODE_ANIMATION_NAME = "Explode";

    public GameObject explosionPrefab;
    public Vector2 initialVelocity = new Vector2(10, 5);

    protected override void Fire() {
        IsFlying = true;

        // Only Left mirrors x, so (10, 5) becomes (-10, 5); Right and None both fly as given.
        if (FlyingDirection == Character.Direction.Left) {
            ammoRigidbody.velocity = new Vector2(-initialVelocity.x, initialVelocity.y);
        } else {
            ammoRigidbody.velocity = initialVelocity;
        }

        ammoRigidbody.WakeUp();
    }

    protected override void Explode() {
        IsFlying = false;
        ammoRigidbody.Sleep();

        if (explosionPrefab != null) {
            Instantiate(explosionPrefab, ammoTransform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }

    protected void Update() {
        if (IsFlying) {
            if (ammoTransform.position.y < FloorHeight) {
                Explode();
            }
        }
    }
}
