/*
 * Deals one melee hit shared evenly by all current targets, spawns a single hit effect at a point
 * blended from the targets, then advances the combo. The effect and sound helpers only forward an
 * index to the base Action.
 */
using UnityEngine;

public class MeleeAttack : Action
{
    private void DoMeleeDamage()
    {
        // The cooldown resets even with no targets, and the combo still advances at the end.
        this.ResetCooldown();

        if (this.targets.Count > 0)
        {
            // Power is shared out: 90 power over 3 targets deals 30 to each.
            float targetAttackPower = this.Power / this.targets.Count;

            // calc accumulated hit center
            Vector2? center = null;

            foreach (Unit target in this.targets)
            {
                if (hitEffects.Length > currentCombo)
                {
                    BoxCollider unitBox = (BoxCollider) target.collider;
                    Vector2 modifier = new Vector2(unitBox.size.x / 4f, unitBox.size.y / 4f);

                    Vector2 pos = new Vector2(Random.Range(-modifier.x, modifier.x), Random.Range(-modifier.y, modifier.y));

                    Transform targetTransform = target.transform;
                    Vector2 unitCenter = targetTransform.TransformPoint(unitBox.center);
                    Vector3 center3 = new Vector3(unitCenter.x + pos.x, unitCenter.y + pos.y, targetTransform.position.z - 0.001f);
                    if (center != null)
                    {
                        // Each new point is averaged with the running center, so later targets
                        // weigh more: points a, b, c give a/4 + b/4 + c/2.
                        center = Vector3.Lerp(center.Value, center3, 0.5f);
                    }
                    else
                    {
                        center = center3;
                    }
                }
                
                target.DealDamage(targetAttackPower, this.criticalRate, this.knockbackDistance);
            }

            if (hitEffects.Length > currentCombo)
            {
                // The effect index is the current combo step, read before AccumulateCombo advances
                // it; with no effect for this step, none spawns.
                Instantiate(this.hitEffects[currentCombo], center.Value, Quaternion.identity);
            }
        }

        this.AccumulateCombo();
    }

    private void TriggerMeleeEffect(int index)
    {
        TriggerEffect(index);
    }

    public void PlayMeleeSfx()
    {
        PlaySfx(0);
    }

    public void PlayMeleeSfx(int index)
    {
        PlaySfx(index);
    }
}
