/*
 * Shell launched by physics that splits when Fission runs. It spawns one DropMissle per entry of
 * bullets and one Bomb per entry of shells, then keeps flying level. Its lifetime follows its
 * default sprite clip: once that clip's time passes its length, Update calls Explode, which sleeps
 * the body and destroys the shell.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FissionBomb : Ammo {
    private exSpriteAnimation spriteAnimation;
    private exSpriteAnimState fissionAnimation;

    public Vector2[] targetLocations;
    public float[] dropDurations;
    public GameObject[] bullets;
    public GameObject[] shells;
    public Vector2 initialVelocity = new Vector2(10, 8);

    protected override void Awake() {
        base.Awake();
        
        spriteAnimation = GetComponent<exSpriteAnimation>();
        fissionAnimation = spriteAnimation.GetAnimation(spriteAnimation.defaultAnimation.name);
    }

    protected override void Fire() {
        IsFlying = true;

        RefreshFlyingDirection();

        // initialVelocity is rewritten in place, so the sign of its x follows the latest
        // direction; None keeps the stored sign.
        if (FlyingDirection == Character.Direction.Left) {
            initialVelocity.x = Mathf.Abs(initialVelocity.x) * -1;
        } else if (FlyingDirection == Character.Direction.Right) {
            initialVelocity.x = Mathf.Abs(initialVelocity.x);
        }
        
        ammoRigidbody.velocity = initialVelocity;
        ammoRigidbody.WakeUp();
    }

    protected override void Explode() {
        IsFlying = false;
        ammoRigidbody.Sleep();
        Destroy(gameObject);
    }

    protected void Update() {
        if (fissionAnimation.time > fissionAnimation.length) {
            Explode();
        }
    }

    private void Fission() {
        // bullets[i] pairs with targetLocations[i] and dropDurations[i], so both arrays must be at
        // least as long as bullets. Every bullet prefab needs a DropMissle.
        for (int i = 0; i < bullets.Length; ++i) {
            GameObject newGO = Instantiate(bullets[i], new Vector3(transform.position.x, transform.position.y, targetLocations[i].y), Quaternion.identity) as GameObject;
            DropMissle ammo = newGO.GetComponent<DropMissle>();
            ammo.AttackPower = AttackPower;
            ammo.CriticalRate = CriticalRate;
            ammo.KnockbackDistance = KnockbackDistance;
            ammo.targetLocation = targetLocations[i];
            ammo.dropDuration = dropDurations[i];
            ammo.FlyingDirection = FlyingDirection;
        }

        foreach (GameObject shell in shells) {
            GameObject newGO = Instantiate(shell, transform.position, Quaternion.identity) as GameObject;

            Rigidbody newShell = newGO.GetComponent<Rigidbody>();
            newShell.angularVelocity = new Vector3(0, 0, Random.Range(-10.0f, 10.0f));

            Bomb ammo = newShell.GetComponent<Bomb>();
            // These values are set before the spawned Bomb's Start runs Fire. With a parent
            // velocity of (10, 4), x falls between 8 and 11 and y between -4 and 2.
            ammo.initialVelocity = new Vector3(ammoRigidbody.velocity.x + Random.Range(-2.0f, 1.0f), Random.Range(-ammoRigidbody.velocity.y, ammoRigidbody.velocity.y - 2.0f), 0);
            ammo.FloorHeight = FloorHeight;
            ammo.FlyingDirection = FlyingDirection;
        }

        ammoRigidbody.velocity = new Vector3(ammoRigidbody.velocity.x, 0, 0);
    }
}
