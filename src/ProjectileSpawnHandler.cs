/*
 * Abstract source of a projectile's start position and rotation; the rotation defaults to this
 * object's transform.
 */
using UnityEngine;

public abstract class ProjectileSpawnHandler : MonoBehaviour
{
    public abstract void Init();

    public abstract Vector3 GetProjectileSpawnPoint(GameObject target);

    public virtual Quaternion GetProjectileSpawnPointRotation() { return transform.rotation; }

    // End of Class
}
