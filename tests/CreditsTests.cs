/*
 * Builds the start scene and waits three seconds for the main menu. It presses the credits button,
 * finds the credits displayer among the menu's siblings, and checks that the menu is hidden and
 * the texts are shown. Pressing close must then destroy the displayer and bring the menu back.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J26: the credits from the main menu.
/// </summary>
public class CreditsTests : EngineTest
{
    [Fact]
    public void TheCreditsButtonShowsTheCreditsAndClosingReturnsToTheMenu()
    {
        StartScene.Build();
        Engine.Run(3f);
        MainMenu menu = GameController.controller.mainMenu;

        menu.creditsButton.onClick.Invoke();
        Engine.Run(1f);
        CreditsDisplayer credits = null;
        // The displayer is looked up among the menu parent's children, and the last child that has
        // one is kept.
        foreach (Transform child in menu.transform.parent)
        {
            credits = child.GetComponent<CreditsDisplayer>() ?? credits;
        }
        Assert.False(menu.gameObject.activeSelf);
        Assert.Contains(menu.creditsPrefab.notes, credits.creditsText.text);
        // Program.Screen returns the visible screen as text, so the website is checked there, not
        // in a single component.
        Assert.Contains(menu.creditsPrefab.website, Program.Screen());

        credits.closeButton.onClick.Invoke();
        Engine.Run(1f);

        // The == null check passes once Unity has destroyed the displayer.
        Assert.True(credits == null);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Contains("newGameButton [button]", Program.Screen());
    }
}
