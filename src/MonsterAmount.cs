/// <summary>
/// One monster group in an attack: type, quantity, spawned count and wait time, which
/// AttackSpecification copies field by field.
/// </summary>
[System.Serializable]
public class MonsterAmount
{
    public float waitTime;
    public int monsterType;
    public int quantity;
    public int spawnedCount;

    public MonsterAmount(float waitTime, int monsterType, int quantity, int spawnedCount)
    {
        this.waitTime = waitTime;
        this.monsterType = monsterType;
        this.quantity = quantity;
        this.spawnedCount = spawnedCount;
    }
}
