/*
 * Missile that falls to a point set relative to its start. x is tweened with ease-out and y with
 * ease-in over dropDuration, so it moves sideways quickly at first while its drop speeds up,
 * giving a curved path. When the y tween completes, Explode spawns explosion with this ammo's
 * stats and direction and destroys the missile.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class DropMissle : Ammo {
    public Vector2 targetLocation;
    public GameObject explosion;
    public float dropDuration = 1;

    private Vector2 worldTargetLocation;

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        // Example: a start x of 3, a targetLocation of (6, 0.5) and a FloorHeight of -2 give a
        // target of (9, -1.5).
        worldTargetLocation = new Vector2(ammoTransform.position.x + targetLocation.x, FloorHeight + targetLocation.y);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", ammoTransform.position.x, "to", worldTargetLocation.x, "time", dropDuration, "easetype", iTween.EaseType.easeOutSine,
            "onupdate", "UpdatePositionX"));

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", ammoTransform.position.y, "to", worldTargetLocation.y, "time", dropDuration, "easetype", iTween.EaseType.easeInQuad,
            "onupdate", "UpdatePositionY", "oncomplete", "Explode"));
        
        ammoRigidbody.WakeUp();
    }

    private void UpdatePositionX(float value) {
        ammoTransform.position = new Vector3(value, ammoTransform.position.y, ammoTransform.position.z);
        // The tilt goes from 90 degrees at the start to 0 on arrival; halfway, with 3 of 6 units
        // left, it is 45. A negative targetLocation.x tilts the other way.
        ammoTransform.eulerAngles = new Vector3(0, 0, Mathf.Abs(worldTargetLocation.x - ammoTransform.position.x) / targetLocation.x * 90);
    }

    private void UpdatePositionY(float value) {
        ammoTransform.position = new Vector3(ammoTransform.position.x, value, ammoTransform.position.z);
    }

    protected override void Explode() {
        iTween.Stop(gameObject);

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
