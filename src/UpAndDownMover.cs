/*
 * A damager visual that lowers the object to lowestPosition over triggerTime, plays the impact
 * effect, then raises it to upperPosition over loadTime. IdleRoutine returns it to the upper
 * position if it was left anywhere else.
 */
using System.Collections;
using UnityEngine;

public class UpAndDownMover : DamagerVisual
{
    public static float scaleNormalizer = 0.025f;
    public Vector3 upperPosition;
    public Vector3 lowestPosition;
    public ParticleSystem impactEffect;

    private void Awake()
    {
        impactEffect.Stop();
    }

    public override void SetScale(float scale)
    {
        // The scale is divided by 0.025, e.g. 0.05 becomes 2.
        var normalizedScale = scale / scaleNormalizer;
        impactEffect.transform.localScale = new Vector3(normalizedScale, normalizedScale, normalizedScale);
        // Rescales the impact effect's children to match the effect.
        for (var i = 0; i < impactEffect.transform.childCount; i++) impactEffect.transform.GetChild(i).transform.localScale = impactEffect.transform.localScale;
    }

    protected override IEnumerator TriggerVisualRoutine()
    {
        // The drop starts from the current position, so a motion that was cut off carries on
        // without a jump.
        var currentPosition = transform.localPosition;
        for (var t = 0f; t < 1; t += Time.deltaTime / triggerTime)
        {
            transform.localPosition = Vector3.Lerp(currentPosition, lowestPosition, t);
            yield return null;
        }

        // Clear removes leftover particles so each impact starts fresh.
        impactEffect.Clear();
        impactEffect.Play();
        for (var t = 0f; t < 1; t += Time.deltaTime / loadTime)
        {
            transform.localPosition = Vector3.Lerp(lowestPosition, upperPosition, t);
            yield return null;
        }

        // The loops stop before t reaches 1, so the final position is set exactly.
        transform.localPosition = upperPosition;
    }

    protected override IEnumerator IdleRoutine()
    {
        if (transform.localPosition != upperPosition)
        {
            var currentPosition = transform.localPosition;
            for (var t = 0f; t < 1; t += Time.deltaTime / loadTime)
            {
                transform.localPosition = Vector3.Lerp(currentPosition, upperPosition, t);
                yield return null;
            }

            transform.localPosition = upperPosition;
        }
    }
}
