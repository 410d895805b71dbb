/*
 * Lets a unit attack from range in three ways. It can land an instant hit on the nearest valid
 * target, fire a straight projectile from an offset to the shooter, or spawn a projectile on the
 * first target. SetupAmmo configures projectiles: it copies the attack stats, sets flight
 * direction and collision layer by owner, and picks hit effects by the same combo rule used for
 * instant hits. Every path resets the cooldown first and advances the combo last.
 */
using UnityEngine;


public class RangedAttack : Action
{
    public GameObject[] bulletPrefabs;

    public Vector2[] startPositions;

    private void DoRangedDamage()
    {
        this.ResetCooldown();

        Unit mainTarget = null;
        // The start distance is int.MaxValue so the first eligible target always wins.
        float mainTargetDistance = int.MaxValue;

        foreach (Unit target in this.targets)
        {
            float d = Vector3.Distance(target.transform.position, transform.position);

            if (d < mainTargetDistance)
            {
                // Heroes are skipped unless they are the only target. Example: a hero at 2 units
                // and a soldier at 5 give the soldier, and a lone hero at 2 is chosen. Two heroes
                // and nothing else give no target and no damage.
                if (!target.UnitType.Equals(UnitType.Hero) || this.targets.Count == 1)
                {
                    mainTargetDistance = d;
                    mainTarget = target;
                }
            }
        }

        if (mainTarget != null)
        {
            GameObject effectObject = null;

            // With more effects than combo steps, a random one is taken from the full set;
            // otherwise this step's effect is used.
            if (hitEffects.Length > numberOfCombo)
            {
                effectObject = hitEffects[Random.Range(0, hitEffects.Length)];
            }
            else if (hitEffects.Length > currentCombo)
            {
                effectObject = hitEffects[currentCombo];
            }

            if (hitEffects.Length > currentCombo)
            {
                BoxCollider unitBox = (BoxCollider)mainTarget.collider;
                Vector2 modifier = new Vector2(unitBox.size.x / 4f, unitBox.size.y / 4f);

                Vector2 pos = new Vector2(Random.Range(-modifier.x, modifier.x), Random.Range(-modifier.y, modifier.y));

                Transform targetTransform = mainTarget.transform;
                Vector2 unitCenter = targetTransform.TransformPoint(unitBox.center);
                Vector3 center = new Vector3(unitCenter.x + pos.x, unitCenter.y + pos.y, targetTransform.position.z - 0.001f);
                Instantiate(effectObject, center, Quaternion.identity);
            }

            // The chosen target takes the full power, not a share.
            mainTarget.DealDamage(this.Power, this.criticalRate, this.knockbackDistance);
        }

        this.AccumulateCombo();
    }

    //This is for shooting straight Projectiles
    private void FireShot()
    {
        this.ResetCooldown();

        if (this.bulletPrefabs.Length > this.currentCombo)
        {
            Vector3 ammoPosition;
            if (this.startPositions.Length > this.currentCombo)
            {
                if(!this.OwnerCharacter.InverseDirection)
                {
                    // Depth adds the prefab's own z position to the shooter's, keeping the
                    // prefab's authored depth offset.
                    ammoPosition = new Vector3(this.transform.position.x + this.startPositions[this.currentCombo].x, this.transform.position.y + this.startPositions[this.currentCombo].y, this.transform.position.z + this.bulletPrefabs[this.currentCombo].transform.position.z);
                }
                else
                {
                    ammoPosition = new Vector3(this.transform.position.x - this.startPositions[this.currentCombo].x, this.transform.position.y + this.startPositions[this.currentCombo].y, this.transform.position.z + this.bulletPrefabs[this.currentCombo].transform.position.z);
                }            
            }
            else
            {
                ammoPosition = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + this.bulletPrefabs[this.currentCombo].transform.position.z);
            }

            GameObject bulletObject = (GameObject)Instantiate(this.bulletPrefabs[this.currentCombo], ammoPosition, Quaternion.identity);
            this.SetupAmmo(bulletObject);
        }

        this.AccumulateCombo();
    }

    void FireTargetedShot()//Use for shooting directly at targets.
    {
        this.ResetCooldown();

        if (this.bulletPrefabs.Length > this.currentCombo && this.targets.Count > 0)
        {
            Transform targetTransform = targets[0].transform;
            // Spawns directly on the first target in the list, with no offset or mirroring; with
            // no targets, the combo still advances.
            Vector3 ammoPosition = targetTransform.position;

            GameObject bulletObject = (GameObject)Instantiate(this.bulletPrefabs[this.currentCombo], ammoPosition, Quaternion.identity);
            this.SetupAmmo(bulletObject);
        }

        this.AccumulateCombo();
    }

    private void SetupAmmo(GameObject bulletObject)
    {
        Ammo ammo = bulletObject.GetComponent<Ammo>();
        ammo.AttackPower = this.Power;
        ammo.CriticalRate = this.criticalRate;
        ammo.KnockbackDistance = this.knockbackDistance;

        // The floor height is the shooter's current y.
        ammo.FloorHeight = this.transform.position.y;
        // Player shots fly right on the ally bullet layer; all others fly left on the enemy bullet
        // layer.
        if (this.OwnerCharacter.UnitOwner == UnitOwner.Player)
        {
            ammo.FlyingDirection = Character.Direction.Right;
            ammo.gameObject.layer = (int)CustomLayer.BulletAlly;
        }
        else
        {
            ammo.FlyingDirection = Character.Direction.Left;
            ammo.gameObject.layer = (int)CustomLayer.BulletEnemy;
        }

        if(this.OwnerCharacter.InverseDirection)
        {
            ammo.transform.localScale = Vector3.Scale(ammo.transform.localScale, new Vector3(-1f, 1f, 1f));
        }

        // Same selection as for instant hits: the projectile gets the whole effect set when it
        // outnumbers the combo steps, otherwise only this step's effect, or nothing.
        if (hitEffects.Length > this.numberOfCombo)
        {
            ammo.hitEffects = this.hitEffects;
        }
        else if (hitEffects.Length > currentCombo)
        {
            ammo.hitEffects = new GameObject[] { hitEffects[currentCombo] };
        }
    }

    private void TriggerRangedEffect(int index)
    {
        TriggerEffect(index);
    }

    public void PlayRangedSfx(int index)
    {
        PlaySfx(index);
    }

    
}
