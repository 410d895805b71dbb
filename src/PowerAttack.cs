/*
 * Gives a unit a power move in two forms. One is an instant hit split across all targets with an
 * effect on each; the other is one projectile per combo step carrying the full power. NeedToUse
 * lets callers check that the cooldown has expired and a target exists.
 */
using UnityEngine;

public class PowerAttack : Action
{
    public GameObject[] bulletPrefabs;

    public Vector2[] startPositions;

    public bool NeedToUse
    {
        get
        {
            // Any positive cooldown blocks use. Targets are counted by enumeration, so an empty
            // set returns false.
            if (this.cooldown > 0) return false;

            int targetsCount = 0;

            foreach (Unit target in this.targets)
            {
                targetsCount++;
            }

            return targetsCount > 0;
        }
    }

    private void DoPowerDamage()
    {
        this.ResetCooldown();

        // Each target takes an equal share; for example, 120 power on 4 targets gives 30 each.
        // Every target also gets its own effect, jittered by up to 0.1 units.
        float targetAttackPower = this.Power / this.targets.Count;

        foreach (Unit target in this.targets)
        {
            if (hitEffects.Length > currentCombo)
            {
                Vector2 pos = new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));

                Transform targetTransform = target.transform;
                Vector3 unitCenter = targetTransform.TransformPoint(((BoxCollider)target.collider).center);
                Vector3 center = new Vector3(unitCenter.x + pos.x, unitCenter.y + pos.y, targetTransform.position.z - 0.001f);
                Instantiate(this.hitEffects[currentCombo], center, Quaternion.identity);
            }

            target.DealDamage(targetAttackPower, this.criticalRate, this.knockbackDistance);
        }

        this.AccumulateCombo();
    }

    private void FirePowerShot()
    {
        this.ResetCooldown();

        // The prefab and start offset are chosen by combo step; a step past the prefab array fires
        // nothing but still advances the combo.
        if (this.bulletPrefabs.Length > this.currentCombo)
        {
            Vector3 ammoPosition;
            if (this.startPositions.Length > this.currentCombo)
            {
                if (!this.OwnerCharacter.InverseDirection)
                {
                    ammoPosition = new Vector3(this.transform.position.x + this.startPositions[this.currentCombo].x, this.transform.position.y + this.startPositions[this.currentCombo].y, this.transform.position.z);
                }
                else
                {
                    // Facing the other way mirrors only the horizontal offset.
                    ammoPosition = new Vector3(this.transform.position.x - this.startPositions[this.currentCombo].x, this.transform.position.y + this.startPositions[this.currentCombo].y, this.transform.position.z);
                }
            }
            else
            {
                ammoPosition = this.transform.position;
            }

            GameObject bulletObject = (GameObject) Instantiate(this.bulletPrefabs[this.currentCombo], ammoPosition, Quaternion.identity);
            Ammo ammo = bulletObject.GetComponent<Ammo>();
            // The projectile carries the full power, not a per-target share, and gets no layer,
            // flying direction or floor height here.
            ammo.AttackPower = this.power;
            ammo.CriticalRate = this.criticalRate;
            ammo.KnockbackDistance = this.knockbackDistance;

            if (this.OwnerCharacter.InverseDirection)
            {
                ammo.transform.localScale = Vector3.Scale(ammo.transform.localScale, new Vector3(-1f, 1f, 1f));
            }

            // With more effects than combo steps, the whole set goes to the projectile; otherwise
            // it gets this step's effect or none. Example: 3 combo steps and 2 effects on step 2
            // give none.
            if (hitEffects.Length > this.numberOfCombo)
            {
                ammo.hitEffects = this.hitEffects;
            }
            else if (hitEffects.Length > currentCombo)
            {
                ammo.hitEffects = new GameObject[] { hitEffects[currentCombo] };
            }
        }

        this.AccumulateCombo();
    }

    private void TriggerPowerEffect(int index)
    {
        TriggerEffect(index);
    }

    public void PlayPowerSfx(int index)
    {
        PlaySfx(index);
    }
}
