/*
 * When an unsilenced sub-spawner dies, it spawns the monsters listed for the current day at its
 * walker's position and sets them walking along the same paths. Awake picks the day's loadout
 * once. If no entry matches that day, nothing spawns and the effect value is 0. The kill worth is
 * lowered by the number of children that will spawn.
 */
using UnityEngine;

[System.Serializable]
public class MonsterAmountSubSpawner
{
    public int quantity;
    public int monsterType;
}

[System.Serializable]
public class SubSpawnerLoadOut
{
    public int dayNumber;
    public MonsterAmountSubSpawner[] monsters;
    public float offset;
}

public class SubSpawner : MonsterEffect
{
    /// <summary>
    /// Entries are looked up by dayNumber, and with duplicate day numbers only the first entry is
    /// used.
    /// </summary>
    public SubSpawnerLoadOut[] subSpawnPerDay;

    private SubSpawnerLoadOut currentSubSpawn;

    private void Awake()
    {
        currentSubSpawn = GetSubSpawnLoadOut(GameController.controller.GetDayNumber());
    }

    private void OnDestroy()
    {
        //Spawn monster at same end point as this monster once it is destroyed.
        if (!GameController.controller.IsQuittingOrResetting() && !IsSilenced())
        {
            Walker walker = GetComponent<Walker>();
            if (walker != null && currentSubSpawn != null)
            {
                Path[] allPaths = walker.GetPath();
                float pathDistance = walker.GetPathDistance();
                float pathPercentageCompleted = walker.GetPathPercentageCompleted();
                int currentPathPoint = walker.GetCurrentPathPoint();
                Vector3 currentPathPosition = walker.GetCurrentPathPosition();

                int subSpawnCount = GetCurrentSubSpawnCount();
                int subSpawnCountIndex = 0;
                for (int s = 0; s < currentSubSpawn.monsters.Length; s++)
                {
                    float offset = currentSubSpawn.offset;
                    for (int x = 0; x < currentSubSpawn.monsters[s].quantity; x++)
                    {
                        // Children are spread by index from +offset toward -offset over the total
                        // count. With 3 children and an offset of 0.02, they start at 0.02, about
                        // 0.0067 and about -0.0067 path fraction from the parent.
                        float actualOffset = Mathf.Lerp(offset, -offset, (float)subSpawnCountIndex / subSpawnCount);
                        // monsterType indexes the prefab controller's monster list.
                        Monster monster = Instantiate(
                        PrefabController.controller.monsters[currentSubSpawn.monsters[s].monsterType], currentPathPosition,
                        transform.rotation);

                        // Each child continues from the parent's path point and progress rather
                        // than starting the path over.
                        monster.walker.SetVariables(allPaths,
                            pathDistance,
                            pathPercentageCompleted + actualOffset,
                            currentPathPoint);
                        monster.walker.StartWalking();

                        subSpawnCountIndex += 1;
                    }
                }
            }
        }
    }

    public override int MonsterKillWorth()
    {
        // When unsilenced, the worth is 1 minus the child count, so 3 children give -2. When
        // silenced it is 1, since no children spawn.
        int worth = IsSilenced() ? 0 : GetCurrentSubSpawnCount() * -1;
        return worth + 1;
    }

    public override string GetDescription()
    {
        return "Spawns monsters on death";
    }

    public override float GetEffect()
    {
        return GetCurrentSubSpawnCount();
    }

    public override MonsterEffectType GetMonsterType()
    {
        return MonsterEffectType.SubSpawner;
    }

    public SubSpawnerLoadOut GetSubSpawnLoadOut(int dayNumber)
    {
        for (int i = 0; i < subSpawnPerDay.Length; i++)
        {
            if (subSpawnPerDay[i].dayNumber == dayNumber)
            {
                return subSpawnPerDay[i];
            }
        }
        return null;
    }

    private int GetCurrentSubSpawnCount()
    {
        int totalCount = 0;
        if (currentSubSpawn != null)
        {
            for (int i = 0; i < currentSubSpawn.monsters.Length; i++)
            {
                totalCount += currentSubSpawn.monsters[i].quantity;
            }
        }
        return totalCount;
    }
}
