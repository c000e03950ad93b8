/*
 * State of one run for saving: difficulty, time of day, kills, day number, level, last-defence and
 * resource data, the spawn state, and lists of buildings, path pieces, build spots and monsters. A
 * new one starts at Normal difficulty during the day with the given starting resources.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlaythroughData
{
    public bool active;
    public Difficulty difficulty;
    public TimeOfDay currentTime;
    public int monstersKilled;
    public int dayNumber;

    public LevelData levelData;
    public LastDefenceData lastDefenceData;

    public ResourceData resources;

    public List<BuildingData> buildings;
    public List<PathLandData> path;
    public List<BuildspotData> buildspots;

    public MonsterSpawnData monsterSpawn;
    public List<MonsterData> monsters;

    public PlaythroughData(int[] startResourceAmount)
    {
        levelData = new LevelData();
        difficulty = Difficulty.Normal;
        currentTime = TimeOfDay.Day;
        resources = new ResourceData(startResourceAmount);
        lastDefenceData = new LastDefenceData();

        // ClearData replaces only the four lists and leaves the spawn state, resources and
        // counters as they are.
        ClearData();
    }

    public void ClearData()
    {
        buildings = new List<BuildingData>();
        path = new List<PathLandData>();
        buildspots = new List<BuildspotData>();
        monsters = new List<MonsterData>();
    }
}
