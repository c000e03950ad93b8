/*
 * Holds a monster's life, armor and shield and works on all three at once. The * operator and Copy
 * return new objects; the other methods change this one in place. A monster counts as depleted by
 * life alone, whatever armor or shield remain.
 */
using UnityEngine;

[System.Serializable]
public class MonsterResourceAmount
{
    public float life;
    public float armor;
    public float shield;

    public MonsterResourceAmount(float life, float armor, float shield)
    {
        this.life = life;
        this.armor = armor;
        this.shield = shield;
    }

    /// <summary>
    /// Scales all three into a new object and leaves a unchanged.
    /// </summary>
    public static MonsterResourceAmount operator *(MonsterResourceAmount a, float m)
        => new MonsterResourceAmount(m * a.life, m * a.armor, m * a.shield);

    public bool IsDeplete()
    {
        return life <= 0;
    }

    public void SetValues(MonsterResourceAmount values)
    {
        life = values.life;
        armor = values.armor;
        shield = values.shield;
    }

    public void AlterBasedOnMultiplier(MonsterResourceAmount amount, float multiple)
    {
        // Adds a scaled amount in place; Remove passes -1 to subtract, so life 10 minus an amount
        // with life 4 gives 6.
        life += multiple * amount.life;
        armor += multiple * amount.armor;
        shield += multiple * amount.shield;
    }

    public void AlterBasedOnMultiplierAndRound(float m)
    {
        // Scales and rounds each value: life 7 with m 1.5 gives 10.5, and Mathf.Round picks the
        // even neighbour at .5, giving 10.
        life = Mathf.Round(m * life);
        armor = Mathf.Round(m * armor);
        shield = Mathf.Round(m * shield);
    }

    public void CeilToMonsterResourceAmount(MonsterResourceAmount amount)
    {
        // Caps each part at the matching part of amount and never raises it: life 12 against a cap
        // of 10 gives 10.
        life = Mathf.Min(life, amount.life);
        armor = Mathf.Min(armor, amount.armor);
        shield = Mathf.Min(shield, amount.shield);
    }

    public void SetToPercentage(float percentageLife, float percentageArmor, float percentageShield, MonsterResourceAmount source)
    {
        // Fractions of source, not of this object's current values.
        life = percentageLife * source.life;
        armor = percentageArmor * source.armor;
        shield = percentageShield * source.shield;
    }

    public void SetToPercentage(float percentage, MonsterResourceAmount source)
    {
        life = percentage * source.life;
        armor = percentage * source.armor;
        shield = percentage * source.shield;
    }

    public void Remove(MonsterResourceAmount amount)
    {
        AlterBasedOnMultiplier(amount, -1f);
    }

    public void Add(MonsterResourceAmount amount)
    {
        life += amount.life;
        armor += amount.armor;
        shield += amount.shield;
    }

    public MonsterResourceAmount Copy()
    {
        return new MonsterResourceAmount(life, armor, shield);
    }
}
