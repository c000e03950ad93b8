/*
 * A launcher variant that damages the target directly instead of spawning a projectile: Fire plays
 * a particle effect that follows the target and deals damage once, after waitTimeBeforeDamage,
 * through DamageTargetRoutine.
 */
using System.Collections;
using UnityEngine;

public class StaticDamager : ProjectileLauncher
{
    public ParticleSystem effect;
    public float waitTimeBeforeDamage;

    private void Start()
    {
        effect.Stop();
    }

    public override void Select(bool select)
    {
        detector.ShowRange(select, TowerRangeType.DamageRange, false, 0f);
        if (!select) panel = null;
    }

    protected override void Fire(Monster target)
    {
        StartCoroutine(DamageTargetRoutine(target));
        effect.Play();
        AudioHandler.handler.PlaySoundWithSoundSourceFromPool(damageSound, transform.position.z);
    }

    private IEnumerator DamageTargetRoutine(Monster target)
    {
        var t = 0f;
        var damageInflicted = false;
        // The routine lasts one effect duration and ends early if the target is destroyed. With
        // duration 1 and wait 0.3, the hit lands on the first frame after 0.3 s; a wait at or
        // above the duration deals no damage.
        while (t < effect.main.duration)
            if (target != null)
            {
                effect.transform.position = target.transform.position;

                if (!damageInflicted && t > waitTimeBeforeDamage)
                {
                    target.TakeDamage(damageStats);
                    damageInflicted = true;
                }

                t += Time.deltaTime;
                yield return null;
            }
            else
            {
                break;
            }
    }
}
