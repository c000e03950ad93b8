/*
 * Presses the paired sound and tutorial buttons of the main menu and the in-game menu. Either
 * button of a pair flips the one shared setting and swaps the icon on both buttons. The test then
 * quits, rebuilds the start scene and checks that the muted sound and the disabled tutorial came
 * back.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J24: the sound and tutorial buttons of the main menu and the game.
/// </summary>
public class SettingsTests : EngineTest
{
    [Fact]
    public void EachButtonTogglesAndSwapsItsIconAndTheChoiceOutlivesARestart()
    {
        StartScene.Build();
        Engine.Run(1f);
        SettingsController settings = SettingsController.controller;
        PrefabController icons = PrefabController.controller;

        settings.soundMuteButtonMainMenu.onClick.Invoke();
        Assert.Equal(0f, AudioListener.volume);
        // The main-menu press also changed the in-game button's sprite, so both icons follow one
        // setting.
        Assert.Same(icons.iconSoundMute, settings.soundMuteButtonInGameMenu.image.sprite);
        settings.soundMuteButtonInGameMenu.onClick.Invoke();
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(icons.iconSound, settings.soundMuteButtonMainMenu.image.sprite);
        settings.tutorialMuteButtonInGameMenu.onClick.Invoke();
        Assert.False(settings.TutorialEnabled());
        Assert.Same(icons.iconTutorialMute, settings.tutorialMuteButtonMainMenu.image.sprite);
        settings.tutorialMuteButtonMainMenu.onClick.Invoke();
        Assert.True(settings.TutorialEnabled());
        Assert.Same(icons.iconTutorial, settings.tutorialMuteButtonInGameMenu.image.sprite);
        // These presses leave sound muted and the tutorial off, the opposite of the state just
        // restored, so the rebuilt scene can only show them if they were saved.
        settings.soundMuteButtonMainMenu.onClick.Invoke();
        settings.tutorialMuteButtonMainMenu.onClick.Invoke();
        // The quit is sent before the clear, and the checks after the rebuild rely on the choices
        // being stored by that point.
        Engine.SendApplicationQuit();

        Engine.Clear();
        StartScene.Build();
        Engine.Run(1f);

        Assert.Equal(0f, AudioListener.volume);
        Assert.False(SettingsController.controller.TutorialEnabled());
        Assert.Same(PrefabController.controller.iconSoundMute, SettingsController.controller.soundMuteButtonMainMenu.image.sprite);
        Assert.Same(PrefabController.controller.iconTutorialMute, SettingsController.controller.tutorialMuteButtonInGameMenu.image.sprite);
    }
}
