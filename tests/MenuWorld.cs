using UnityEngine;
using UnityStub;

/// <summary>
/// The start-up scene run to the main menu, with the few inspector values a new game reads (a
/// small landscape, the extra start resources, a last defence outside the monster pool).
/// </summary>
public static class MenuWorld
{
    public static void Start()
    {
        StartScene.Build();
        ResourceController.controller.extraStartResourceAmount = new[] { new ResourceAmount(Resource.Gold, 0), new ResourceAmount(Resource.Wood, 10),
            new ResourceAmount(Resource.Stone, 10), new ResourceAmount(Resource.Metal, 5), new ResourceAmount(Resource.Magic, 5) };
        Landscape landscape = GameController.controller.landscape;
        landscape.setupVariables.xDirectionMaxLand = 3;
        landscape.setupVariables.yDirectionMaxLand = 3;
        landscape.setupVariables.landModels = new[] { Engine.CreatePrefab("Land model") };
        landscape.landPrefab.gameObject.AddComponent<Renderer>();
        landscape.landPrefab.gameObject.AddComponent<MeshFilter>();
        PrefabController.controller.lastDefence.resource.useResourceRepresentatorFromPool = false;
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
