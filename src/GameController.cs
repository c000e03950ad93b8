using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameController : MonoBehaviour
{

    public static GameController controller;

    public MainMenu mainMenu;

    [Header("Time Variables")]
    public float speedUpTime;

    [Header("Notes & Panels")]
    //notes & panels
    public BattleplanPanel battleplan;
    public LoadNote loadNote;
    public EndOfDayNote dailyNote;
    public DawnAnnouncerBanner announcerBanner;

    [Header("Control Multipliers")]
    public float[] difficultyMultipliers;
    public float buildingSellDailyValueDropOff;

    [Header("Landscape Related Variables")]
    public GameControlsController gameControls;
    public DayNightCycle dayNightCycler;
    public Landscape landscape;

    //building and monster spawn
    [Header("Attack Waves Definition")]
    public float monsterSpawnStartDelay;
    public List<AttackSpecification> attackWaves;
    public GameObject buildingNode;
    private MonsterSpawner monsterSpawn;

    //effects
    private ParticleSystem nightJitter;

    [Header("Level and XP Variables")]
    public int[] xpPerLevel;

    private int monstersLeftForActiveDay;

    private List<ResourceIncrementer> resourceIncrementers;
    private Dictionary<int, List<Building>> buildingUnlockRequirements;

    private List<GameObject> objectsToActivateOnUnpause;
    private Coroutine monsterSpawnDelayRoutine;

    private PlaythroughData data;

    [Header("Flags")]
    public bool isQuitting;
    public bool resetting;
    public bool paused;
    public bool selectionEnabled;
    private bool gameOverTriggered;
    private bool sceneStarted;

    public bool inputDisabled { get; private set; }
    public bool gameStarted { get; private set; }

    public LastDefence lastDefence { get; private set; }

    public delegate void ChangeEvent(bool day, bool lastDay);
    public event ChangeEvent timeChange;

    public delegate void SaveTrigger();
    public event SaveTrigger saveTrigger;

    public delegate void BaseDestructionTrigger();
    public event BaseDestructionTrigger baseDestructionTrigger;

    public delegate void GameResetTrigger();
    public event GameResetTrigger resetTrigger;

    public delegate void GameStartTrigger(bool continueGame);
    public event GameStartTrigger gameStartTrigger;

    private void Awake()
    {
        // Only the first instance survives scene loads. Any later copy destroys itself.
        if (controller == null)
        {
            DontDestroyOnLoad(gameObject);
            controller = this;

            monstersLeftForActiveDay = 0;

            isQuitting = false;

            buildingNode = GameObject.Find("BaseBuildings");
            monsterSpawn = GameObject.Find("Portal").GetComponent<MonsterSpawner>();
            nightJitter = GameObject.Find("NightJitter").GetComponent<ParticleSystem>();

            resourceIncrementers = new List<ResourceIncrementer>();
            objectsToActivateOnUnpause = new List<GameObject>();

            buildingUnlockRequirements = new Dictionary<int, List<Building>>();

        }
        else if (controller != null)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        sceneStarted = true;

        data = SaveDataHandler.handler.GetPlaythroughData();

        StatisticsController.controller.LoadData();
        SettingsController.controller.LoadData();

        //Generate a list of buildings for each level
        //This data is used by the XP controller to check if a new building will be unlocked
        foreach (Building tower in PrefabController.controller.towers)
        {
            // Towers are grouped by their initial level requirement. GetNewlyUnlockedBuildings
            // looks up levels passed in a level-up against these groups.
            if (!buildingUnlockRequirements.ContainsKey(tower.GetInitialLevelRequirement()))
            {
                buildingUnlockRequirements.Add(tower.GetInitialLevelRequirement(), new List<Building>());
            }

            buildingUnlockRequirements[tower.GetInitialLevelRequirement()].Add(tower);
        }

        ShowMainMenu(true);

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Saves with clearing on pause, because the app may be killed without a quit event.
        if (pauseStatus)
            Save(true);
    }

    private void OnApplicationQuit()
    {
        // This must come before isQuitting is set, otherwise the kills and reset checks would
        // already see the game as quitting.
        Save(false);
        isQuitting = true;
    }

    public void ActivateTimeSpeedUp(bool activate)
    {
        Time.timeScale = activate ? speedUpTime : 1.0f;
    }

    public void ResetTimeSpeedUp()
    {
        Time.timeScale = 1;
    }

    public bool SpeedUpActive()
    {
        // Any scale above 1 counts as sped up, so speedUpTime must be greater than 1 for this to
        // report true.
        return Time.timeScale > 1;
    }

    public void NewGame(Difficulty difficulty)
    {
        nightJitter.Stop();             //For if you press new game too fast after selecting founder's day from the observatory
        dayNightCycler.SetTimeOfDay(TimeOfDay.Day);

        gameStarted = true;
        mainMenu.Show(false, false, false, 0, TimeOfDay.Day, Difficulty.Normal);

        // An active playthrough is closed and saved as inactive before data is replaced, so a quit
        // after this point cannot continue the old run.
        if (data != null && data.active)
        {
            StatisticsController.controller.SetCurrentPlaythroughEnd(data.dayNumber - 1, data.difficulty, data.currentTime, false);
            data.active = false;
            Save(false);                //Save and make sure data is set to an inactive state first
        }

        StatisticsController.controller.ResetPlaythroughBasedAchievements();
        // This must follow the save above, because it replaces the object that was just written
        // out.
        data = new PlaythroughData(ResourceController.controller.startResourceAmount);      //comes after the above save

        data.difficulty = difficulty;

        ResourceController.controller.Load(data.resources, true);
        ResourceController.controller.ShowFoodResourceCircle(false);
        landscape.Generate();

        //instantiate the last defence and plant it in the base
        lastDefence = Instantiate(PrefabController.controller.lastDefence, buildingNode.transform, false);
        lastDefence.SetPanel(MenuController.controller.lastDefencePanel);
        lastDefence.gameObject.name = PrefabController.controller.lastDefence.name;

        // Game start and the resource bar are held back while the first tutorial message is shown.
        if (!StatisticsController.controller.tutorial.ShowTutorialMessage(0, false))
        {
            gameStartTrigger(false);
            InstantiateResourceBar();
        }

        AudioHandler.handler.ChangeForestClipBasedOnTime(true);        //starts as day

    }

    public void ContinueGame()
    {
        nightJitter.Stop();             //For if you load the game right after founder's day

        gameStarted = true;
        mainMenu.Show(false, false, false, 0, TimeOfDay.Day, Difficulty.Normal);

        gameStartTrigger(true);

        // The load note must follow InstantiateSavedData, because it reads the loaded monster pool
        // and the last defence values.
        InstantiateSavedData();
        ShowLoadSummaryNote();
    }

    public void QuitGame(bool fromGameOver = false)
    {

        // A pending delayed spawn would otherwise start monsters after the reset.
        if (monsterSpawnDelayRoutine != null)
            StopCoroutine(monsterSpawnDelayRoutine);

        EnableInput(false);
        Save(false);
        resetting = true;

        resetTrigger();
        nightJitter.Play();

        //have to set the lighting before resetting things or it goes really buggy.
        if (fromGameOver)
            dayNightCycler.SetTimeOfDayInstantly(TimeOfDay.Night);
        else
            dayNightCycler.SetTimeOfDay(TimeOfDay.Night);

        dayNightCycler.SimulateSunFlairs(false);
        dayNightCycler.SimulateThunder(false);

        dayNightCycler.rain.gameObject.SetActive(false);
        battleplan.Reset();

        gameOverTriggered = false;
        MenuController.controller.Reset();
        ShowMainMenu(false);

    }

    public void GameDoneResetting()
    {
        gameStarted = false;
        resetting = false;
    }

    public bool IsQuittingOrResetting()
    {
        return isQuitting || resetting;
    }

    public void Pause(bool pause)
    {
        paused = pause;
        EnableInput(!pause);

        //On Unpause
        if (!pause)
            StatisticsController.controller.tutorial.ShowTutorialMessage(data.dayNumber);
    }

    public void ResumeGame()
    {

        //Resume the monster spawning process
        if (data.currentTime == TimeOfDay.Day)
            monsterSpawn.ContinueSpawningMonsters(data.monsterSpawn.passedTime);

        //reactivate paused particle effects
        foreach (GameObject objectToActivate in objectsToActivateOnUnpause)
        {
            objectToActivate.SetActive(true);
        }
        // A new list is created so these monsters are not reactivated on a later unpause.
        objectsToActivateOnUnpause = new List<GameObject>();

        MenuController.controller.ShowResourceBar(true);        //no check is needed here as the resource bar is shut down on pause.
        Pause(false);

    }

    public void TriggerGameOver()
    {
        if (!gameOverTriggered)
        {
            ResetTimeSpeedUp();
            nightJitter.Play();
            EnableInput(false);

            gameOverTriggered = true;
            gameControls.TriggerGameOverCameraPan();

            data.active = false;
            MenuController.controller.statistcsPanel.SetGameEndStatistics(GetDayNumber(), GetCurrentXP(), GetXPForNextLevel(), GetCurrentLevel(), GetTime(), GetDifficulty(),
                                                                          StatisticsController.controller.stats.currentResourcesHarvested, StatisticsController.controller.stats.currentResourcesSpent,
                                                                          StatisticsController.controller.stats.currentTowersBuilt, StatisticsController.controller.stats.currentMonstersKilled);
            // Day number minus one is recorded because the current day was not survived.
            StatisticsController.controller.SetCurrentPlaythroughEnd(GetDayNumber() - 1, GetDifficulty(), GetTime(), false);
        }
    }

    public void TriggerBaseDestruction()
    {
        baseDestructionTrigger();
    }

    public void EnableInput(bool enable)
    {
        // Disabling input leaves selectionEnabled unchanged. Only enabling input sets it to true.
        if (enable)
        {
            selectionEnabled = true;
            inputDisabled = false;
        }
        else
        {
            inputDisabled = true;
        }
    }

    public void TriggerGameCompleted()
    {
        // EndDay runs first so the day's XP and resources are totalled before the end statistics
        // are read.
        EndDay();       //to sum up the require statistics

        ResetTimeSpeedUp();
        EnableInput(false);

        gameControls.TriggerGameCompleteCameraPan();
        data.active = false;

        //calculate last defence achievment variable
        int lastDefenceAchievementFlag = (lastDefence != null && lastDefence.GetDamageTaken() == 0) ? 0 : 1;

        StatisticsController.controller.TriggerAchievement(AchievementType.GameCompletion, (int)data.difficulty);
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, lastDefenceAchievementFlag);
        MenuController.controller.statistcsPanel.SetGameEndStatistics(GetDayNumber(), GetCurrentXP(), GetXPForNextLevel(), GetCurrentLevel(), GetTime(), GetDifficulty(),
                                                                      StatisticsController.controller.stats.currentResourcesHarvested, StatisticsController.controller.stats.currentResourcesSpent,
                                                                      StatisticsController.controller.stats.currentTowersBuilt, StatisticsController.controller.stats.currentMonstersKilled);
        // Unlike game over, the full day number is recorded here, not the day number minus one,
        // and the run is marked as completed.
        StatisticsController.controller.SetCurrentPlaythroughEnd(GetDayNumber(), GetDifficulty(), TimeOfDay.Night, true);
    }

    public TimeOfDay GetTime()
    {
        return data.currentTime;
    }

    public Difficulty GetDifficulty()
    {
        return data.difficulty;
    }

    public float GetDifficultyMultiplier(Difficulty difficulty)
    {
        // The array is indexed by the Difficulty value, so it needs one entry for each Difficulty
        // member.
        return difficultyMultipliers[(int)difficulty];
    }

    public float GetCurrentDifficultyMultiplier()
    {
        return GetDifficultyMultiplier(GetDifficulty());
    }

    public bool IsDataActive()
    {
        return data.active;
    }

    public void InstantiateBuildingsAndMonsterSpawn(Path[] monsterSpawnPath)
    {
        // Returns true when a tutorial message was shown. Time then does not advance and the
        // resource bar stays hidden until the tutorial continues.
        if (!StatisticsController.controller.tutorial.ShowTutorialMessage(0))      //if a message has not been shown do not show first instance
        {

            InstantiateBuildingsAndChangeTime();            //this triggers game start, this starts the resource bar animations
        }
        else
        {
            MenuController.controller.ShowResourceBar(false);
        }

        ResourceController.controller.AddExtraStartResourceAmount();
        ResourceController.controller.ResetAndFetchDailyDiff();
        ResourceController.controller.ShowFoodResourceCircle(true);

        monsterSpawn.SetPath(monsterSpawnPath);
        lastDefence.ShowSubPanel(true);

        // Data is marked active only once the path and spawner are set, so a save before that
        // point stores no playthrough.
        data.active = true;
    }

    public void InstantiateBuildingsAndChangeTime()
    {
        InstantiateBaseBuildings();

        ChangeTime(false);
    }

    public void InstantiateResourceBar()
    {
        MenuController.controller.ShowResourceBar(true);
    }

    public void ChangeTime(bool fromObservatory)
    {
        //observatory related time changes
        // if not from an observatory or the monster spawner is still active. other day/night changes are useless so they are ignored
        if (!fromObservatory || data.currentTime == TimeOfDay.Night)
        {
            // The day advances only while another wave remains after the next one; at night the
            // switch back to day always happens. With 3 waves and day 2 reached, 2 + 1 < 3 fails
            // during the day, so the game completes instead of starting a new day.
            if (data.dayNumber + 1 < attackWaves.Count || data.currentTime == TimeOfDay.Night)       //3 - 3 = 0
            {

                data.currentTime = TimeOfDayMethods.Increment(data.currentTime);

                //activate graphic changes due to a time change.
                dayNightCycler.Cycle();

                switch (data.currentTime)
                {
                    case TimeOfDay.Day:
                        //Start a delay time to allow the monsters to stop jumping out, spawning from other places other than the known spawn point
                        monsterSpawnDelayRoutine = StartCoroutine(StartMonsterSpawns());

                        timeChange(true, false);
                        announcerBanner.AnnounceDawn(data.dayNumber);      //The day number is passed in here even before the day is switched.

                        break;
                    case TimeOfDay.Night:
                        ActivateTimeSpeedUp(false);
                        // EndDay must run before UpdateDayNumber, because the summary, success
                        // rate and XP totals use the day number that is ending.
                        EndDay();

                        // The last-day flag is true when the day being entered is the final wave
                        // index. With 3 waves on day 1, 1 + 1 == 2 signals that the coming day is
                        // the last one.
                        timeChange(false, GetDayNumber() + 1 == attackWaves.Count - 1);     // + 1 to check if its going to the last day

                        // Increment total night survived only if day number is not 0.
                        // Day number 0 would mean the player has just begun the game.
                        if (GetDayNumber() > 0)
                        {
                            StatisticsController.controller.IncrementTotalDaysSurvived();
                        }

                        // The day number increases only at nightfall, so the Day branch above
                        // announces the number of the night that was just completed.
                        UpdateDayNumber();
                        // This must come after UpdateDayNumber, because the wave is read from
                        // attackWaves at the new index.
                        UpdateMonsterSpawn();
                        UpdateLastDefenceStatus();

                        break;
                    default:
                        break;
                }
            }
            else
            {
                // the game has been completed
                dayNightCycler.SimulateThunder(false);
                dayNightCycler.SimulateSunFlairs(true);
                dayNightCycler.Cycle();

                TriggerGameCompleted();
            }
        }
    }

    public void AddResourceIncrementer(ResourceIncrementer resourceIncrementer)
    {
        resourceIncrementers.Add(resourceIncrementer);
    }

    public void RemoveResourceIncrementer(ResourceIncrementer resourceIncrementer)
    {
        resourceIncrementers.Remove(resourceIncrementer);
    }

    public void AddPurchasedBuildingToDailyNote(Building building)
    {
        dailyNote.AddNewBuilding(building.buildingCircleImage, building.GetLevelImage());
    }

    public int GetCurrentLevel()
    {
        return data.levelData.level;
    }

    public int GetCurrentXP()
    {
        return data.levelData.xp;
    }

    public bool IsMaxLevel()
    {
        // Levels start at 1, and xpPerLevel[level - 1] is the XP needed to leave that level. The
        // max level is therefore xpPerLevel.Length + 1.
        return data.levelData.level > xpPerLevel.Length;
    }

    public int GetXPForNextLevel()
    {
        // Returns 0 at max level so the index never goes past the array. Callers that divide by
        // this value check IsMaxLevel first.
        return IsMaxLevel() ? 0 : xpPerLevel[data.levelData.level - 1];
    }

    public void AddXP(int amount)
    {
        data.levelData.xpPool += amount;
    }

    public List<Building> SumUpXPPool()
    {
        data.levelData.xp += data.levelData.xpPool;
        StatisticsController.controller.UpdateTotalLevel(data.levelData.xpPool);

        int oldLevel = data.levelData.level;
        if (!IsMaxLevel())
        {
            // Levels can jump several steps from one pool. With xpPerLevel {100, 200}, level 1 and
            // 350 XP, the loop subtracts 100 to reach level 2 with 250, then subtracts 200 to
            // reach level 3 with 50. Level 3 is greater than Length 2, so it counts as max and the
            // loop stops.
            while (!IsMaxLevel() && data.levelData.xp >= xpPerLevel[data.levelData.level - 1])
            {
                data.levelData.xp = data.levelData.xp - xpPerLevel[data.levelData.level - 1];
                data.levelData.level++;
            }

            if (data.levelData.level != oldLevel)
            {
                StatisticsController.controller.UpdateAchievementProgress(AchievementType.Level, false, data.levelData.level, 0);
            }

            data.levelData.xpPool = 0;

            return GetNewlyUnlockedBuildings(oldLevel, data.levelData.level);
        }

        // At max level the pool is only added to xp, and null is returned: the same result as
        // having no unlocks.
        data.levelData.xpPool = 0;
        return null;
    }

    /// <summary>
    /// Collects the towers that unlock on each level in the range (oldLevel, newLevel]. It returns
    /// null, not an empty list, when nothing unlocks.
    /// </summary>
    List<Building> GetNewlyUnlockedBuildings(int oldLevel, int newLevel)
    {
        List<Building> buildingList = null;
        for (int level = oldLevel + 1; level <= newLevel; level++)
        {
            if (buildingUnlockRequirements.ContainsKey(level))
            {
                if (buildingList == null)
                {
                    // The list is copied so that AddRange does not change the shared per-level
                    // list held in buildingUnlockRequirements.
                    buildingList = new List<Building>(buildingUnlockRequirements[level]);
                }
                else
                {
                    buildingList.AddRange(buildingUnlockRequirements[level]);
                }
            }
        }

        return buildingList;
    }

    public int GetLargestMonsterCount()
    {
        int maxMonsterCount = 0;

        foreach (AttackSpecification attackSpec in attackWaves)
        {
            int monsterCount = attackSpec.GetMonsterCount();
            if (monsterCount > maxMonsterCount)
            {
                maxMonsterCount = monsterCount;
            }
        }

        return maxMonsterCount;
    }

    public void DecreaseMonsterCountByOne(Monster monsterKilled)
    {
        // Kills caused by teardown during quit or reset must not change the counts or start a time
        // change.
        if(!IsQuittingOrResetting())
        {
            data.monstersKilled++;
            monstersLeftForActiveDay -= monsterKilled.MonsterKillWorth();

            // Automatically increment the monster used against the player in the current playthrough.
            StatisticsController.controller.IncrementMonsterKill(monsterKilled.monsterNumber);

            // The count is reduced by each monster's kill worth rather than by one, so it has to
            // land exactly on zero. If it goes below zero, this check never passes and the time
            // does not change.
            if (monstersLeftForActiveDay == 0)
            {
                monsterSpawn.QuitSpawningMonsters();
                ChangeTime(false);        //does not matter whether there was an observatory that initialated the day/night change.
            }
        }
    }

    public int[] GetResources()
    {
        return data.resources.resources;
    }

    public int[] GetPreviousResources()
    {
        return data.resources.previousResources;
    }

    public int GetDayNumber()
    {
        // Returns 0 before any data is loaded.
        return data == null ? 0 : data.dayNumber;
    }

    // -------------------------- START OF FUNCTIONS RELATED TO SAVING ------------------------ //
    public void ShowMainMenu(bool firstShow)
    {        
        // Input is disabled directly without calling EnableInput, so selectionEnabled keeps its
        // value.
        inputDisabled = true;

        mainMenu.gameObject.SetActive(true);
        MenuController.controller.ShowResourceBar(false);

        if (data != null && data.active)
            mainMenu.Show(firstShow, true, true, data.dayNumber, data.currentTime, data.difficulty);
        else
            mainMenu.Show(firstShow, true, false, 0, TimeOfDay.Day, Difficulty.Normal);
    }
    // -------------------------- END OF FUNCTIONS RELATED TO SAVING ------------------------ //

    // -------------------------- START OF FUNCTIONS THE HUNDLES GAME STATE CHANGES ------------------------ //
    private void UpdateDayNumber()
    {
        data.dayNumber++;
    }

    //Updates the monster spawn parameters and updates the battlebook for the day ahead
    private void UpdateMonsterSpawn()
    {
        if (data.dayNumber < attackWaves.Count)
        {
            // Day 1 fills the whole battleplan window. Every later day adds only the one entry
            // that scrolls into view at the end of the window.
            if (data.dayNumber != 1)       //0 with increase by 1 as one, we dont want it to equal 1 and recalculate battleplan
                PopulateBattleplan();
            else
                PopulateInitialBattleplan();

            // A copy is taken so the spawner can use up the pool without changing the wave
            // definition kept in attackWaves.
            AttackSpecification activeAttackSpec = attackWaves[data.dayNumber].HardCopy();
            monsterSpawn.SetMonsterPool(activeAttackSpec);
            monstersLeftForActiveDay = activeAttackSpec.GetMonsterCount();
        }
    }

    private void UpdateLastDefenceStatus()
    {
        // Actual Current life cannot be retrived here as this is executed before permanent damage is taken to the last defence.
        // Last defence's life is therefore retrived from the data object instead.
        float currentLastDefenceLife = data.lastDefenceData.lastDefenceDestroyed ? 0 : lastDefence.GetCurrentLife();
        StatisticsController.controller.UpdateLastDefenceLife(currentLastDefenceLife);
    }

    //Called when info on boss day is to be displayed
    private void PopulateInitialBattleplan()
    {

        // Limited by the waves remaining, so a window near the end never reads past attackWaves.
        int numberOfDaysToShow = Math.Min(battleplan.numberOfDayEntries, attackWaves.Count - data.dayNumber);
        AttackSpecification[] monsterSpecData = new AttackSpecification[numberOfDaysToShow];
        for (int i = 0; i < numberOfDaysToShow; i++)
        {
            monsterSpecData[i] = attackWaves[data.dayNumber + i];
        }

        battleplan.Populate(monsterSpecData, data.dayNumber);
    }

    //Called when info outside the given day range is to be displayed
    private void PopulateBattleplan()
    {
        // This is the last day the window covers. With 4 entries on day 3, it shows day 6. Once
        // that day is past the final wave, one entry is removed instead.
        int dayToRetrieve = data.dayNumber + battleplan.numberOfDayEntries - 1;
        if (dayToRetrieve < attackWaves.Count)
        {
            AttackSpecification monsterSpec = attackWaves[dayToRetrieve];
            battleplan.Populate(monsterSpec, dayToRetrieve);

        }
        else
        {
            battleplan.RemoveOneEntry();
        }
    }

    private IEnumerator StartMonsterSpawns()
    {

        yield return new WaitForSeconds(monsterSpawnStartDelay);
        monsterSpawn.StartSpawningMonsters(0);
        monsterSpawnDelayRoutine = null;

    }

    private void EndDay()
    {
        //The day numbers start at 0
        if (data.dayNumber > 0)
        {

            // On the final wave day no resources are generated and no daily summary is shown. The
            // day still contributes to the statistics and the XP.
            if (data.dayNumber != attackWaves.Count - 1)
            {
                resourceIncrementers.ForEach(resourceIncrementer => { resourceIncrementer.GenerateResources(); });
            }

            int[] resourceDiff = ResourceController.controller.ResetAndFetchDailyDiff();

            // Last defence life information
            float lastDefenceCurrentLife = 0f;
            float lastDefenceMaxLife = 0f;
            bool lastDefenceInstantiated = lastDefence != null;
            int numberOfMonstersBlockedByLastDefence = 0;
            if (lastDefenceInstantiated)
            {
                lastDefenceCurrentLife = lastDefence.GetCurrentLife();
                lastDefenceMaxLife = lastDefence.GetMaxLife();

                numberOfMonstersBlockedByLastDefence = lastDefence.GetBlockedMonsterCount();
                lastDefence.ResetBlockedMonsterCount();
            }

            int previousLevel = data.levelData.level;
            // Progress is read before SumUpXPPool so the summary can animate from the old fraction
            // to the new one. Max level counts as 1 to avoid dividing by a zero requirement.
            float previousLevelProgress = IsMaxLevel() ? 1 : (float)data.levelData.xp / GetXPForNextLevel();

            // Data containing all new monsters unlocked due to a level up from the day to be shown in the daily summery note
            List<Building> newlyUnlockedBuildings = SumUpXPPool();

            int currentLevel = data.levelData.level;
            float currentLevelProgress = IsMaxLevel() ? 1 : (float)data.levelData.xp / GetXPForNextLevel();

            int successRate = StatisticsController.controller.CalculateSuccessRate(data.dayNumber, data.difficulty, data.monstersKilled, numberOfMonstersBlockedByLastDefence, lastDefenceInstantiated); 
            if (data.dayNumber != attackWaves.Count - 1)
            {
                ShowDailySummaryNote(!lastDefenceInstantiated, successRate, resourceDiff, previousLevel, currentLevel, previousLevelProgress, 
                    currentLevelProgress, newlyUnlockedBuildings, lastDefenceCurrentLife, lastDefenceMaxLife);

                // The kill count is reset only when a summary is shown, so the final day's kills
                // remain for CalculateSuccessRate.
                data.monstersKilled = 0;
            }
        }
    }

    private void ShowLoadSummaryNote()
    {
        loadNote.Show(data.dayNumber, data.currentTime, data.difficulty, data.resources.resources, data.resources.maxResources, monsterSpawn.GetMonsterPool(),
                      data.lastDefenceData.lastDefenceDestroyed, data.lastDefenceData.resources.life, data.lastDefenceData.maxResources.life);
    }

    //This function does not just hide, it also determines if a tutorial should be shown and this has direct conflict with
    //some of the other functionalities. Giving it a more suitable name is far from ideal
    public void HideDailySummaryNote()
    {
        Pause(false);      //unpause the entire operation

        //checked if the current day is the last day
        if(GetDayNumber() == attackWaves.Count - 1)
        {
            // The final day skips ChangeTime and moves the time directly, so the Day branch's
            // delayed spawn and announcement do not run.
            data.currentTime = TimeOfDayMethods.Increment(data.currentTime);

            // Spawning starts here unless an event tutorial is shown. In that case the tutorial
            // flow is left to resume it.
            if (!StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.EventBased, 0))
            {
                ResumeMonsterSpawning();
            }

            dayNightCycler.SimulateThunder(true);
            gameControls.TriggerLastBossCameraPan();
        }
        else if (!StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.LevelBased, GetCurrentLevel()))
        {
            StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.MonsterBased, GetDayNumber());      //if a level tutorial has been shown
        }
    }

    public void ResumeMonsterSpawning()
    {
        monsterSpawn.StartSpawningMonsters(0);
    }

    private void ShowDailySummaryNote(bool lastDefenceDestroyed, int successRate, int[] resourceDiff, int previousLevel, int currentLevel, float previousLevelProgress,
                                      float currentLevelProgress, List<Building> unlockedBuildings, float lastDefenceCurrentLife, float lastDefenceMaxLife)
    {

        dailyNote.Show(data.dayNumber, successRate, resourceDiff, previousLevel, currentLevel, previousLevelProgress, currentLevelProgress, unlockedBuildings, 
                       lastDefenceDestroyed, StatisticsController.controller.stats.lastDefenceLifeAtStartOfDay, lastDefenceCurrentLife, lastDefenceMaxLife);

        MenuController.controller.HidePanels();
    }

    public void AddBuildingData(int buildingNumber, int buildingLevel, int settlerCount, int dayOfPurchase, Vector3 position)
    {
        data.buildings.Add(new BuildingData(buildingNumber, buildingLevel, settlerCount, dayOfPurchase, position));
    }

    public void AddPathData(PathLand pathLand)
    {
        data.path.Add(new PathLandData(pathLand.mainCode, pathLand.subCode, pathLand.transform.localPosition, pathLand.transform.localEulerAngles));
    }

    public void AddMonsterData(MonsterData monsterData)
    {
        data.monsters.Add(monsterData);
    }

    public void SetLastDefenceDestroyedFlag(bool destroyed)
    {
        data.lastDefenceData.lastDefenceDestroyed = destroyed;
    }

    public void AddBuildspotData(BuildSpot buildspot)
    {
        TowerData towerData = null;

        if (buildspot.IsOccupiedByTower())
        {
            towerData = new TowerData(buildspot.tower.buildingNumber, buildspot.tower.GetLevel(), buildspot.tower.GetCurrentNumberOfSettlers(),
                                      buildspot.tower.levelHandler.GetDayOfPurchase(), buildspot.tower.levelHandler.UpgradedToday());
        }
        
        data.buildspots.Add(new BuildspotData(buildspot.IsOccupiedByNature(), buildspot.natureType, buildspot.transform.localPosition, towerData));
    }

    //to ensure that the game is not quitted without there being a chance to save
    public void Save(bool clearData)
    {
        // Skipped until Start has run, because data may not have been loaded yet.
        if (sceneStarted)
        {
            // Requirement for saving:
            // 1. A game is currently inprogress and not on the menu and the player is playing
            // 2. The day is in progress, not on day 0.
            // 3. The data is active.
            if (gameStarted && data.dayNumber > 0 && data.active)
            {
                // The save event fires first so that listeners can add building, path, buildspot
                // and monster entries before data is written.
                saveTrigger();
                data.resources = new ResourceData(ResourceController.controller.GetResourceCount(), ResourceController.controller.GetPreviousResourceCount(),
                                                  ResourceController.controller.GetResourceMax());

                data.monsterSpawn = new MonsterSpawnData(monsterSpawn.path, monsterSpawn.pathDistance, monsterSpawn.GetMonsterPool(), monsterSpawn.PassedSpawnTime());

                // Last defence related data.
                if (!data.lastDefenceData.lastDefenceDestroyed)
                {
                    data.lastDefenceData.resources = lastDefence.resource.resources;
                    data.lastDefenceData.maxResources = lastDefence.resource.maxResources;
                    data.lastDefenceData.damageTaken = lastDefence.GetDamageTaken();
                }

                SaveDataHandler.handler.SetDataAndSave(data, StatisticsController.controller.GetSaveData(), SettingsController.controller.GetSaveData());

                // Clearing out any previously stored monsters/buildings that may have been stores from the previous save
                if (clearData)
                    data.ClearData();
            }
            // For the current play through save activities to the disk when
            // 1. The game is on its way to be quitted. This due to the save right above which clears all data at its completion.
            // 2. Day number equals 0 meaning that the game is not in actual progress.
            // 3. Game data is not active. Which happens after a game completion.
            else
            {
                SaveDataHandler.handler.SetDataAndSave(null, StatisticsController.controller.GetSaveData(), SettingsController.controller.GetSaveData());       //still need to save xp data 
            }
        }
    }

    // -------------------------- END OF FUNCTIONS RELATED TO SAVING ------------------------ //

    private void InstantiateSavedData()
    {
        // Ensure that there is data to avoid a step by step upgrade through all levels
        if (data != null)
        {
            foreach (BuildingData buildingData in data.buildings)
            {
                // Building levels are stored starting at 1, and the prefab array starts at 0.
                Building selectedBuilding = PrefabController.controller.buildings[buildingData.buildingNumber].levels[buildingData.buildingLevel - 1];

                Building building = Instantiate(selectedBuilding, buildingNode.transform, false);
                building.gameObject.name = selectedBuilding.name;

                building.Load(buildingData.settlerCount, buildingData.dayOfPurchase);
            }

            InstantiateStaticBuildings();

            // Last defence instantiation.
            if (!data.lastDefenceData.lastDefenceDestroyed)
            {
                lastDefence = Instantiate(PrefabController.controller.lastDefence, buildingNode.transform, false);
                lastDefence.gameObject.name = PrefabController.controller.lastDefence.name;
                lastDefence.Load(data.lastDefenceData.resources, data.lastDefenceData.maxResources, data.lastDefenceData.damageTaken);
                lastDefence.SetPanel(MenuController.controller.lastDefencePanel);
            }

            ResourceController.controller.Load(data.resources, false);

            landscape.Load(data.path, data.buildspots);
            monsterSpawn.Load(data.monsterSpawn.GetPath(), data.monsterSpawn.pathDistance, data.monsterSpawn.monsterPool, data.monsterSpawn.passedTime);

            // Monsters are instantiated after the monsterspawn is loaded as it handles which objects should be toggled on and which should not be active
            monstersLeftForActiveDay = monsterSpawn.GetNotYetSpawnedMonsterCount();
            InstantiateMonsters();

            //Bosses day details before initial battleplan
            if (data.dayNumber == attackWaves.Count - 1)
            {
                dayNightCycler.SimulateThunder(true);
                dayNightCycler.SetTimeOfDay(TimeOfDay.Night);
            }
            else
            {
                dayNightCycler.SetTimeOfDay(data.currentTime);
                // This must come before PopulateInitialBattleplan, which also changes the audio
                // clip.
                AudioHandler.handler.ChangeForestClipBasedOnTime(data.currentTime == TimeOfDay.Day);            //comes before populating the battleplan as the populate battleplan also calls AudioHandler to change clips
            }

            PopulateInitialBattleplan();

            // The loaded lists are cleared so that the next save rebuilds them without duplicates.
            data.ClearData();
        }
        // For some reason, save data was not active at a quit while within a playthrough, probably due to skipping the save function.
        // This gives the illusion that the player still has a chanced to continue even though not.
        else
        {
            StatisticsController.controller.SetCurrentPlaythroughEnd(0, Difficulty.Normal, TimeOfDay.Night, false);
        }
    }

    private void InstantiateBaseBuildings()
    {
        // Only the first five building prefabs are base buildings, placed at their first level.
        for (var i = 0; i < 5; i++)
        {
            Building building = Instantiate(PrefabController.controller.buildings[i].levels[0], buildingNode.transform, false);
            building.gameObject.name = PrefabController.controller.buildings[i].levels[0].name;
        }

        InstantiateStaticBuildings();
    }

    private void InstantiateStaticBuildings()
    {
        GameObject castle = Instantiate(PrefabController.controller.castle, buildingNode.transform, false);
        castle.name = PrefabController.controller.castle.name;

        GameObject lighthouse = Instantiate(PrefabController.controller.lighthouse, buildingNode.transform, false);
        lighthouse.name = PrefabController.controller.lighthouse.name;
    }

    private void InstantiateMonsters()
    {
        for (int i = 0; i < data.monsters.Count; i++)
        {
            loadNote.AddSpawnedMonsterInformation(data.monsters[i].monsterType);
            Monster monster = Instantiate(PrefabController.controller.monsters[data.monsters[i].monsterType], monsterSpawn.transform.position, Quaternion.identity);
            monster.Load(monsterSpawn.path, monsterSpawn.pathDistance, data.monsters[i]);
            monstersLeftForActiveDay++;

            //to ensure that the future demonSpawnParticleEffect can be turned on after the game has been resumed from pause, the monster will not activate
            //unless the game has been resumed
            monster.gameObject.SetActive(false);
            objectsToActivateOnUnpause.Add(monster.gameObject);
        }
    }
}
