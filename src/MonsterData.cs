/*
 * Snapshot of a monster for saving: its type, resources, path point and progress, and effect
 * cooldown. Position and rotation are held as private floats that GetPosition and GetRotation turn
 * back into vectors.
 */
using UnityEngine;

[System.Serializable]
public class MonsterData
{
    public int monsterType;
    public MonsterResourceAmount monsterResources;
    public int currentPathPoint;
    public float pathCompletePercentage;
    public float effectCooldown;
    /// <summary>
    /// These are private, but the binary formatter still writes them because it stores every field.
    /// </summary>
    private float x;
    private float y;
    private float z;
    private float xRot;
    private float yRot;
    private float zRot;

    public MonsterData(int monsterType, MonsterResourceAmount monsterResources, int currentPathPoint, float pathCompletePercentage, float effectCooldown,
        Vector3 position, Vector3 rotation)
    {
        this.monsterType = monsterType;
        // Stores the reference it is given, so later changes to that object show up in this
        // snapshot.
        this.monsterResources = monsterResources;
        this.currentPathPoint = currentPathPoint;
        this.pathCompletePercentage = pathCompletePercentage;
        this.effectCooldown = effectCooldown;
        this.x = position.x;
        this.y = position.y;
        this.z = position.z;
        this.xRot = rotation.x;
        this.yRot = rotation.y;
        this.zRot = rotation.z;
    }

    public Vector3 GetPosition()
    {
        return new Vector3(x, y, z);
    }

    public Vector3 GetRotation()
    {
        return new Vector3(xRot, yRot, zRot);
    }
}
