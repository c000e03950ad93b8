/*
 * Serializable build spot: whether it holds nature and of which type, its tower data, and its
 * position split into floats.
 */
using UnityEngine;

[System.Serializable]
public class BuildspotData
{
    public bool nature;
    public int natureType;
    public TowerData tower;
    public float x;
    public float y;
    public float z;

    public BuildspotData(bool nature, int natureType, Vector3 position, TowerData tower)
    {
        this.nature = nature;
        this.natureType = natureType;
        this.tower = tower;
        x = position.x;
        y = position.y;
        z = position.z;
    }
}
