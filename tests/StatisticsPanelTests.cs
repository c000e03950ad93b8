/*
 * Seeds statistics through the save handler, restarts into the menu and opens the statistics panel
 * from the stats button. It checks that the total, day-report and achievement tabs show the saved
 * numbers. A new game then opens the panel from the castle. There the current tab follows a wood
 * harvest and a monster kill straight away, and the total tab adds them to the saved counts.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J22: the statistics panel from the main menu and from the castle.
/// </summary>
public class StatisticsPanelTests : EngineTest
{
    [Fact]
    public void TheTabsShowTheSavedNumbersAndFollowKillsAndHarvests()
    {
        StartScene.Build();
        Engine.Step();
        StatisticsData saved = StatisticsController.controller.stats;
        saved.totalDaysSurvived = 4;
        saved.mostDaysSurvived = 3;
        saved.totalResourcesHarvested[0] = 700;
        saved.totalMonstersKilled[1] = 12;
        saved.successRatePerDay[1].successRate[0] = 2;
        // The run is null, so only statistics and settings are written; the clear then makes
        // MenuWorld.Start read them back from the save.
        SaveDataHandler.handler.SetDataAndSave(null, saved, SettingsController.controller.GetSaveData());
        Engine.Clear();
        MenuWorld.Start();
        StatisticsPanel panel = MenuController.controller.statistcsPanel;

        GameController.controller.mainMenu.statsButton.onClick.Invoke();
        Engine.Run(1f);
        // The tab that is open is the one that cannot be pressed, and from the menu that is the
        // total tab.
        Assert.False(panel.totalTab.interactable);
        Assert.Equal("3", panel.mostDaysSurvivedText.text);
        Assert.Equal("700", panel.resourceHarvestedText[0].text);
        Assert.Equal("12", panel.monstersKillEntries[1].textElement.text);
        panel.dayReportsTab.onClick.Invoke();
        Assert.True(panel.dayReportsContentNode.activeInHierarchy);
        Assert.Equal(1, panel.dayReportsContentNode.transform.childCount);
        panel.achievementsTab.onClick.Invoke();
        Assert.StartsWith("0/9", panel.subTitle.text);
        panel.closeButton.onClick.Invoke();
        Engine.Run(1f);
        Assert.False(panel.gameObject.activeInHierarchy);
        Assert.True(GameController.controller.mainMenu.gameObject.activeInHierarchy);

        // In a run the castle opens it on the current numbers, which follow a harvest and a kill.
        MenuWorld.NewGame();
        MenuController.controller.ShowStatisticsPanel(Vector3.zero, true);
        Engine.Run(1f);
        Assert.False(panel.currentTab.interactable);
        Assert.Equal("50", panel.resourceHarvestedText[1].text);
        ResourceController.controller.IncrementResource(Resource.Wood, 5, false);
        GameController.controller.DecreaseMonsterCountByOne(PrefabController.controller.monsters[1]);
        // 50 plus the 5 wood gives 55, read with no engine step in between, so the panel updates
        // as soon as the resource is incremented.
        Assert.Equal("55", panel.resourceHarvestedText[1].text);
        Assert.Equal("1", panel.monstersKillEntries[1].textElement.text);
        panel.totalTab.onClick.Invoke();
        // The total is the 12 saved kills plus the one kill in this run, which gives 13.
        Assert.Equal("13", panel.monstersKillEntries[1].textElement.text);
    }
}
