/*
 * Serializable state of a tower on a build spot: its number, level, settler count, purchase day
 * and whether it was upgraded today.
 */
using UnityEngine;

[System.Serializable]
public class TowerData
{
    public int towerNumber;
    public int level;
    public int settlerCount;
    public int dayOfPurchase;
    public bool upgradedToday;

    public TowerData(int towerNumber, int level, int settlerCount, int dayOfPurchase, bool upgradedToday)
    {
        this.towerNumber = towerNumber;
        this.level = level;
        this.settlerCount = settlerCount;
        this.dayOfPurchase = dayOfPurchase;
        this.upgradedToday = upgradedToday;
    }
}
