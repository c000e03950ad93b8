/*
 * Damages all monsters in the detector's range on a repeating timer while any are present and the
 * tower is active. The triggered flag keeps only one damage loop running at a time. The visual's
 * load time follows the fire rate, and its scale follows the range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AreaDamager : Damager
{
    public DamagerVisual visuals;
    private bool triggered;
    protected override void Awake()
    {
        base.Awake();
        detector.monsterDetected += ReactToMonsterDetection;
        visuals.SetLoadTime(fireRate);
        visuals.SetScale(detector.range);
    }

    private void ReactToMonsterDetection(Monster monster, bool entered)
    {
        if (!triggered)
        {
            StartCoroutine(AreaDamageCoroutine());
        }
        // This runs on both entry and exit, so the slow applied on entry is lifted on exit.
        monster.AlterSpeed(false, entered, damageStats.slowImpact);
    }

    private void TriggerDamage()
    {
        AudioHandler.handler.PlaySoundWithSoundSourceFromPool(damageSound, transform.position.z, 1f);

        foreach (Monster monster in detector.MonstersInRange())
        {
            visuals.Trigger();
            monster.TakeDamage(damageStats);
        }
    }

    private IEnumerator AreaDamageCoroutine()
    {
        triggered = true;
        while (active && detector.NumberOfMonstersInRange() > 0)
        {
            TriggerDamage();
            yield return new WaitForSeconds(fireRate);
        }
        visuals.Idle();
        triggered = false;
    }
}
