/*
 * Holds the serializable state of the last defence: whether it was destroyed, its current and
 * maximum resources, and the damage taken. The parameterless constructor fills both resource
 * amounts with (100, 0, 0), while the other constructor leaves them null unless they are given.
 */
using System;

[Serializable]
public class LastDefenceData
{
    public bool lastDefenceDestroyed;

    public MonsterResourceAmount resources;
    public MonsterResourceAmount maxResources;

    public float damageTaken;

    public LastDefenceData()
    {
        resources = new MonsterResourceAmount(100, 0, 0);
        maxResources = new MonsterResourceAmount(100, 0, 0);
    }

    public LastDefenceData(bool lastDefenceDestroyed, MonsterResourceAmount resources = null, MonsterResourceAmount maxResources = null, float damageTaken = 0)
    {
        this.lastDefenceDestroyed = lastDefenceDestroyed;
        this.resources = resources;
        this.maxResources = maxResources;
        this.damageTaken = damageTaken;
    }
}
