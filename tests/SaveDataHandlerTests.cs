/*
 * Checks that a save written by one SaveDataHandler is read back by a new handler after the engine
 * is cleared. A run, statistics and settings go out in one SetDataAndSave call to settlers.dat in
 * the save folder, and the second handler's getters must return the stored values.
 */
using System.IO;
using UnityEngine;
using UnityStub;
using Xunit;

public class SaveDataHandlerTests : EngineTest
{
    [Fact]
    public void WrittenRunStatisticsAndSettingsAreReadBackByANewHandler()
    {
        // The statistics size their completion counters by the game's difficulties.
        GameObject sleeping = new GameObject("Game");
        // The object stays inactive, so the controller only serves as the static instance that
        // carries the three multipliers.
        sleeping.SetActive(false);
        GameController.controller = sleeping.AddComponent<GameController>();
        GameController.controller.difficultyMultipliers = new[] { 1f, 1.5f, 2f };
        SaveDataHandler first = new GameObject("Save").AddComponent<SaveDataHandler>();
        PlaythroughData run = new PlaythroughData(new[] { 10, 20, 30, 40 });
        run.active = true;
        run.dayNumber = 4;
        run.difficulty = Difficulty.Insane;
        StatisticsData statistics = new StatisticsData(3, 5);
        statistics.mostDaysSurvived = 9;
        first.SetDataAndSave(run, statistics, new SettingsData { soundMuted = true });
        Assert.True(File.Exists(saveFolder + "/settlers.dat"));

        // Clearing drops the first handler and its objects, so the second handler can only learn
        // the values from the file.
        Engine.Clear();
        SaveDataHandler second = new GameObject("Save").AddComponent<SaveDataHandler>();

        PlaythroughData loaded = second.GetPlaythroughData();
        Assert.True(loaded.active);
        Assert.Equal(4, loaded.dayNumber);
        Assert.Equal(Difficulty.Insane, loaded.difficulty);
        // The sizes passed in, 3 and 5, are the ones the saved statistics were built with.
        Assert.Equal(9, second.GetStatisticsData(3, 5).mostDaysSurvived);
        Assert.True(second.GetSettingsData().soundMuted);
        Assert.NotSame(first, SaveDataHandler.handler);
    }
}
