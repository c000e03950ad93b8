/*
 * Flies like Projectile but follows an arc. positionWithoutHeight keeps the straight-line
 * position, and each Update restores it so the base movement and arrival check work on the
 * straight line. AddHeight then adds heightMultiplier times heightCurve, evaluated at the fraction
 * of distance covered.
 */
using UnityEngine;

public class ProjectileCurvedPath : Projectile {
    public float heightMultiplier;
    public AnimationCurve heightCurve;

    Vector3 positionWithoutHeight;
    Vector3 startPosition;

    protected override void Update(){
        transform.position = positionWithoutHeight;

        base.Update();

        AddHeight();
    }

    public override void SetDamageStats(Monster target, DamageStats damageStats){
        base.SetDamageStats(target, damageStats);

        positionWithoutHeight = transform.position;
        // Taken after the base nudge, so progress is measured from the nudged point.
        startPosition = positionWithoutHeight;

        AddHeight();
    }

    private void AddHeight(){
        positionWithoutHeight = transform.position;

        float totalDistance = Vector3.Distance(startPosition, targetPosition);
        // Example: 10 units from start to target with 4 left gives 0.6.
        float positionPercent = 1 - Vector3.Distance(positionWithoutHeight, targetPosition)/totalDistance;

        transform.position = new Vector3(positionWithoutHeight.x, positionWithoutHeight.y + heightMultiplier * heightCurve.Evaluate(positionPercent), positionWithoutHeight.z);
    }
}
