using UnityEngine;
using UnityStub;

/// <summary>
/// The game world, with the tutorial on, run to the main menu.
/// </summary>
public static class MenuWorld
{
    public static void Start()
    {
        GameWorld.Build(tutorial: true);
        Engine.Run(3f);
    }

    // The main menu's New Game, then the first difficulty card.
    public static void NewGame()
    {
        MainMenu menu = GameController.controller.mainMenu;
        menu.newGameButton.onClick.Invoke();
        Engine.Run(2f);
        menu.difficultySelectionNode.transform.GetChild(0).GetComponent<DifficultySelection>().button.onClick.Invoke();
        Engine.Step();
    }

    // The tutorial bubble, made under the canvas at its first message.
    public static TutorialTextHandler Bubble()
    {
        foreach (Transform child in CanvasController.controller.transform)
        {
            if (child.GetComponent<TutorialTextHandler>() != null)
            {
                return child.GetComponent<TutorialTextHandler>();
            }
        }
        return null;
    }

    // A finger down and up on the tutorial bubble.
    public static void Tap(TutorialTextHandler bubble)
    {
        bubble.OnPointerDown(null);
        bubble.OnPointerUp(null);
        Engine.Step();
    }
}
