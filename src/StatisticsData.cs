/// <summary>
/// Long-running player statistics, split into totals and current-run counters. The constructor
/// sizes its arrays from the achievement and day counts and from counts read from ResourceMethods,
/// PrefabController and GameController, so those must be ready when it runs. ClearCurrent then
/// resets only the current-run counters, leaving totals, achievements, per-day records and
/// last-time and best-run fields untouched.
/// </summary>
[System.Serializable]
public class StatisticsData
{
    public AchievementData[] achievementData;
    public TutorialData tutorialData;

    public int currentDaysSurvived;
    public int totalDaysSurvived;
    public int daysSurvivedLastTime;
    public Difficulty difficultyLastTime;
    public int mostDaysSurvived;
    public Difficulty mostDaysSurvivedDifficulty;

    public int[] numberOfLostBattlesPerDay;
    public DaySuccessRate[] successRatePerDay;

    public int[] gameCompletedCount;
    public int goldStarAnyCount;
    public int goldStarInsaneCount;

    public int[] currentResourcesHarvested;
    public int[] currentResourcesSpent;
    public int[] totalResourcesHarvested;
    public int[] totalResourcesSpent;

    public int[] currentMonstersKilled;
    public int[] totalMonstersKilled;
    public float lastDefenceLifeAtStartOfDay;

    public int[] currentTowersBuilt;
    public int[] totalTowersBuilt;

    public LevelData totalLevel;

    public StatisticsData(int achievementCount, int numberOfDays)
    {
        achievementData = new AchievementData[achievementCount];

        for (int i = 0; i < achievementCount; i++)
        {
            // Each entry is numbered by its index and starts at value 0, not completed.
            achievementData[i] = new AchievementData(i, 0, false);
        }

        numberOfLostBattlesPerDay = new int[numberOfDays];

        successRatePerDay = new DaySuccessRate[numberOfDays];

        for (int i = 0; i < successRatePerDay.Length; i++)
        {
            // Every day gets its own DaySuccessRate with all slots at -1, so no day starts as
            // completed.
            successRatePerDay[i] = new DaySuccessRate();
        }

        totalResourcesHarvested = new int[ResourceMethods.NumberOfIncrementalResources()];
        totalResourcesSpent = new int[ResourceMethods.NumberOfIncrementalResources()];
        totalMonstersKilled = new int[PrefabController.differentMonstersCount];
        totalTowersBuilt = new int[PrefabController.differentTowersCount];
        // One completion counter for each entry in the difficulty multipliers.
        gameCompletedCount = new int[GameController.controller.difficultyMultipliers.Length];

        totalLevel = new LevelData();

        ClearCurrent();
    }

    public void ClearCurrent()
    {
        currentDaysSurvived = 0;
        // New zeroed arrays replace the old ones rather than clearing them in place, so anything
        // still holding the old arrays keeps their values.
        currentResourcesHarvested = new int[ResourceMethods.NumberOfIncrementalResources()];
        currentResourcesSpent = new int[ResourceMethods.NumberOfIncrementalResources()];
        currentMonstersKilled = new int[PrefabController.differentMonstersCount];
        currentTowersBuilt = new int[PrefabController.differentTowersCount];
        lastDefenceLifeAtStartOfDay = 0;
    }
}
