/*
 * Drives a statistics panel with four views (current run, all-time totals, day reports and
 * achievements) plus an end-of-game screen. Start wires the tab buttons and subscribes the
 * four-argument UpdateStatistics to the statistics controller's change event. LateStart then
 * builds the achievement, day-report, tower and monster entries and deactivates the panel. Show
 * picks a view from the end-game flags and from whether a game is running. Each Show* method
 * toggles the content nodes and marks its own tab non-interactable, and live updates use that flag
 * to tell which view is visible.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsPanel : Panel {

    [Header("Prefab Variables")]
    public SuccessRateEntry successRateEntryPrefab;
    public AchievementEntry achievementEntryPrefab;
    public TextImagePair statisticsEntry;

    [Header("Constraints")]
    public int maxResourceCount;
    public int maxMonsterAndTowerCount;

    [Header("Title Related Variables")]
    public string statisticsTitleText;
    public string dayReportsTitleText;
    public string achievementsTitleText;
    public string totalSubTitleText;
    public string currentSubTitleText;
    public string achievementSubTitleText;
    public string dayReportsPreSubTitleText;
    public string dayReportsPostSubTitleText;
    public string gameOverTitleText;
    public string gameCompleteTitleText;
    public string gameEndSubTitle;
    public TextMeshProUGUI title;
    public TextMeshProUGUI subTitle;

    [Header("Day Related Variables")]
    public GameObject dayCurrentPanel;
    public TextMeshProUGUI daysSurvived;
    public Image timeOfDayImage;
    public Image currentDifficultyImage;
    public GameObject dayTotalPanel;
    public TextMeshProUGUI daysSurvivedLastTimeText;
    public Image lastTimeDifficultyImage;
    public GameObject mostDaysSurvivedNode;
    public TextMeshProUGUI mostDaysSurvivedText;
    public Image mostDaysDifficultyImage;
    public GameObject totalCompletedNode;
    public TextImagePair[] gameCompletedTexts;

    [Header("Level Related Variables")]
    public GameObject levelNode;
    public GameObject xpNode;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI xpCurrentText;
    public TextMeshProUGUI xpForNextLevelText;
    public Image xpProgressBar;

    [Header("Content Nodes")]
    public RectTransform scrollContent;
    public RectTransform scrollViewport;
    public ScrollRect scrollRect;
    public GameObject resourceEarnedContentNode;
    public GameObject resourceSpentContentNode;
    public GameObject towerNode;
    public GameObject towerContentNode;
    public GameObject monsterNode;
    public GameObject monsterContentNode;
    public GameObject dayReportsContentNode;
    public GameObject achievementsContentNode;

    [Header("Resource Variables")]
    public TextMeshProUGUI[] resourceHarvestedText;
    public TextMeshProUGUI[] resourceSpentText;

    [Header("Tower Variables")]
    public TextImagePair[] towersBuiltEntries;

    [Header("Monster Variables")]
    public TextImagePair[] monstersKillEntries;

    [Header("Tabs")]
    public GameObject buttonPanel;
    public GameObject tabPanel;
    public Button currentTab;
    public Button totalTab;
    public Button dayReportsTab;
    public Button achievementsTab;

    [Header("Buttons")]
    public Button acceptButton;

    /// <summary>
    /// Set by SetGameOverFlag or SetGameCompleteFlag so that the next Show opens the end-game
    /// screen; only the accept button clears them.
    /// </summary>
    private bool openWithGameOverPanel;
    private bool openWithGameCompletePanel;
    /// <summary>
    /// Holds one entry per consecutive day starting at day 1, so entry k - 1 belongs to day k; the
    /// DaySuccess update relies on this layout.
    /// </summary>
    private List<SuccessRateEntry> dayReportEntries;
    /// <summary>
    /// Indexed by achievement number and filled in SetUpAchievements.
    /// </summary>
    private AchievementEntry[] achievementEntries;
    /// <summary>
    /// True between Show and Hide; live updates skip text that is not on screen.
    /// </summary>
    private bool shown;

    void Awake() {
        // Passes the game-over flag to QuitGame, clears both flags, and swaps the accept button
        // back for the close button that ShowEndGamePanel hid.
        acceptButton.onClick.AddListener(() => {
            GameController.controller.QuitGame(openWithGameOverPanel);
            openWithGameOverPanel = false;
            openWithGameCompletePanel = false;
            acceptButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(true);
            AudioHandler.handler.StopUiJingle();
        });
        // Stays hidden until ShowEndGamePanel needs it.
        acceptButton.gameObject.SetActive(false);
    }

    public override void Start() {
        base.Start();
        currentTab.onClick.AddListener(() => {
            ShowCurrent();
            AudioHandler.handler.PlayPaperFlickSound(false);
        });
        totalTab.onClick.AddListener(() => {
            ShowTotal();
            AudioHandler.handler.PlayPaperFlickSound(false);
        });
        dayReportsTab.onClick.AddListener(() => {
            ShowDayReports();
            AudioHandler.handler.PlayPaperFlickSound(false);
        });
        achievementsTab.onClick.AddListener(() => {
            ShowAchievements();
            AudioHandler.handler.PlayPaperFlickSound(false);
        });
        // This subscribes the four-argument overload; the array overload further down shares the
        // name but has a different parameter list.
        StatisticsController.controller.statisticsChange += UpdateStatistics;
        scrollRect.onValueChanged.AddListener(Scroll);
        StartCoroutine(LateStart());
    }

    private IEnumerator LateStart() {
        // By the end of the frame, Start has run on the objects active in that frame, so the data
        // read below is in place. The panel is then deactivated so it stays hidden until it is
        // shown.
        yield return new WaitForEndOfFrame();
        SetUpAchievements();
        SetUpDayReports();
        SetUpTowerAndMonsterStatistics();
        gameObject.SetActive(false);
    }

    public void Scroll(Vector2 valueChange) {
        // Passes the absolute vertical velocity, so the sound follows scroll speed in either
        // direction.
        AudioHandler.handler.PlayScrollSound(Mathf.Abs(scrollRect.velocity.y));
    }

    public override void Show(Vector3 worldPosition) {
        // The end-game flags take priority, so the panel opens on the end screen even while a game
        // is still marked as started.
        if (openWithGameOverPanel || openWithGameCompletePanel) {
            ShowEndGamePanel(openWithGameCompletePanel);
        }
        else if (GameController.controller.gameStarted) {
            // The Total tab appears only when totals exceed the current run, meaning earlier runs
            // added days: total 12 against current 5 shows it, while 5 against 5 hides it.
            totalTab.gameObject.SetActive(StatisticsController.controller.stats.totalDaysSurvived > StatisticsController.controller.stats.currentDaysSurvived);
            dayReportsTab.gameObject.SetActive(dayReportEntries.Count > 0);
            ToggleCurrentTab(true);
            ShowCurrent();
        }
        else {
            // With no game running the Current tab is hidden. If no day has ever been survived,
            // the panel opens on achievements instead of totals.
            ToggleCurrentTab(false);
            dayReportsTab.gameObject.SetActive(dayReportEntries.Count > 0);
            if (StatisticsController.controller.GetMostDaysSurvived() < 1) {
                totalTab.gameObject.SetActive(false);
                ShowAchievements();
            }
            else {
                totalTab.gameObject.SetActive(true);
                ShowTotal();
            }
        }
        shown = true;
        base.Show(worldPosition);
        ResetScrollView();
    }

    public override void Hide() {
        shown = false;
        base.Hide();
    }

    public void ShowTotal() {
        ToggleScrollContent(false);
        title.text = statisticsTitleText;
        subTitle.text = totalSubTitleText;
        currentTab.interactable = true;
        totalTab.interactable = false;
        dayReportsTab.interactable = true;
        achievementsTab.interactable = true;
        dayTotalPanel.SetActive(true);
        dayCurrentPanel.SetActive(false);
        // A level above the length of xpPerLevel is treated as max level. Otherwise level n reads
        // its XP target from xpPerLevel[n - 1], so level 3 uses index 2.
        if (StatisticsController.controller.stats.totalLevel.level > GameController.controller.xpPerLevel.Length) {
            UpdateLevelInformation(true, true, false, level: StatisticsController.controller.stats.totalLevel.level);
        }
        else {
            UpdateLevelInformation(true, false, true, StatisticsController.controller.stats.totalLevel.xp, GameController.controller.xpPerLevel[StatisticsController.controller.stats.totalLevel.level - 1], StatisticsController.controller.stats.totalLevel.level);
        }
        daysSurvivedLastTimeText.text = StatisticsController.controller.stats.daysSurvivedLastTime.ToString();
        lastTimeDifficultyImage.sprite = StatisticsController.controller.stats.difficultyLastTime.ToSprite();
        // Once the game has been completed, per-entry completion counts replace the most-days
        // record. gameCompletedTexts[i] reads gameCompletedCount[i], so that array must be at
        // least as long.
        if (StatisticsController.controller.GameHasBeenCompletedOnce()) {
            mostDaysSurvivedNode.SetActive(false);
            totalCompletedNode.SetActive(true);
            for (int i = 0; i < gameCompletedTexts.Length; i++) {
                gameCompletedTexts[i].SetText(StatisticsController.controller.stats.gameCompletedCount[i]);
            }
        }
        else {
            totalCompletedNode.SetActive(false);
            mostDaysSurvivedNode.SetActive(true);
            // Days of the running game count too: on day 7 with a stored best of 5 this shows 6,
            // since the current day has not yet been survived.
            mostDaysSurvivedText.text = Mathf.Max(GameController.controller.GetDayNumber() - 1, StatisticsController.controller.stats.mostDaysSurvived).ToString();
            mostDaysDifficultyImage.sprite = StatisticsController.controller.stats.mostDaysSurvivedDifficulty.ToSprite();
        }
        UpdateStatistics(StatisticsController.controller.stats.totalResourcesHarvested, StatisticsController.controller.stats.totalResourcesSpent, StatisticsController.controller.stats.totalTowersBuilt, StatisticsController.controller.stats.totalMonstersKilled);
        ResetScrollView();
    }

    public void ShowCurrent() {
        ToggleScrollContent(false);
        title.text = statisticsTitleText;
        subTitle.text = currentSubTitleText;
        currentTab.interactable = false;
        totalTab.interactable = true;
        dayReportsTab.interactable = true;
        achievementsTab.interactable = true;
        dayTotalPanel.SetActive(false);
        dayCurrentPanel.SetActive(true);
        // Level data for the current run comes from GameController, not from the stored stats that
        // ShowTotal uses.
        UpdateLevelInformation(true, GameController.controller.IsMaxLevel(), true, GameController.controller.GetCurrentXP(), GameController.controller.GetXPForNextLevel(), GameController.controller.GetCurrentLevel());
        daysSurvived.text = GameController.controller.GetDayNumber().ToString();
        timeOfDayImage.sprite = GameController.controller.GetTime().ToSprite();
        currentDifficultyImage.sprite = GameController.controller.GetDifficulty().ToSprite();
        UpdateStatistics(StatisticsController.controller.stats.currentResourcesHarvested, StatisticsController.controller.stats.currentResourcesSpent, StatisticsController.controller.stats.currentTowersBuilt, StatisticsController.controller.stats.currentMonstersKilled);
        ResetScrollView();
    }

    public void ShowDayReports() {
        // The day reports and achievements views hide the level block and the resource, tower and
        // monster nodes, showing only their own scroll content.
        ToggleScrollContent(true);
        currentTab.interactable = true;
        totalTab.interactable = true;
        dayReportsTab.interactable = false;
        achievementsTab.interactable = true;
        dayTotalPanel.SetActive(false);
        dayCurrentPanel.SetActive(false);
        UpdateLevelInformation(false);
        title.text = dayReportsTitleText;
        // While this tab is open, the DaySuccess branch of UpdateStatistics rewrites this subtitle
        // live.
        subTitle.text = dayReportsPreSubTitleText + " " + StatisticsController.controller.GetMostDaysSurvived() + " " + dayReportsPostSubTitleText;
        ResetScrollView();
    }

    public void ShowAchievements() {
        ToggleScrollContent(true, true);
        currentTab.interactable = true;
        totalTab.interactable = true;
        dayReportsTab.interactable = true;
        achievementsTab.interactable = false;
        dayTotalPanel.SetActive(false);
        dayCurrentPanel.SetActive(false);
        UpdateLevelInformation(false);
        title.text = achievementsTitleText;
        subTitle.text = StatisticsController.controller.GetAchievementCompletionStatisticsAsString() + " " + achievementSubTitleText;
        ResetScrollView();
    }

    /// <summary>
    /// Fills the current-run view with the snapshot passed in. ShowEndGamePanel shows that view
    /// without refreshing it, so the end screen displays whatever this call, or the last
    /// ShowCurrent, wrote.
    /// </summary>
    public void SetGameEndStatistics(int daysSurvived, int currentXP, int xpForNextLevel, int currentLevel, TimeOfDay timeOfDay, Difficulty difficulty, int[] harvested, int[] spent, int[] built, int[] killed) {
        // Because showXP is false, the end screen shows only the level number, with no XP figures.
        UpdateLevelInformation(true, GameController.controller.IsMaxLevel(), false, currentXP, xpForNextLevel, currentLevel);
        this.daysSurvived.text = daysSurvived.ToString();
        timeOfDayImage.sprite = timeOfDay.ToSprite();
        currentDifficultyImage.sprite = difficulty.ToSprite();
        UpdateStatistics(harvested, spent, built, killed);
    }

    public void ShowEndGamePanel(bool gameCompleted) {
        acceptButton.gameObject.SetActive(true);
        ToggleScrollContent(false);
        // The close button and tabs are hidden, leaving the accept button as the only way out;
        // ToggleCurrentTab re-enables the tab panel on the next ordinary Show.
        closeButton.gameObject.SetActive(false);
        tabPanel.SetActive(false);
        dayTotalPanel.SetActive(false);
        dayCurrentPanel.SetActive(true);
        title.text = gameCompleted ? gameCompleteTitleText : gameOverTitleText;
        subTitle.text = gameEndSubTitle;
        ResetScrollView();
    }

    public void SetGameOverFlag() {
        openWithGameOverPanel = true;
    }

    public void SetGameCompleteFlag() {
        openWithGameCompletePanel = true;
    }

    /// <summary>
    /// Handles the statistics controller's change event. Depending on type, definitionValue is an
    /// achievement number, a day number or a monster index. For days, second and third carry the
    /// difficulty and success rate; for achievements they pass straight to the entry. Other
    /// notification types change nothing.
    /// </summary>
    private void UpdateStatistics(StatisticNotificationType type, int definitionValue, int second = 0, int third = 0) {
        switch (type) {
            case StatisticNotificationType.Achievement:
                achievementEntries[definitionValue].UpdateInformation(second, third);
                // An inactive Achievements tab means that view is the one showing.
                if (shown && !achievementsTab.interactable) {
                    subTitle.text = StatisticsController.controller.GetAchievementCompletionStatisticsAsString() + " " + achievementSubTitleText;
                }
                break;
            case StatisticNotificationType.DaySuccess:
                // Entries are 1-based by day. With 3 entries, day 4 gives 3 >= 3, so one entry is
                // appended with its day label and then filled for the given difficulty.
                if (definitionValue - 1 >= dayReportEntries.Count) {
                    SuccessRateEntry dayReportEntry = Instantiate(successRateEntryPrefab, dayReportsContentNode.transform);
                    dayReportEntry.SetDayInformation(definitionValue);
                    dayReportEntries.Add(dayReportEntry);
                }
                dayReportEntries[definitionValue - 1].SetInformation((Difficulty)second, third);
                // The day-reports subtitle is rewritten only while the Day reports tab is visible.
                if (shown && !dayReportsTab.interactable) {
                    subTitle.text = dayReportsPreSubTitleText + " " + StatisticsController.controller.GetMostDaysSurvived() + " " + dayReportsPostSubTitleText;
                }
                break;
            case StatisticNotificationType.MonsterKillUpdate:
                if (shown) {
                    // Reads totals when the Total tab is open and current-run counts otherwise;
                    // the entry index is the monster index.
                    int monsterKills = !totalTab.interactable ? StatisticsController.controller.stats.totalMonstersKilled[definitionValue] : StatisticsController.controller.stats.currentMonstersKilled[definitionValue];
                    monstersKillEntries[definitionValue].SetText(monsterKills.ToString());
                }
                break;
            case StatisticNotificationType.ResourceUpdate:
                if (shown) {
                    // Resources refresh only on the Total or Current tab. On other tabs these
                    // nodes are hidden, and the next ShowTotal or ShowCurrent rewrites them.
                    if (!totalTab.interactable) {
                        UpdateResources(StatisticsController.controller.stats.totalResourcesHarvested, StatisticsController.controller.stats.totalResourcesSpent);
                    }
                    else if (!currentTab.interactable) {
                        UpdateResources(StatisticsController.controller.stats.currentResourcesHarvested, StatisticsController.controller.stats.currentResourcesSpent);
                    }
                }
                break;
        }
    }

    private void ResetScrollView() {
        // 1 is the top of a vertical ScrollRect.
        scrollRect.verticalNormalizedPosition = 1f;
    }

    private void ToggleCurrentTab(bool show) {
        tabPanel.SetActive(true);
        currentTab.gameObject.SetActive(show);
    }

    private void ToggleScrollContent(bool show, bool showAchievements = false) {
        // show=false gives the statistics layout. show=true gives achievements when
        // showAchievements is set, and day reports otherwise.
        resourceEarnedContentNode.SetActive(!show);
        resourceSpentContentNode.SetActive(!show);
        towerNode.SetActive(!show);
        monsterNode.SetActive(!show);
        achievementsContentNode.SetActive(show && showAchievements);
        dayReportsContentNode.SetActive(show && !showAchievements);
    }

    private void SetUpAchievements() {
        List<Achievement> achievements = StatisticsController.controller.GetAchievements();
        achievementEntries = new AchievementEntry[achievements.Count];
        for (int i = 0; i < achievements.Count; i++) {
            AchievementEntry achievementEntry = Instantiate(achievementEntryPrefab, achievementsContentNode.transform);
            achievementEntry.SetInformation(achievements[i], true);
            // Entries are stored by achievement number, not by loop position, so the numbers must
            // run from 0 to Count - 1 with no gaps or repeats.
            achievementEntries[achievements[i].number] = achievementEntry;
        }
    }

    private void SetUpDayReports() {
        dayReportEntries = new List<SuccessRateEntry>();
        DaySuccessRate[] successRates = StatisticsController.controller.stats.successRatePerDay;
        // Starts at index 1 because days are numbered from 1, and stops at the first day never
        // completed, which keeps the list consecutive.
        for (int i = 1; i < successRates.Length; i++) {
            if (successRates[i].IsCompletedOnce()) {
                SuccessRateEntry dayReportEntry = Instantiate(successRateEntryPrefab, dayReportsContentNode.transform);
                dayReportEntry.SetInformation(i, successRates[i].successRate);
                dayReportEntries.Add(dayReportEntry);
            }
            else {
                break;
            }
        }
    }

    private void SetUpTowerAndMonsterStatistics() {
        // Replaces any inspector-assigned arrays with arrays sized to the prefab counts.
        towersBuiltEntries = new TextImagePair[PrefabController.differentTowersCount];
        monstersKillEntries = new TextImagePair[PrefabController.differentMonstersCount];
        for (int i = 0; i < PrefabController.differentTowersCount; i++) {
            TextImagePair entry = Instantiate(statisticsEntry, towerContentNode.transform);
            entry.SetTextAndImage(0f, PrefabController.controller.towers[i].buildingCircleImage);
            towersBuiltEntries[i] = entry;
        }
        for (int i = 0; i < PrefabController.differentMonstersCount; i++) {
            TextImagePair entry = Instantiate(statisticsEntry, monsterContentNode.transform);
            entry.SetTextAndImage(0f, PrefabController.controller.monsters[i].monsterCircleIcon);
            monstersKillEntries[i] = entry;
            // Hidden monsters still get an entry, so indices stay aligned with the monster prefabs
            // and the kill arrays.
            if (PrefabController.controller.monsters[i].hideInStatisticsPanel) {
                entry.gameObject.SetActive(false);
            }
        }
    }

    private void UpdateStatistics(int[] resourcesHarvested, int[] resourcesSpent, int[] towersBuilt, int[] monstersKilled) {
        UpdateResources(resourcesHarvested, resourcesSpent);
        // Each count falls into one of three bands. Zero uses the black icon, and values below
        // maxMonsterAndTowerCount use the coloured icon. At or above the cap, the cap itself is
        // shown in the positive colour with the icon left as it was, so a cap of 99 and 150 built
        // shows 99.
        for (int i = 0; i < towersBuilt.Length; i++) {
            if (towersBuilt[i] == 0) {
                towersBuiltEntries[i].SetTextImageAndColor(towersBuilt[i], PrefabController.controller.towers[i].buildingCircleImageBlack, PrefabController.controller.neutralValueColor);
            }
            else if (towersBuilt[i] < maxMonsterAndTowerCount) {
                towersBuiltEntries[i].SetTextImageAndColor(towersBuilt[i], PrefabController.controller.towers[i].buildingCircleImage, PrefabController.controller.neutralValueColor);
            }
            else {
                towersBuiltEntries[i].SetTextAndColor(maxMonsterAndTowerCount, PrefabController.controller.positiveValueColor);
            }
        }
        for (int i = 0; i < monstersKilled.Length; i++) {
            if (monstersKilled[i] == 0) {
                monstersKillEntries[i].SetTextImageAndColor(monstersKilled[i], PrefabController.controller.monsters[i].monsterCircleIconBlack, PrefabController.controller.neutralValueColor);
            }
            else if (monstersKilled[i] < maxMonsterAndTowerCount) {
                monstersKillEntries[i].SetTextImageAndColor(monstersKilled[i], PrefabController.controller.monsters[i].monsterCircleIcon, PrefabController.controller.neutralValueColor);
            }
            else {
                monstersKillEntries[i].SetTextAndColor(maxMonsterAndTowerCount, PrefabController.controller.positiveValueColor);
            }
        }
    }

    private void UpdateResources(int[] resourcesHarvested, int[] resourcesSpent) {
        for (int i = 0; i < resourcesHarvested.Length; i++) {
            // Uses the same capping as towers. resourcesSpent and both text arrays are indexed up
            // to the harvested array's length, so they must be at least that long.
            if (resourcesHarvested[i] < maxResourceCount) {
                resourceHarvestedText[i].text = resourcesHarvested[i].ToString();
                resourceHarvestedText[i].color = PrefabController.controller.neutralValueColor;
            }
            else {
                resourceHarvestedText[i].text = maxResourceCount.ToString();
                resourceHarvestedText[i].color = PrefabController.controller.positiveValueColor;
            }
            if (resourcesSpent[i] < maxResourceCount) {
                resourceSpentText[i].text = resourcesSpent[i].ToString();
                resourceSpentText[i].color = PrefabController.controller.neutralValueColor;
            }
            else {
                resourceSpentText[i].text = maxResourceCount.ToString();
                resourceSpentText[i].color = PrefabController.controller.positiveValueColor;
            }
        }
    }

    /// <summary>
    /// show=false hides the level block and ignores the other arguments.
    /// </summary>
    private void UpdateLevelInformation(bool show, bool isMaxLevel = false, bool showXP = true, int currentXP = 0, int xpForNextLevel = 0, int level = 0) {
        if (show) {
            levelNode.SetActive(true);
            levelText.text = level.ToString();
            if (!isMaxLevel) {
                xpNode.gameObject.SetActive(showXP);
                xpCurrentText.text = currentXP.ToString();
                xpForNextLevelText.text = xpForNextLevel.ToString();
                // The float cast keeps the fraction: 30 XP out of 120 gives 0.25 instead of
                // integer 0.
                xpProgressBar.fillAmount = (float)currentXP / xpForNextLevel;
            }
            else {
                // At max level the XP numbers are hidden and the bar is drawn full, while the
                // level number is still written above.
                xpNode.gameObject.SetActive(false);
                xpProgressBar.fillAmount = 1f;
            }
        }
        else {
            levelNode.SetActive(false);
        }
    }

}
