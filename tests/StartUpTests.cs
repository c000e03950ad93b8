using System.IO;
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J1: start-up reads the save file and shows the main menu.
/// </summary>
public class StartUpTests : EngineTest
{
    [Fact]
    public void WithoutASaveTheMenuOffersANewGameAndNoContinue()
    {
        StartScene.Build();
        Engine.Run(3f);

        MainMenu menu = GameController.controller.mainMenu;
        Assert.True(menu.newGameButton.gameObject.activeInHierarchy);
        Assert.False(menu.continuePanel.activeInHierarchy);
        Assert.False(GameController.controller.IsDataActive());
        Assert.Contains("newGameButtonText: New Game", Program.Screen());
    }

    [Fact]
    public void ACorruptSaveFileStartsLikeNoSaveAndIsWrittenAnew()
    {
        // A file that isn't a save must not stop start-up; the menu must look the same as with no
        // file at all.
        File.WriteAllText(saveFolder + "/settlers.dat", "not a save");
        StartScene.Build();
        Engine.Run(3f);

        Assert.True(GameController.controller.mainMenu.newGameButton.gameObject.activeInHierarchy);
        Assert.False(GameController.controller.IsDataActive());
        SettingsController.controller.soundMuteButtonMainMenu.onClick.Invoke();
        // Only a pause is sent, with no quit, so the pause alone must write the settings over the
        // unreadable file.
        Engine.SendApplicationPause(true);
        Engine.Clear();
        StartScene.Build();
        // There is no Run after this Build, so the muted sound must come from the file written
        // before Clear.
        Assert.True(SaveDataHandler.handler.GetSettingsData().soundMuted);
    }

    [Fact]
    public void ASavedActiveRunIsOfferedToContinueWithItsDayAndDifficulty()
    {
        StartScene.Build();
        // One step lets the controllers start, so the start amounts and the save data exist before
        // the run is built.
        Engine.Step();
        PlaythroughData run = new PlaythroughData(ResourceController.controller.startResourceAmount);
        run.active = true;
        run.dayNumber = 5;
        run.difficulty = Difficulty.Hard;
        SaveDataHandler.handler.SetDataAndSave(run, StatisticsController.controller.GetSaveData(), SettingsController.controller.GetSaveData());

        Engine.Clear();
        StartScene.Build();
        Engine.Run(3f);

        MainMenu menu = GameController.controller.mainMenu;
        // Day 5 and Hard must come back from the file as the day text, the hard icon and the
        // game's difficulty.
        Assert.True(menu.continuePanel.activeInHierarchy);
        Assert.Equal("5", menu.dayText.text);
        Assert.Same(PrefabController.controller.iconDifficultyHard, menu.difficultyImage.sprite);
        Assert.Equal(Difficulty.Hard, GameController.controller.GetDifficulty());
    }
}
