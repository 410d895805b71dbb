/*
 * Moves in a straight line at constant speed to a point offset from its start over dropDuration.
 * Explode then spawns explosion with this ammo's attack stats and destroys the meteor.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class Meteor : Ammo {
    public Vector2 targetLocation;
    public GameObject explosion;
    public float dropDuration = 1;

    private Vector3 worldTargetLocation;

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        // targetLocation.x is rewritten in place with the direction's sign; None keeps the current
        // sign.
        if (FlyingDirection == Character.Direction.Left) {
            targetLocation.x = Mathf.Abs(targetLocation.x) * -1;
        } else if (FlyingDirection == Character.Direction.Right) {
            targetLocation.x = Mathf.Abs(targetLocation.x);
        }

        // Example: a start x of 10, a targetLocation of (4, 1), Left and a FloorHeight of 0 give a
        // target of (6, 1) at the meteor's own z.
        worldTargetLocation = new Vector3(ammoTransform.position.x + targetLocation.x, FloorHeight + targetLocation.y, ammoTransform.position.z);

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", worldTargetLocation, "time", dropDuration, "easetype", iTween.EaseType.linear,
            "oncomplete", "Explode"));

        ammoRigidbody.WakeUp();
    }

    protected override void Explode() {
        iTween.Stop(gameObject);

        if (explosion != null) {
            GameObject newGO = Instantiate(explosion, transform.position, Quaternion.identity) as GameObject;
            Ammo ammo = newGO.GetComponent<Ammo>();
            ammo.AttackPower = AttackPower;
            ammo.CriticalRate = CriticalRate;
            ammo.KnockbackDistance = KnockbackDistance;
        }

        Destroy(gameObject);
    }
}
