/*
 * Flies along x by the signed distance at a fixed speed, so travel time grows with distance: 5
 * units at speed 10 take 0.5 s. At the end of the move, or on a single-target hit, Explode spawns
 * explosion with this missile's stats and direction and destroys the missile.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Missle : Ammo {
    public GameObject explosion;
    public float speed = 10;

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        iTween.MoveBy(gameObject, iTween.Hash(
            "x", distance, "speed", speed, "easetype", iTween.EaseType.linear,
            "oncomplete", "Explode"));
    }

    protected override void Explode() {
         IsFlying = false;

         if (explosion != null) {
             GameObject newGO = Instantiate(explosion, transform.position, Quaternion.identity) as GameObject;
             Ammo ammo = newGO.GetComponent<Ammo>();
             ammo.AttackPower = AttackPower;
             ammo.CriticalRate = CriticalRate;
             ammo.KnockbackDistance = KnockbackDistance;
             ammo.FlyingDirection = FlyingDirection;
         }

         Destroy(gameObject);
    }
}
