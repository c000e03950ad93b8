/*
 * Keeps one persistent instance that holds the game's statistics and achievement progress.
 * LoadData pulls StatisticsData from SaveDataHandler and passes the tutorial state to Tutorial. It
 * copies saved achievement values into the inspector Achievement objects and groups them by type.
 * GetSaveData copies them and the tutorial state back before saving. Gameplay code reports days,
 * kills, resources, towers, levels and day ratings here. Each report updates current and total
 * counters, advances matching achievements, shows pop-ups for newly earned ones and raises
 * statisticsChange so listeners can refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticsController : MonoBehaviour
{
    public static StatisticsController controller;
    public StatisticsData stats { get; private set; }

    /* Success Rate Variables */
    [Header("Success Rate Variables")]
    public int numberOfDays;
    /// <summary>
    /// CalculateSuccessRate scans these from the end and takes the highest index whose threshold is
    /// at least the blocked ratio; the last index is treated as the gold-star rating.
    /// </summary>
    public float[] successRateThresholds;

    /* Achievement Variables */
    [Header("Achievement Variables")]
    public Achievement[] achievements;
    public SocialPlatformHandler socialPlatformHandler;
    /// <summary>
    /// Built in LoadData and keyed by the achievement type cast to int; it is null before LoadData,
    /// and looking up a type with no configured achievement throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, List<Achievement>> achievementsDictionary;

    /* Tutorial Variables */
    [Header("Tutorial Variables")]
    public Tutorial tutorial;

    /* ACTIONS */
    public delegate void StatisticsChange(StatisticNotificationType type, int definitionValue, int second, int third);
    /// <summary>
    /// Invoked directly by the methods below, so a handler must be subscribed before they run.
    /// </summary>
    public event StatisticsChange statisticsChange;

    /* PUBLIC METHODS */
    private void Awake()
    {
        // The first instance persists across scenes as the shared controller; duplicates destroy
        // themselves.
        if (controller == null)
        {
            DontDestroyOnLoad(gameObject);
            controller = this;
        }
        else if (controller != null)
        {
            Destroy(gameObject);
        }
    }

    public void LoadData()
    {
        stats = SaveDataHandler.handler.GetStatisticsData(achievements.Length, numberOfDays);
        tutorial.LoadTutorial(stats.tutorialData);
 
        // Saved values are copied into the Achievement objects before they go to the social
        // platform and are grouped, so both see restored progress.
        GetAchievementData();
        socialPlatformHandler.UpdateSocialPlatformAchievements(achievements);
        // Each type key gets one list, filled in inspector order.
        achievementsDictionary = new Dictionary<int, List<Achievement>>();
        foreach (Achievement achievement in achievements)
        {
            int type = (int)achievement.type;
            if(!achievementsDictionary.ContainsKey(type))
            {
                achievementsDictionary[type] = new List<Achievement>();
            }
            achievementsDictionary[type].Add(achievement);
        }
    }

    public StatisticsData GetSaveData()
    {
        // Refreshes the tutorial snapshot and achievement values inside stats so the returned
        // object is ready to save.
        stats.tutorialData = tutorial.GetTutorialData();
        SetAchievementData();
        return stats;
    }

    /* ACHIEVEMENTS */
    public void TriggerAchievement(AchievementType type, int value)
    {
        // Achievements earned in this call are collected and passed together to
        // ShowAchievementPopUps.
        List<Achievement> achievementsEarned = new List<Achievement>();

        List<Achievement> achievements = achievementsDictionary[(int)type];
        foreach (Achievement achievement in achievements)
        {
            // With exactValueForCompletion the value must equal the target; otherwise reaching or
            // passing it is enough. For example, target 10 and value 12 completes only when the
            // exact flag is off.
            bool triggerCondition = achievement.exactValueForCompletion ? achievement.valueForCompletion == value : achievement.valueForCompletion <= value;
            if (!achievement.completed && triggerCondition)
            {
                /* We've earned the achievement */
                achievement.completed = true;
                achievementsEarned.Add(achievement);
                socialPlatformHandler.NewAchievementCompletion(achievement);

                /* Notify achievement update */
                statisticsChange(StatisticNotificationType.Achievement, achievement.number, 0, 0);
            }
        }
        ShowAchievementPopUps(achievementsEarned);
    }

    public void UpdateAchievementProgress(AchievementType type, bool increment, int newValue, int definitionValue)
    {
        List<Achievement> achievementsEarned = new List<Achievement>();

        List<Achievement> achievements = achievementsDictionary[(int)type];
        foreach (Achievement achievement in achievements)
        {
            // Only unfinished achievements with the given definitionValue change; increment adds
            // newValue, otherwise newValue replaces the progress. For example, value 3 plus
            // newValue 2 with target 5 gives 5 and completes it.
            if(achievement.definitionValue == definitionValue && !achievement.completed)
            {
                /* We've progressed in this achievement */
                if (increment)
                    achievement.value += newValue;
                else
                    achievement.value = newValue;

                // Once completed, an achievement is skipped by later calls, so its value stays
                // where it ended.
                if (achievement.value >= achievement.valueForCompletion )
                {
                    /* We've earned the achievement */
                    achievement.completed = true;
                    achievementsEarned.Add(achievement);
                    socialPlatformHandler.NewAchievementCompletion(achievement);

                }
                /* Notify achievement update */
                statisticsChange(StatisticNotificationType.Achievement, achievement.number, achievement.value, achievement.valueForCompletion);
            }
        }

        ShowAchievementPopUps(achievementsEarned);
    }

    public void ResetPlaythroughBasedAchievements()
    {
        /* Survivor */
        foreach (Achievement achievement in achievementsDictionary[(int)AchievementType.SurvivorPlaythroughForever])
        {
            // Completed achievements keep their values; only unfinished survivor progress restarts
            // from 0.
            if (!achievement.completed)
            {
                achievement.value = 0;
            }
        }

        // Only resource achievements whose definitionValue equals the int value of
        // Difficulty.Normal are reset; the others keep their progress.
        Difficulty current = Difficulty.Normal;

        /* Filthy Rich */
        foreach (Achievement achievement in achievementsDictionary[(int)AchievementType.CurrentResourceRelated])
        {
            if (!achievement.completed && achievement.definitionValue == (int)current)
            {
                achievement.value = 0;
            }
        }
    }

    public bool GameHasBeenCompletedOnce()
    {
        // gameCompletedCount is indexed by difficulty; a nonzero count in any slot is enough.
        foreach(int count in stats.gameCompletedCount)
        {
            if (count > 0)
                return true;
        }
        return false;
    }

    public List<Achievement> GetAchievements()
    {
        List<Achievement> achievements = new List<Achievement>();
        // Concatenates the per-type lists, so the result contains every configured achievement
        // grouped by type rather than in inspector order.
        foreach (List<Achievement> list in achievementsDictionary.Values)
        {
            foreach (Achievement achievement in list)
                achievements.Add(achievement);
        }
        return achievements;
    }

    public string GetAchievementCompletionStatisticsAsString()
    {
        List<Achievement> achievements = GetAchievements();
        int numCompleted = 0;
        foreach(Achievement achievement in achievements)
        {
            if(achievement.completed)
            {
                numCompleted++;
            }
        }
        // For example, 4 completed out of 12 gives "4/12".
        return numCompleted + "/" + achievements.Count;
    }

    /* DAYS SURVIVED UPDATES */
    public void IncrementTotalDaysSurvived()
    {
        // Each survived day counts toward both the running playthrough and the all-time total.
        stats.currentDaysSurvived++;
        stats.totalDaysSurvived++;
    }

    public int GetMostDaysSurvived()
    {
        // Includes the running playthrough, so the record is current even before
        // SetCurrentPlaythroughEnd stores it.
        return stats.currentDaysSurvived > stats.mostDaysSurvived ? stats.currentDaysSurvived : stats.mostDaysSurvived;
    }

    /* DAY SUCCESS RATE */
    public int CalculateSuccessRate(int dayNumber, Difficulty difficulty, int initialMonsterCount, int blockedMonsters, bool lastDefenceAlive)
    {
        int successRate = 0;
        // The counts are cast to float before dividing, so 12 blocked of 30 gives 0.4. An
        // initialMonsterCount of 0 gives an infinite or NaN ratio that passes no finite threshold,
        // leaving the rating at 0.
        float blockedMonstersRate = (float)blockedMonsters / initialMonsterCount;
        // Scanning from the top, the first index whose threshold is at least the ratio wins. For
        // example, thresholds {1, 0.6, 0.3} with ratio 0.4 skip index 2 and stop at 1. If none
        // match, the rating stays 0.
        for (int i = (successRateThresholds.Length - 1); i >= 0; i--)
        {
            if (blockedMonstersRate <= successRateThresholds[i])
            {
                successRate = i;
                break;
            }
        }
        // Losing the last defence lowers the rating by one step, never below 0.
        if (!lastDefenceAlive)
            successRate = Mathf.Max(0, successRate - 1);

        // Stored before returning, so the best rating per day and the gold-star achievements
        // update on every calculation.
        UpdateSavedSuccessRate(dayNumber, difficulty, successRate);
        return successRate;
    }

    /* END OF GAME */
    public void SetCurrentPlaythroughEnd(int endDayNumber, Difficulty difficulty, TimeOfDay timeOfDay, bool completed = false)
    {
        /* Number of lost battles */
        if(endDayNumber >= 0) // If we at least have started
        {
            // endDayNumber indexes the per-day array directly; a negative value means the run
            // never started and skips every per-day record.
            stats.numberOfLostBattlesPerDay[endDayNumber]++;

            /* Last time the player lost */
            stats.daysSurvivedLastTime = endDayNumber;
            stats.difficultyLastTime = difficulty;

            /* Most days survived */
            if (stats.mostDaysSurvived < endDayNumber)
            {
                // Only strictly more days replace the record, so a tie keeps the earlier
                // difficulty.
                stats.mostDaysSurvived = endDayNumber;
                stats.mostDaysSurvivedDifficulty = difficulty;
            }
        }

        if(completed)
        {
            // Counted only for completed runs, in the slot of the run's difficulty;
            // GameHasBeenCompletedOnce reads these slots.
            stats.gameCompletedCount[(int)difficulty]++;
        }

        /* Clear the current counters. Should be called in the end of a playthrough */
        stats.ClearCurrent();
    }

    /* LAST DEFENCE TURNED TO GLASS */
    public void UpdateLastDefenceLife(float life)
    {
        stats.lastDefenceLifeAtStartOfDay = life;
    }

    /* TOTAL LEVEL */
    public void UpdateTotalLevel(int xp)
    {
        stats.totalLevel.xp += xp;
        // Levels start at 1; xpPerLevel[level - 1] is the XP needed to leave that level, and any
        // remainder carries over. For example, at level 1 with xpPerLevel {100, 200} and 350 XP,
        // the loop reaches level 2 with 250 XP, then level 3 with 50 XP. It stops there because 3
        // exceeds the array length of 2.
        while (stats.totalLevel.level <= GameController.controller.xpPerLevel.Length && stats.totalLevel.xp >= GameController.controller.xpPerLevel[stats.totalLevel.level - 1])
        {
            stats.totalLevel.xp = stats.totalLevel.xp - GameController.controller.xpPerLevel[stats.totalLevel.level - 1];
            stats.totalLevel.level++;
        }

        /* Query for Level Achievement */
        UpdateAchievementProgress(AchievementType.Level, false, stats.totalLevel.level, 1);
    }

    /* RESOURCE STATISTICS */
    public void UpdateResourceStats(bool spendRelated, Resource resourceType, int amount)
    {
        int resourceNumber = (int)resourceType;
        // Spending subtracts amount from the spent counters. Harvesting adds it and then sets the
        // resource achievement's progress to this playthrough's harvest total, matching the
        // resource number against definitionValue.
        if(spendRelated)
        {
            /* Resource spend statistic */
            stats.currentResourcesSpent[resourceNumber] -= amount;
            stats.totalResourcesSpent[resourceNumber] -= amount;

        }
        else
        {
            /* Resource harvest statistic */
            stats.currentResourcesHarvested[resourceNumber] += amount;
            stats.totalResourcesHarvested[resourceNumber] += amount;

            /* Query Filthy Rich Achievement */
            UpdateAchievementProgress(AchievementType.CurrentResourceRelated, false, stats.currentResourcesHarvested[resourceNumber], resourceNumber);
        }

        /* Notify resource update */
        statisticsChange(StatisticNotificationType.ResourceUpdate, 0, 0, 0);
    }

    /* Monster Statistics */
    public void IncrementMonsterKill(int monsterNumber)
    {
        /* Current and total monster kill count */
        stats.currentMonstersKilled[monsterNumber]++;
        // monsterNumber indexes both arrays directly and is also sent with the notification.
        stats.totalMonstersKilled[monsterNumber]++;

        /* Notify monster kill update */
        statisticsChange(StatisticNotificationType.MonsterKillUpdate, monsterNumber, 0, 0);

    }

    /* TOWER BUILT UPDATE */
    public void ChangeTowerBuiltStat(int towerNumber, int diff)
    {
        // diff may be negative to record a removed tower; no event is raised for this change.
        stats.currentTowersBuilt[towerNumber] += diff;
        stats.totalTowersBuilt[towerNumber] += diff;

    }

    /* PRIVATE METHODS */
    private void SetAchievementData()
    {
        // Writes back by each achievement's number rather than its list position, because
        // GetAchievements returns them grouped by type.
        List<Achievement> achievements = GetAchievements();
        for (int i = 0; i < achievements.Count; i++)
        {
            stats.achievementData[achievements[i].number].value = achievements[i].value;
            stats.achievementData[achievements[i].number].completed = achievements[i].completed;
        }
    }

    private void GetAchievementData()
    {
        // Loading goes by array position while saving goes by Achievement.number, so values
        // round-trip correctly when each achievement's number equals its index in achievements.
        for (int i = 0; i < stats.achievementData.Length; i++) {
            achievements[i].value = stats.achievementData[i].value;
            achievements[i].completed = stats.achievementData[i].completed;
        }
    }

    private void UpdateSavedSuccessRate(int dayNumber, Difficulty difficulty, int successRate)
    {
        // Only an improvement on the stored rating for this day and difficulty is saved or
        // announced.
        if (successRate > stats.successRatePerDay[dayNumber].successRate[(int)difficulty])
        {
            int goldStarRate = successRateThresholds.Length - 1;
            if (successRate == goldStarRate)
            {
                int[] daySuccessRates = stats.successRatePerDay[dayNumber].successRate;
                // The three difficulty slots are checked before the new rating is stored, so
                // goldStarAnyCount rises only for a day's first gold star across difficulties.
                bool noDifficultyAtGoldStar = daySuccessRates[0] < goldStarRate && daySuccessRates[1] < goldStarRate && daySuccessRates[2] < goldStarRate;
                /* Gold star achievements */
                if (noDifficultyAtGoldStar)
                {
                    stats.goldStarAnyCount++;
                    /* Query for Continous Serial Killer */
                    UpdateAchievementProgress(AchievementType.DaySuccessRate, false, stats.goldStarAnyCount, 0);
                }
                // Insane gold stars are counted separately, even when the any-difficulty count
                // also rose in the same call.
                if (difficulty == Difficulty.Insane)
                {
                    stats.goldStarInsaneCount++;
                    /* Query for Perfection Achievement */
                    UpdateAchievementProgress(AchievementType.DaySuccessRate, false, stats.goldStarInsaneCount, 2);
                }
            }

            // Stored after the gold-star checks, which must see the previous ratings.
            stats.successRatePerDay[dayNumber].successRate[(int)difficulty] = successRate;
            /* Notify day success update */
            statisticsChange(StatisticNotificationType.DaySuccess, dayNumber, (int)difficulty, successRate);
        }
    }

    private void ShowAchievementPopUps(List<Achievement> achievementsEarned)
    {
        // Skips the canvas call when nothing was earned.
        if (achievementsEarned.Count > 0)
        {
            CanvasController.controller.AddAchievementPopUps(achievementsEarned);
        }
    }
}
