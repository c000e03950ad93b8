/*
 * Launches every projectile from one fixed transform's current position and rotation, whatever the
 * target; Init needs no setup.
 */
using UnityEngine;

public class SingleProjectileSpawnHandler : ProjectileSpawnHandler
{
    public Transform spawnTransform;

    public override Quaternion GetProjectileSpawnPointRotation() { return spawnTransform.rotation; }

    public override void Init() { }

    public override Vector3 GetProjectileSpawnPoint(GameObject target)
    {
        return spawnTransform.position;
    }

    // End of Class
}
