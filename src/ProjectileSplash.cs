/*
 * Moves a splash projectile along a straight ground line toward a fixed target point, adding an
 * arc height from a curve. On arrival it damages every monster inside the explosive radius, plays
 * its effect and sound, and deactivates. SetDamageStats fixes the radius, the travel distance and
 * the target point, and Activate records the starting ground position.
 */
using UnityEngine;

public class ProjectileSplash : Projectile
{
    // Audio
    [Header("Audio")]
    public LocationBasedAudioClipSetup splashSound;

    // Heights
    [Header("Height")]
    public float heightMultiplier;
    public AnimationCurve heightCurve;
    private Vector3 positionWithoutHeight;
    private float totalDistanceToTravel;

    // Collision mask
    private LayerMask layerMask;

    // Impact Radius
    private float impactRadius;

    void Start()
    {
        layerMask = 4096;
    }

    protected override void Update()
    {
        // Update trajectory
        positionWithoutHeight = Vector3.MoveTowards(positionWithoutHeight, targetPosition, Time.deltaTime * speed);
        // Progress runs from 0 to 1; for example, 10 units in total with 6 left gives 0.4, and the
        // height adds heightMultiplier times the curve value at that point.
        float travelProgress = 1 - Vector3.Distance(positionWithoutHeight, targetPosition) / totalDistanceToTravel;

        // Update position
        transform.position = new Vector3(positionWithoutHeight.x, positionWithoutHeight.y + heightMultiplier * heightCurve.Evaluate(travelProgress), positionWithoutHeight.z);

        // Check if hit
        if (positionWithoutHeight == targetPosition) TriggerHit();
    }

    public override void Activate()
    {
        positionWithoutHeight = transform.position;
        base.Activate();
    }

    public override void TriggerHitBeforeEndDestination()
    {
        // Snaps to the ground target first so that the overlap sphere is centred there.
        transform.position = targetPosition;
        TriggerHit();
    }

    protected override void TriggerHit()
    {
        // Perform overlap sphere
        Collider[] colliders = Physics.OverlapSphere(transform.position, impactRadius, layerMask);
        foreach (Collider collider in colliders)
        {
            Monster monster = collider.gameObject.GetComponent<Monster>();
            // Every collider that carries a Monster takes the hit, so a monster with several
            // colliders in range is damaged more than once.
            if (monster != null)
            {
                monster.TakeDamage(damageStats);
            }
        }

        // Destruction effect
        destructionEffect.Trigger();

        // Splash sound
        AudioHandler.handler.PlaySoundWithSoundSourceFromPool(splashSound, transform.position.z, 1f);

        // Set inactive
        gameObject.SetActive(false);
    }

    public override void SetDamageStats(Monster target, DamageStats damageStats)
    {
        base.SetDamageStats(target, damageStats);

        // Radius, distance and target point are read once here, so the splash lands where the
        // monster stood at this call even if it moves afterwards.
        impactRadius = damageStats.explosiveRadius;

        // Total distance
        totalDistanceToTravel = Vector3.Distance(transform.position, target.transform.position);

        // Set target position
        targetPosition = target.gameObject.transform.position;
    }

    // End of Class
}
