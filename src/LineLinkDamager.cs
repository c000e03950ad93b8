/*
 * A lightning-beam damager locks onto one monster at a time, damages it every fireRate seconds and
 * draws a jittering LineRenderer from the emitter to the target. Awake sizes the line to
 * numberOfLightSections plus 2 points and collapses all of them onto the emitter. Each lock-on
 * runs two coroutines that loop while currentTarget is set: CauseDamage, which also picks the next
 * prioritized monster when the target is gone, and UpdateLightningShape. Once no target is left,
 * the line collapses back onto the emitter.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineLinkDamager : Damager
{
    public Transform emitterTransform;
    public float lightningUpdateRate;
    public int numberOfLightSections;
    public Vector3 maxOffset;
    public Vector2 widthOffset;
    public float widthMultiplier;
    private LineRenderer lineProjectile;
    private Monster currentTarget;
    private Coroutine damageRoutine;
    private Coroutine shapeRoutine;

    protected override void Awake()
    {
        lineProjectile = GetComponent<LineRenderer>();
        base.Awake();
        detector.monsterDetected += ReactToMonsterDetection;

        // Point 0 is the emitter, the last point is the target, and the sections lie between them,
        // e.g. 3 sections give 5 points.
        var linkPositions = new Vector3[numberOfLightSections + 2];
        for (var i = 0; i < linkPositions.Length; i++) linkPositions[i] = emitterTransform.position;

        lineProjectile.positionCount = linkPositions.Length;
        lineProjectile.SetPositions(linkPositions);
    }

    public override void InitialActivate()
    {
        // Point 0 is refreshed to the emitter's current position before activation.
        lineProjectile.SetPosition(0, emitterTransform.position);
        base.InitialActivate();
    }

    private void ReactToMonsterDetection(Monster monster, bool entered)
    {
        // A new coroutine pair starts only when there was no target, and it replaces a pair that
        // has not yet seen its target leave, so a new arrival never stacks damage.
        if (entered && currentTarget == null)
        {
            currentTarget = monster;
            SlowCurrentTarget(true);
            if (damageRoutine != null) StopCoroutine(damageRoutine);
            if (shapeRoutine != null) StopCoroutine(shapeRoutine);
            damageRoutine = StartCoroutine(CauseDamage());
            shapeRoutine = StartCoroutine(UpdateLightningShape());
        }
        else if (!entered && monster == currentTarget)
        {
            // The leaving monster is un-slowed before the next one is chosen; if none is left, the
            // null target ends both coroutines at their next check.
            SlowCurrentTarget(false);
            currentTarget = detector.GetPrioritizedMonster();
            SlowCurrentTarget(true);
        }
    }

    private IEnumerator CauseDamage()
    {
        // Both timers start at the maximum value, so the first hit and the first sound happen on
        // the first frame.
        var timer = float.MaxValue;
        var soundTimer = float.MaxValue;
        while (currentTarget != null)
        {
            if (timer > fireRate)
            {
                currentTarget.TakeDamage(damageStats);
                timer = 0;
            }

            // The sound restarts only after a full clip length, so it repeats instead of
            // overlapping.
            if (soundTimer > damageSound.clip.length)
            {
                soundTimer = 0;
                AudioHandler.handler.PlaySoundWithSoundSourceFromPool(damageSound, transform.position.z);
            }

            timer += Time.deltaTime;
            soundTimer += Time.deltaTime;
            yield return null;

            // A target destroyed during the frame reads as null here without any exit event, so
            // the beam moves to the next prioritized monster.
            if (currentTarget == null)
            {
                currentTarget = detector.GetPrioritizedMonster();
                SlowCurrentTarget(true);
            }
        }

        ResetLightning();
        lineProjectile.SetPosition(1, emitterTransform.position);
    }

    private IEnumerator UpdateLightningShape()
    {
        while (currentTarget != null)
        {
            var curve = new AnimationCurve();
            // Only interior points are jittered. With 5 points they sit at 0.25, 0.5 and 0.75 of
            // the way to the target, each moved by up to ±maxOffset on every axis.
            for (var i = 1; i < lineProjectile.positionCount - 1; i++)
            {
                var pos = Vector3.Lerp(emitterTransform.position, currentTarget.GetHitPoint(),
                    (float) i / (lineProjectile.positionCount - 1));
                var change = new Vector3(Random.Range(-maxOffset.x, maxOffset.x),
                    Random.Range(-maxOffset.y, maxOffset.y), Random.Range(-maxOffset.z, maxOffset.z));
                lineProjectile.SetPosition(i, pos + change);

                // Width keys use the same fractions with a random width between widthOffset.x and
                // widthOffset.y; the ends have no key, so they take the width of the nearest key.
                curve.AddKey((float) i / (lineProjectile.positionCount - 1),
                    Random.Range(widthOffset.x, widthOffset.y));
            }

            lineProjectile.widthCurve = curve;
            lineProjectile.widthMultiplier = widthMultiplier;
            lineProjectile.SetPosition(lineProjectile.positionCount - 1, currentTarget.GetHitPoint());

            // The shape changes every lightningUpdateRate seconds, while damage is checked every
            // frame.
            yield return new WaitForSeconds(lightningUpdateRate);
        }
    }

    private void ResetLightning()
    {
        for (var i = 1; i < lineProjectile.positionCount; i++) lineProjectile.SetPosition(i, emitterTransform.position);
    }

    private void SlowCurrentTarget(bool slow)
    {
        // A monster is slowed or restored only when slowImpact is above zero.
        if (currentTarget != null && damageStats.slowImpact > 0)
            currentTarget.AlterSpeed(false, slow, damageStats.slowImpact);
    }
}
