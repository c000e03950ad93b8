/*
 * Serializable record of a placed building: its number, level, settler count, purchase day and
 * world position. The position is held as three floats.
 */
using UnityEngine;

[System.Serializable]
public class BuildingData
{
    public int buildingNumber;
    public int buildingLevel;
    public int settlerCount;
    public int dayOfPurchase;
    public float x;
    public float y;
    public float z;

    public BuildingData(int buildingNumber, int buildingLevel, int settlerCount, int dayOfPurchase, Vector3 position)
    {
        this.buildingNumber = buildingNumber;
        this.buildingLevel = buildingLevel;
        this.settlerCount = settlerCount;
        this.dayOfPurchase = dayOfPurchase;
        x = position.x;
        y = position.y;
        z = position.z;
    }
}
