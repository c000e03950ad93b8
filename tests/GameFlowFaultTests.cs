using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// Faults found on the way through a run: a second game's road after the first used up its turns,
/// and the XP pool once the last level is reached.
/// </summary>
public class GameFlowFaultTests : EngineTest
{
    [Fact]
    public void ASecondGameCanTurnItsRoadAfterTheFirstUsedUpItsTurns()
    {
        GameWorld.Build();
        // After three turns the gold left can't pay for a fourth.
        GameController.controller.landscape.turnPrice = new[] { new ResourceAmount(Resource.Gold, 30) };
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        Assert.Equal(1, GameController.controller.GetDayNumber());
        GameWorld.Quit();

        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();

        Assert.Equal(1, GameController.controller.GetDayNumber());
        Assert.True(GameController.controller.IsDataActive());
    }

    [Fact]
    public void AtTheLastLevelEachDaysXPIsCountedOnce()
    {
        GameWorld.Prepare();
        // Level 2 is the last; the first day's walker reaches it.
        GameController.controller.xpPerLevel = new[] { 100 };
        PrefabController.controller.monsters[GameWorld.WalkerNumber].experienceWorth = 150;
        Engine.Step();
        GameWorld.MuteTutorial();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();

        GameWorld.SurviveDay();
        GameWorld.CloseDayNote();
        Assert.Equal(2, GameController.controller.GetCurrentLevel());
        GameWorld.SurviveDay();
        GameWorld.CloseDayNote();
        Assert.Equal(50 + 2 * 150, GameController.controller.GetCurrentXP());
        while (GameController.controller.IsDataActive())
        {
            GameWorld.Kill(GameWorld.AwaitMonster("Walker"));
        }

        Assert.Equal(50 + 2 * 150 + 3 * 150, GameController.controller.GetCurrentXP());
    }
}
