/*
 * Drives a particle system as a tower visual: a trigger plays it and idle stops it. Its uniform
 * scale follows the value passed to SetScale, which AreaDamager sets to the detector range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemTriggerer : DamagerVisual
{
    public ParticleSystem visualEffect;
    void Start()
    {
        visualEffect.Stop();
    }

    public override void SetScale(float scale)
    {
        visualEffect.transform.localScale = new Vector3(scale, scale, scale);
    }

    protected override IEnumerator TriggerVisualRoutine()
    {
        visualEffect.Play();
        yield return null;
    }

    protected override IEnumerator IdleRoutine()
    {
        visualEffect.Stop();
        yield return null;
    }
}
