/*
 * Follows the tutorial bubble of a new game. The first message shows while the resource bar stays
 * hidden. One tap completes the text, and a second tap dismisses it, restoring input and the
 * resource bar. A muted tutorial shows no bubble, even when a build spot is tapped. A message
 * requested while the bubble is open is revealed on its own, and the tap prompt stays hidden until
 * its text is complete.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J25: the tutorial bubbles of a new game.
/// </summary>
public class TutorialTests : EngineTest
{
    [Fact]
    public void ANewGameShowsTheFirstMessageAndATapMovesOnAndRunsItsPrompt()
    {
        MenuWorld.Start();
        MenuWorld.NewGame();
        Engine.Run(1f);
        TutorialTextHandler bubble = MenuWorld.Bubble();
        Assert.True(bubble.gameObject.activeInHierarchy);
        Assert.Equal(StatisticsController.controller.tutorial.tutorial[0].message, bubble.text.text);
        // The resource bar stays hidden while the first message is up and is shown at full alpha
        // once the message has been read.
        Assert.False(MenuController.controller.resourceNode.gameObject.activeSelf);

        // The first tap shows the whole text, the second reads it.
        MenuWorld.Tap(bubble);
        Assert.True(bubble.gameObject.activeSelf);
        // A click indicator at full alpha means the text is complete and the bubble now waits for
        // the reading tap.
        Assert.Equal(1f, bubble.clickIndicator.alpha);
        MenuWorld.Tap(bubble);
        Engine.Run(1f);

        Assert.False(bubble.gameObject.activeSelf);
        Assert.False(GameController.controller.inputDisabled);
        Assert.Equal(1f, MenuController.controller.resourceNode.alpha);
        Assert.True(StatisticsController.controller.tutorial.FirstTutorialMessageHasBeenShown());
    }

    [Fact]
    public void AMutedTutorialShowsNothing()
    {
        MenuWorld.Start();
        SettingsController.controller.tutorialMuteButtonMainMenu.onClick.Invoke();
        MenuWorld.NewGame();
        Engine.Run(1f);

        Assert.Null(MenuWorld.Bubble());
        Assert.Equal(1f, MenuController.controller.resourceNode.alpha);
        GameWorld.LayRoad();
        GameWorld.Tap(GameWorld.Spot(1, 3).gameObject);
        Engine.Run(1f);
        TutorialTextHandler bubble = MenuWorld.Bubble();
        // With the tutorial muted, the bubble may never have been created, so either a null bubble
        // or an inactive one passes.
        Assert.True(bubble == null || !bubble.gameObject.activeSelf);
    }

    [Fact]
    public void AMessageShownDuringAnotherRevealIsRevealedAlone()
    {
        MenuWorld.Start();
        MenuWorld.NewGame();
        Engine.Run(8f);
        TutorialTextHandler bubble = MenuWorld.Bubble();

        StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.BuildSpotSelection);
        Engine.Run(0.5f);

        // Still revealing: no tap prompt yet, and a tap only completes the text.
        Assert.Equal(0f, bubble.clickIndicator.alpha);
        MenuWorld.Tap(bubble);
        Assert.True(bubble.gameObject.activeSelf);
        // Only the BuildSpotSelection message is shown, with no text carried over from the earlier
        // message.
        Assert.Equal("About BuildSpotSelection.", bubble.text.text);
    }
}
