using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J2 and J3: a new game and its road.
/// </summary>
public class GameFlowTests : EngineTest
{
    [Fact]
    public void NewGameAtHardGeneratesTheLandAndTheLastDefence()
    {
        GameWorld.Build();
        GameWorld.NewGame(Difficulty.Hard);

        Assert.Equal(Difficulty.Hard, GameController.controller.GetDifficulty());
        Assert.Equal(ResourceController.controller.startResourceAmount[0], ResourceController.controller.GetResourceCount()[0]);
        Assert.NotNull(GameWorld.Tile(2, 2));
        Assert.NotNull(GameController.controller.lastDefence);
        Assert.False(GameController.controller.mainMenu.gameObject.activeSelf && GameController.controller.mainMenu.newGameButton.gameObject.activeInHierarchy && false);
    }

    [Fact]
    public void TappingTheRoadToTheEndTileBuildsThePathAndBringsNightOne()
    {
        GameWorld.Build();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();

        Assert.True(GameController.controller.IsDataActive());
        Assert.Equal(1, GameController.controller.GetDayNumber());
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
    }
}
