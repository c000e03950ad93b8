/*
 * Launches projectiles from whichever of several spawn points is nearest the target. Init copies
 * each marker transform's position and then destroys the marker objects, and
 * GetProjectileSpawnPoint returns the stored position closest to the target.
 */
using UnityEngine;

public class MultipleProjectileSpawnHandler : ProjectileSpawnHandler
{
    public Transform[] projectileSpawnTransforms;
    private Vector3[] projectileSpawnPositions;

    public override void Init()
    {
        projectileSpawnPositions = new Vector3[projectileSpawnTransforms.Length];
        for (int i = 0; i < projectileSpawnTransforms.Length; i++)
        {
            projectileSpawnPositions[i] = projectileSpawnTransforms[i].position;
            // Only positions are kept, so later movement of this object does not move the spawn
            // points.
            Destroy(projectileSpawnTransforms[i].gameObject);
        }
    }

    public override Vector3 GetProjectileSpawnPoint(GameObject target)
    {
        // Closest spawn point
        Vector3 closestSpawnPoint = projectileSpawnPositions[0];
        float closestDistance = Vector3.Distance(closestSpawnPoint, target.transform.position);
        // Linear scan starting from the first point; a tie keeps the earlier point, and an empty
        // array makes index 0 throw.
        for (int i = 1; i < projectileSpawnTransforms.Length; i++)
        {
            Vector3 currSpawnPoint = projectileSpawnPositions[i];
            float currDistance = Vector3.Distance(currSpawnPoint, target.transform.position);
            if (currDistance < closestDistance)
            {
                closestSpawnPoint = currSpawnPoint;
                closestDistance = currDistance;
            }
        }

        return closestSpawnPoint;
    }

    // End of Class
}
