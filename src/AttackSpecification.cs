/// <summary>
/// Describes one attack as an array of monster groups. It can total their quantities and make
/// copies that share no MonsterAmount objects with the original.
/// </summary>
[System.Serializable]
public class AttackSpecification
{
    public string title;
    public MonsterAmount[] monsters;
    public bool dontSpawnFromPortal;
    public bool hideInBattleplan;
    public int activeIndex;

    public AttackSpecification(string title, MonsterAmount[] monsters, int activeIndex, bool dontSpawnFromPortal)
    {
        this.title = title;
        this.activeIndex = activeIndex;
        this.monsters = new MonsterAmount[monsters.Length];
        this.dontSpawnFromPortal = dontSpawnFromPortal;

        // Each entry is rebuilt rather than the array reused, so changing a group in this spec
        // never changes the source.
        for (int i = 0; i < monsters.Length; i++)
        {
            this.monsters[i] = new MonsterAmount(monsters[i].waitTime, monsters[i].monsterType, monsters[i].quantity, monsters[i].spawnedCount);
        }
    }

    public int GetMonsterCount()
    {
        int monsterCount = 0;

        for (int i = 0; i < monsters.Length; i++)
        {
            // Sums quantity, not spawnedCount: groups of 3 and 5 give 8 however many have spawned.
            monsterCount += monsters[i].quantity;
        }

        return monsterCount;
    }

    public AttackSpecification HardCopy()
    {
        // hideInBattleplan is not a constructor parameter, so the initializer carries it over.
        return new AttackSpecification(title, monsters, activeIndex, dontSpawnFromPortal) { hideInBattleplan = hideInBattleplan };
    }
}
