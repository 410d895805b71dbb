/*
 * Physics-driven projectile. When Fission runs, it spawns each bullets[i] offset by
 * bulletPositions[i] from its own position and passes on its attack stats. Explode sleeps the body
 * and destroys the object.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FissionBullet : Ammo {
    public GameObject[] bullets;
    public Vector2[] bulletPositions;

    protected override void Fire() {
        IsFlying = true;
        ammoRigidbody.WakeUp();
    }

    protected override void Explode() {
        IsFlying = false;
        ammoRigidbody.Sleep();

        Destroy(gameObject);
    }

    private void Fission() {
        for (int i = 0; i < bullets.Length; ++i) {
            // The offset's y also becomes the spawned bullet's z. bulletPositions must be at least
            // as long as bullets.
            GameObject newGO = Instantiate(bullets[i], new Vector3(transform.position.x + bulletPositions[i].x, transform.position.y + bulletPositions[i].y, bulletPositions[i].y), Quaternion.identity) as GameObject;
            Ammo ammo = newGO.GetComponent<Ammo>();
            ammo.AttackPower = AttackPower;
            ammo.CriticalRate = CriticalRate;
            ammo.KnockbackDistance = KnockbackDistance;
        }
    }
}
