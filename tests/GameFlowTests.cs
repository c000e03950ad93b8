/*
 * Plays runs end to end with the GameWorld helpers, such as Build, NewGame, LayRoad, StartRun,
 * SurviveDay and Quit, and checks the state of the controllers at each step. Some tests first
 * change prefab data after Prepare, such as monster XP, monster health or level requirements. They
 * then take one Engine.Step and mute the tutorial before starting the game, so the changes apply
 * to that run.
 */
using System;
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J2-J5, J15, J16, J19-J21: a run from the New Game button to its end.
/// </summary>
public class GameFlowTests : EngineTest
{
    [Fact]
    public void NewGameAtHardGeneratesTheLandAndTheLastDefence()
    {
        GameWorld.Build();
        GameWorld.NewGame(Difficulty.Hard);

        Assert.Equal(Difficulty.Hard, GameController.controller.GetDifficulty());
        // Only resource 0 is compared with its starting amount here.
        Assert.Equal(ResourceController.controller.startResourceAmount[0], ResourceController.controller.GetResourceCount()[0]);
        Assert.True(GameWorld.Tile(2, 2).isStartNode);
        Assert.Equal(GameController.controller.buildingNode.transform, GameController.controller.lastDefence.transform.parent);
        Assert.False(GameController.controller.mainMenu.gameObject.activeSelf);
    }

    [Fact]
    public void TappingTheRoadToTheEndTileBuildsThePathAndBringsNightOne()
    {
        GameWorld.Build();
        GameWorld.NewGame(Difficulty.Normal);
        Land far = GameWorld.Tile(-3, 5);

        // Tapping the start tile and then the far tile does not mark the far tile as picked. The
        // road is then laid through LayRoad(1).
        GameWorld.Tap(GameWorld.Tile(2, 2).gameObject);
        GameWorld.Tap(far.gameObject);
        Assert.False(far.picked);
        GameWorld.LayRoad(1);

        // Resource 0 must drop by 3 × 5 = 15 from its starting amount.
        Assert.Equal(ResourceController.controller.startResourceAmount[0] - 3 * 5, ResourceController.controller.GetResourceCount()[0]);
        Assert.NotNull(GameWorld.At(0, 4).GetComponent<PathLand>());
        Assert.True(GameWorld.At(-3, 5).GetComponent<BuildSpot>().active);
        foreach (string name in new[] { "Base 0 level 1", "Base 4 level 1", "Castle", "LightHouse" })
        {
            Assert.NotNull(GameObject.Find(name));
        }
        Assert.Equal(1, GameController.controller.GetDayNumber());
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
        // The battleplan subtitle names the first day and the scout range as "Day 1 - 3 Scout
        // Report".
        Assert.Equal("Day 1 - 3 Scout Report", GameController.controller.battleplan.subTitle.text);
        Assert.True(GameController.controller.IsDataActive());
    }

    [Fact]
    public void TheObservatoryStartsTheDayAndThenTogglesTheSpeedUp()
    {
        GameWorld.StartRun();
        // The test treats the object named "Base 4 level 1" as the observatory.
        GameObject observatory = GameObject.Find("Base 4 level 1");

        GameWorld.StartDay();
        Assert.Equal(TimeOfDay.Day, GameController.controller.GetTime());
        // Half a second into the day, the first tap sets the time scale to speedUpTime. A second
        // tap 1.5 seconds later restores 1, and no panel opens.
        Engine.Run(0.5f);
        GameWorld.Tap(observatory);
        Assert.Equal(GameController.controller.speedUpTime, Time.timeScale);
        Engine.Run(1.5f);
        GameWorld.Tap(observatory);

        Assert.Equal(1f, Time.timeScale);
        Assert.False(MenuController.controller.observatoryPanel.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheDaysMonstersComeOutOfThePortalAndTheNightFollowsTheLastDeath()
    {
        GameWorld.StartRun();
        Vector3 portal = GameObject.Find("Portal").transform.position;

        GameWorld.StartDay();
        // At half the spawn delay no walker may exist yet. The awaited walker must then appear
        // within one unit of the portal.
        Engine.Run(0.5f * GameController.controller.monsterSpawnStartDelay);
        Assert.Null(GameObject.Find("Walker(Clone)"));
        Monster walker = GameWorld.AwaitMonster("Walker");
        Assert.True(Vector3.Distance(portal, walker.transform.position) < 1f);
        Engine.Run(1f);
        // After one more second it must have moved over two units past the portal in z.
        Assert.True(walker.transform.position.z > portal.z + 2f);
        GameWorld.Kill(walker);

        // Killing the day's only awaited walker is expected to bring night and advance the day to
        // 2.
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
        Assert.Equal(2, GameController.controller.GetDayNumber());
    }

    [Fact]
    public void TheEndOfDayNoteShowsTheDaysGainsAndTheUnlockedTowers()
    {
        GameWorld.Prepare();
        Building unlocked = PrefabController.controller.towers[1];
        // Giving tower 1 a level handler that requires level 2 makes it the one unlocked when the
        // day's XP reaches level 2.
        StaticLevelHandler levels = unlocked.gameObject.AddComponent<StaticLevelHandler>();
        levels.upgradeLevelRequirements = new[] { 2 };
        unlocked.levelHandler = levels;
        PrefabController.controller.monsters[GameWorld.WalkerNumber].experienceWorth = 150;
        Engine.Step();
        GameWorld.MuteTutorial();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        // Day 1 starts with the stock of night 1.
        int[] dayStart = (int[])ResourceController.controller.GetResourceCount().Clone();

        GameWorld.SurviveDay();
        EndOfDayNote note = GameWorld.AwaitDayNote();

        Assert.Equal("Day 1 Survived!", note.titleText.text);
        // The expected text puts "+" only before a positive difference: 5 gives "+5", 0 gives "0"
        // and -3 gives "-3".
        for (int i = 0; i < 5; i++)
        {
            int diff = ResourceController.controller.GetResourceCount()[i] - dayStart[i];
            Assert.Equal(diff > 0 ? "+" + diff : diff.ToString(), note.resourcePapers[i].text.text);
        }
        // The wood store's nightly 5.
        Assert.Equal("+5", note.resourcePapers[(int)Resource.Wood].text.text);
        // No monster reached the wall: every star, and the gold star jingle.
        Assert.All(note.successRateImages, star => Assert.True(star.GetBool("Show")));
        Assert.Same(AudioHandler.handler.goldStarJingle.clip, AudioHandler.handler.uiJinglePlayer.clip);
        Assert.Equal("2", note.currentLevelText.text);
        // The expected bar fill is 50 / 200 = 0.25.
        Assert.Equal(50f / 200f, note.xpBar.fillAmount, 3);
        // Only the first unlock slot is shown, with tower 1's circle sprite; the second stays
        // hidden.
        Assert.True(note.unlockedBuildingsElements[0].gameObject.activeSelf);
        Assert.Same(unlocked.buildingCircleImage, note.unlockedBuildingsElements[0].additionalImage.sprite);
        Assert.False(note.unlockedBuildingsElements[1].gameObject.activeSelf);
        // The game stays paused while the note is open. Closing it unpauses, hides the note and
        // shows the resource bar again.
        Assert.True(GameController.controller.paused);
        GameWorld.CloseDayNote();
        Assert.False(GameController.controller.paused);
        Assert.False(note.gameObject.activeSelf);
        Assert.True(MenuController.controller.resourceNode.gameObject.activeSelf);
    }

    [Fact]
    public void TappingThePortalOpensTheBattleplanOfTheComingDays()
    {
        GameWorld.StartRun();

        GameWorld.Tap(GameObject.Find("Portal"));
        Engine.Run(1f);

        BattleplanPanel panel = MenuController.controller.battleplanPanel;
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(1f, MenuController.controller.panelNode.alpha);
        string days = "";
        int waitBadges = 0;
        // Only active entries add their title. Wait badges are counted in every entry's groups,
        // active or not.
        foreach (Transform entry in panel.contentNode.transform)
        {
            days += entry.gameObject.activeSelf ? entry.GetComponent<BattleplanDayEntry>().dayTitle.text + ";" : "";
            foreach (Transform group in entry.GetComponent<BattleplanDayEntry>().contentNode.transform)
            {
                waitBadges += group.GetComponent<BattleplanEntry>().waitTimeNode.activeSelf ? 1 : 0;
            }
        }
        // Three active entries give "Day 1;Day 2;Day 3;" with a trailing separator.
        Assert.Equal("Day 1;Day 2;Day 3;", days);
        // No group of these days waits.
        Assert.Equal(0, waitBadges);
    }

    [Fact]
    public void QuittingReturnsToTheMenuAndASecondGameCanBePlayedAndQuit()
    {
        GameWorld.StartRun();

        // The first pass quits the run that StartRun began, and the second starts and quits a new
        // one. Both passes must clear the castle, the observatory and the far tile.
        for (int game = 0; game < 2; game++)
        {
            if (game == 1)
            {
                GameWorld.NewGame(Difficulty.Normal);
                GameWorld.LayRoad();
                Assert.Equal(1, GameController.controller.GetDayNumber());
                Assert.True(GameController.controller.IsDataActive());
            }
            GameWorld.Quit();

            Assert.True(GameController.controller.mainMenu.newGameButton.gameObject.activeInHierarchy);
            Assert.Null(GameObject.Find("Castle"));
            Assert.Null(GameObject.Find("Base 4 level 1"));
            Assert.Null(GameWorld.At(-3, 5));
        }
    }

    [Fact]
    public void AMonsterAtThePathsEndEndsTheGameAndAcceptingReturnsToTheMenu()
    {
        GameWorld.Prepare();
        // Stronger than the last defence: it breaks the wall and walks on.
        PrefabController.controller.monsters[GameWorld.WalkerNumber].resourceHandler.maxResources = new MonsterResourceAmount(60, 0, 0);
        Engine.Step();
        GameWorld.MuteTutorial();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();

        GameWorld.StartDay();
        StatisticsPanel statistics = MenuController.controller.statistcsPanel;
        // The loop polls up to 60 × 0.25 = 15 seconds and stops as soon as the accept button
        // shows.
        for (int waited = 0; waited < 60 && !statistics.acceptButton.gameObject.activeInHierarchy; waited++)
        {
            Engine.Run(0.25f);
        }

        Assert.False(GameController.controller.IsDataActive());
        // The == null check passes once Unity has destroyed the last defence.
        Assert.True(GameController.controller.lastDefence == null);
        Assert.Equal("Game Over", statistics.title.text);
        Assert.Equal("1", statistics.daysSurvived.text);
        statistics.acceptButton.onClick.Invoke();
        Engine.Run(1f);
        Assert.True(GameController.controller.mainMenu.newGameButton.gameObject.activeInHierarchy);
        Assert.Null(GameObject.Find("Walker(Clone)"));
    }

    [Fact]
    public void ClearingTheLastDayCompletesTheGame()
    {
        GameWorld.Build();
        GameWorld.NewGame(Difficulty.Hard);
        GameWorld.LayRoad();
        Achievement completion = Array.Find(StatisticsController.controller.achievements, a => a.type == AchievementType.GameCompletion);

        // This survives attackWaves.Count - 2 days, so a count of 5 survives days 1 to 3. The
        // while loop below then kills the walkers until the run ends.
        for (int day = 1; day < GameController.controller.attackWaves.Count - 1; day++)
        {
            GameWorld.SurviveDay();
            GameWorld.CloseDayNote();
        }
        Assert.False(completion.completed);
        while (GameController.controller.IsDataActive())
        {
            GameWorld.Kill(GameWorld.AwaitMonster("Walker"));
        }

        Assert.True(completion.completed);
        // The wall took no damage.
        Assert.True(Array.Find(StatisticsController.controller.achievements, a => a.type == AchievementType.LastDefence).completed);
        // Three seconds pass before the panel title is read.
        Engine.Run(3f);
        Assert.Equal("Game Completed", MenuController.controller.statistcsPanel.title.text);
        // Unity names instances after their prefab with the suffix "(Clone)", and that name is
        // used to look up the farmhouse.
        string farmHouse = PrefabController.controller.farmHouseBuildingPrefab.name + "(Clone)";
        Assert.NotNull(GameObject.Find(farmHouse));

        // Accepting ends the run: the buildings shown at its end go with it.
        Assert.True(GameWorld.Press(MenuController.controller.statistcsPanel.acceptButton));
        Engine.Run(1f);
        Assert.Null(GameObject.Find(farmHouse));
        Assert.Null(GameObject.Find(PrefabController.controller.foodStorageBuildingPrefab.name + "(Clone)"));
    }
}
