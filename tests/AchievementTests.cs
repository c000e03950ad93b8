/*
 * Tests achievements on the start scene. Each test builds the scene with StartScene.Build, lets
 * time pass with Engine.Run or Engine.Step, and then drives StatisticsController. It checks the
 * pop-up handler's active children, the audio handler's jingle player, and the progress recorded
 * by the Social stub. The private Titles helper turns the active pop-ups into a list of titles
 * that can be compared as a whole. One test saves, clears the engine and rebuilds the scene; after
 * that reset, state comes only from the save and from the Social stub's static record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J23: achievements complete once, pop up with the jingle and reach the social platform.
/// </summary>
public class AchievementTests : EngineTest
{
    [Fact]
    public void AMetConditionCompletesOncePopsUpWithTheJingleAndIsReported()
    {
        StartScene.Build();
        Engine.Run(1f);
        AchievementPopUpHandler popUps = CanvasController.controller.achievementPopUpHandler;

        // The second call checks de-duplication: the asserts below expect one pop-up title and a
        // completion count of 1.
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, 0);
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, 0);
        Engine.Run(1f);

        Assert.True(popUps.gameObject.activeInHierarchy);
        Assert.Equal(new[] { "LastDefence" }, Titles(popUps));
        Assert.Same(AudioHandler.handler.achievementJingle.clip, AudioHandler.handler.uiJinglePlayer.clip);
        Assert.True(AudioHandler.handler.uiJinglePlayer.isPlaying);
        // The Social stub keeps the last progress per id. The key is the type name prefixed with
        // "achievement.", and 100 counts as completed there (100 or more).
        Assert.Equal(100.0, Social.reportedProgress["achievement.LastDefence"]);
        Assert.Equal("1/9", StatisticsController.controller.GetAchievementCompletionStatisticsAsString());
    }

    [Fact]
    public void ASecondBatchShowsOnlyTheNewPopUps()
    {
        StartScene.Build();
        Engine.Run(1f);
        AchievementPopUpHandler popUps = CanvasController.controller.achievementPopUpHandler;
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, 0);
        // Four seconds pass so that the first pop-up has closed before the second batch; the next
        // assert checks this.
        Engine.Run(4f);
        Assert.False(popUps.gameObject.activeInHierarchy);

        StatisticsController.controller.UpdateAchievementProgress(AchievementType.Level, false, 1, -1);
        // Titles lists only active pop-ups, so the earlier LastDefence pop-up must be inactive for
        // the list to hold Level alone.
        Engine.Step();

        Assert.Equal(new[] { "Level" }, Titles(popUps));
    }

    [Fact]
    public void AchievementsTheSaveHoldsCompletedAreReportedAtStartUp()
    {
        StartScene.Build();
        Engine.Step();
        // The array is indexed by the enum's int value. The completion flag is set directly and
        // saved together with the statistics and settings data.
        StatisticsController.controller.achievements[(int)AchievementType.Level].completed = true;
        SaveDataHandler.handler.SetDataAndSave(null, StatisticsController.controller.GetSaveData(), SettingsController.controller.GetSaveData());
        Engine.Clear();
        // Progress is lowered to 50 after the reset. The 100 asserted below can therefore only
        // come from the rebuilt scene reporting the saved completion.
        Social.ReportProgress("achievement.Level", 50.0, null);

        StartScene.Build();
        Engine.Step();

        Assert.Equal(100.0, Social.reportedProgress["achievement.Level"]);
    }

    [Fact]
    public void ProgressShowsOnTheAchievementsOwnRowWhenTheArrayIsNotGroupedByType()
    {
        StartScene.Build();
        // The first achievement shares its type with a later one, so the rows are listed apart
        // from the array order.
        StatisticsController.controller.achievements[0].type = AchievementType.Level;
        Engine.Run(1f);

        // No frame runs after the trigger, so the row's sprite must already be set by the call
        // itself.
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, 0);

        Achievement lastDefence = StatisticsController.controller.achievements[(int)AchievementType.LastDefence];
        AchievementEntry lastDefenceRow = null;
        // Rows are found by title text, not by position, because here they do not follow the array
        // order.
        foreach (Transform row in MenuController.controller.statistcsPanel.achievementsContentNode.transform)
        {
            if (row.GetComponent<AchievementEntry>().title.text == "LastDefence")
            {
                lastDefenceRow = row.GetComponent<AchievementEntry>();
            }
        }
        // Assert.Same checks reference identity: the row must show the achievement's own sprite
        // object.
        Assert.Same(lastDefence.image, lastDefenceRow.image.sprite);
    }

    // The titles of the pop-ups on screen.
    private static List<string> Titles(AchievementPopUpHandler popUps)
    {
        List<string> titles = new List<string>();
        foreach (Transform popUp in popUps.contentNode.transform)
        {
            // Inactive children are skipped, so the list holds only the pop-ups on screen, in
            // child order.
            if (popUp.gameObject.activeInHierarchy)
            {
                titles.Add(popUp.GetComponent<AchievementEntry>().title.text);
            }
        }
        return titles;
    }
}
