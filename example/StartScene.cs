using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStub;

/// <summary>
/// What the game's scene holds at start-up, built in code: the objects that GameController finds by
/// name, the camera, the canvas and the singletons, with plain inspector values and blank art.
/// Everything is built under an inactive root and woken at once, as a loading scene is.
/// </summary>
public static class StartScene
{
    public static GameObject Build()
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);

        // The camera looks straight down on the land.
        GameObject cameraObject = World(root, "Main Camera", new Vector3(0, 30, 8));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.eulerAngles = new Vector3(90, 0, 0);
        cameraObject.AddComponent<Camera>().orthographicSize = 10;
        World(root, "BaseBuildings", Vector3.zero);
        GameObject portal = World(root, "Portal", new Vector3(0, 0, 30));
        portal.tag = "Portal";
        portal.AddComponent<SphereCollider>();
        MonsterSpawner spawner = portal.AddComponent<MonsterSpawner>();
        spawner.monsterSpawnInformationObject = TimerPrefab("SpawnTimer");
        singletons.Add(spawner);
        World(root, "NightJitter", Vector3.zero).AddComponent<ParticleSystem>();
        new GameObject("EventSystem").AddComponent<EventSystem>().transform.SetParent(root.transform);

        GameObject canvas = Placeholders.Child(root, "Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);

        GameController game = Singleton<GameController>(root);
        game.speedUpTime = 2f;
        game.difficultyMultipliers = new[] { 1f, 1.5f, 2f };
        game.buildingSellDailyValueDropOff = 0.9f;
        game.monsterSpawnStartDelay = 1f;
        game.xpPerLevel = new[] { 100, 200, 400, 800 };
        Singleton<SaveDataHandler>(root);
        StatisticsController statistics = Singleton<StatisticsController>(root);
        statistics.numberOfDays = 3;
        statistics.successRateThresholds = new[] { 0.5f, 0.8f, 1f };
        System.Array types = System.Enum.GetValues(typeof(AchievementType));
        statistics.achievements = new Achievement[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            AchievementType type = (AchievementType)types.GetValue(i);
            statistics.achievements[i] = new Achievement { title = type.ToString(), description = "Earn " + type + ".", id = "achievement." + type, number = i, type = type, valueForCompletion = 1, image = new Sprite(), imageBlack = new Sprite() };
        }
        statistics.tutorial = Placeholders.Child(statistics.gameObject, "Tutorial").AddComponent<Tutorial>();
        singletons.Add(statistics.tutorial);
        statistics.tutorial.tutorial = new[]
        {
            Message("Welcome, settler! Tap the tiles from the portal to lay the monsters' road.", 0, TutorialPrompt.None),
            Message("Your settlement stands at the end of the road.", 0, TutorialPrompt.BaseInstantiation),
            Message("Night has fallen. Tap the observatory to start the day.", 1, TutorialPrompt.ResourceBarShow),
        };
        statistics.tutorial.nonLinearTutorial = new TutorialMessageChain[System.Enum.GetValues(typeof(NonLinearTutorialType)).Length];
        for (int i = 0; i < statistics.tutorial.nonLinearTutorial.Length; i++)
        {
            NonLinearTutorialType type = (NonLinearTutorialType)i;
            TutorialMessage[] messages = type == NonLinearTutorialType.None ? new TutorialMessage[0] : new[] { Message("About " + type + ".", type == NonLinearTutorialType.LevelBased ? 2 : 0, TutorialPrompt.None) };
            statistics.tutorial.nonLinearTutorial[i] = new TutorialMessageChain { title = type.ToString(), messages = messages };
        }
        Singleton<SettingsController>(root);
        PrefabController prefabs = Singleton<PrefabController>(root);
        // Placeholder prefabs for every tower and monster number that the game counts.
        prefabs.towers = new Building[PrefabController.differentTowersCount];
        for (int i = 0; i < prefabs.towers.Length; i++)
        {
            prefabs.towers[i] = Engine.CreatePrefab("Tower " + i).AddComponent<Building>();
            prefabs.towers[i].title = "Tower " + i;
            prefabs.towers[i].buildingNumber = i;
        }
        prefabs.monsters = new Monster[PrefabController.differentMonstersCount];
        for (int i = 0; i < prefabs.monsters.Length; i++)
        {
            prefabs.monsters[i] = Engine.CreatePrefab("Monster " + i).AddComponent<Monster>();
            prefabs.monsters[i].title = "Monster " + i;
            prefabs.monsters[i].monsterNumber = i;
        }
        prefabs.buildings = new BuildingLevels[0];
        prefabs.towerFoundations = new GameObject[0];
        prefabs.buildSpotNature = new GameObject[0];
        prefabs.pathLands = new PathLands[0];
        ResourceController resources = Singleton<ResourceController>(root);
        resources.startResourceAmount = new[] { 100, 50, 50, 20, 0, 0 };
        resources.maxGold = 1000;
        resources.extraStartResourceAmount = new ResourceAmount[5];
        for (int i = 0; i < resources.extraStartResourceAmount.Length; i++)
        {
            resources.extraStartResourceAmount[i] = new ResourceAmount((Resource)i, i == 0 ? 0 : 10);
        }
        MenuController menu = Singleton<MenuController>(canvas);
        CanvasController canvasController = canvas.AddComponent<CanvasController>();
        canvasController.orthographicWidth = 20;
        canvasController.worldWidth = 30;
        AudioHandler audio = Singleton<AudioHandler>(root);
        audio.audioSourcePool = new MultipleAudioSourceSetup { count = 4 };
        audio.monsterSourcePool = new MultipleAudioSourceSetup { count = 4 };
        AssetPoolHandler pool = Singleton<AssetPoolHandler>(root);
        pool.visualResourceDiffCount = 4;
        pool.towerRangeCount = 2;
        pool.buildspotAdditionCount = 2;
        pool.towerBuffMarkerCount = 2;
        System.Array effects = System.Enum.GetValues(typeof(ParticleSystemAssetType));
        pool.particleSystemAssetDefinitions = new ParticleSystemAsset[effects.Length];
        for (int i = 0; i < effects.Length; i++)
        {
            ParticleEffect effect = Engine.CreatePrefab(effects.GetValue(i) + "Effect", typeof(ParticleSystem)).AddComponent<ParticleEffect>();
            effect.systems = new[] { effect.GetComponent<ParticleSystem>() };
            singletons.Add(effect);
            pool.particleSystemAssetDefinitions[i] = new ParticleSystemAsset { type = (ParticleSystemAssetType)effects.GetValue(i), prefab = effect, count = 2 };
        }
        Singleton<CameraShaker>(cameraObject);
        Singleton<SocialPlatformHandler>(root);
        game.dayNightCycler = Singleton<DayNightCycle>(root);
        game.landscape = Singleton<Landscape>(root);
        game.gameControls = Singleton<GameControlsController>(cameraObject);
        game.gameControls.layerMask = ~0;
        game.gameControls.xBoundary = new Boundary(-30, 30);
        game.gameControls.zBoundary = new Boundary(-30, 30);
        game.gameControls.zoomBoundary = new Boundary(3, 20);
        game.gameControls.xDragSpeed = 10;
        game.gameControls.yDragSpeed = 10;
        statistics.tutorial.cameraController = game.gameControls;
        game.mainMenu = Singleton<MainMenu>(canvas);
        game.mainMenu.gameObject.AddComponent<CanvasGroup>();

        // The panels that both controllers hold are one and the same.
        Placeholders.Fill(menu);
        game.battleplan = menu.battleplanPanel;
        game.battleplan.numberOfDayEntries = 3;
        foreach (Panel panel in new Panel[] { menu.towerBuilder, menu.natureRemovalPanel, menu.buildingPanel, menu.statistcsPanel, menu.battleplanPanel,
            menu.lastDefencePanel, menu.observatoryPanel, menu.inGameMenuPanel })
        {
            panel.transform.SetParent(menu.hiddenNode.transform, false);
        }
        foreach (MonoBehaviour behaviour in singletons)
        {
            Placeholders.Fill(behaviour);
        }
        foreach (MonoBehaviour prefab in prefabs.towers)
        {
            Placeholders.Fill(prefab);
        }
        foreach (MonoBehaviour prefab in prefabs.monsters)
        {
            Placeholders.Fill(prefab);
        }
        Placeholders.Fill(canvasController);
        singletons.Clear();
        // The end-of-day note counts the five resources other than food, fills the XP bar at an even
        // two levels a second and shows up to five new buildings.
        game.dailyNote.resourcePapers = new List<PaperWithImage>(game.dailyNote.resourcePapers).GetRange(0, 5).ToArray();
        game.dailyNote.levelBarAnimationSpeed = 2f;
        game.dailyNote.animationSpeedMultiplier = new AnimationCurve();
        game.dailyNote.animationSpeedMultiplier.AddKey(0f, 1f);
        game.dailyNote.animationSpeedMultiplier.AddKey(1f, 1f);
        game.dailyNote.maxNumberOfVisibleNewBuildings = 5;
        // Icons of the building levels (extra upgrades, then levels 1 to 5) and of 0 to 3 stars.
        prefabs.iconBuildingLevels = Sprites(9);
        prefabs.iconStars = Sprites(4);

        // The continue panel holds the saved run's button and status.
        MainMenu mainMenu = game.mainMenu;
        foreach (Component part in new Component[] { mainMenu.continueButton, mainMenu.dayText, mainMenu.timeOfDayImage, mainMenu.difficultyImage })
        {
            part.transform.SetParent(mainMenu.continuePanel.transform, false);
        }
        mainMenu.continuePanel.transform.SetParent(mainMenu.continueCanvasGroup.transform, false);

        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// A world-space timer: an image whose first child is the filling bar.
    /// </summary>
    public static Image TimerPrefab(string name)
    {
        Image timer = Engine.CreatePrefab(name, typeof(RectTransform)).AddComponent<Image>();
        Placeholders.Child(timer.gameObject, "Bar").AddComponent<Image>();
        return timer;
    }

    private static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite();
        }
        return sprites;
    }

    private static TutorialMessage Message(string text, int triggerValue, TutorialPrompt prompt)
    {
        return new TutorialMessage { title = "Tutorial", message = text, triggerValue = triggerValue, prompt = prompt, focusSetup = new FocusSetup() };
    }

    private static GameObject World(GameObject root, string name, Vector3 position)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(root.transform, false);
        gameObject.transform.position = position;
        return gameObject;
    }

    private static readonly List<MonoBehaviour> singletons = new List<MonoBehaviour>();

    private static T Singleton<T>(GameObject parent) where T : MonoBehaviour
    {
        T made = Placeholders.Child(parent, typeof(T).Name).AddComponent<T>();
        singletons.Add(made);
        return made;
    }
}
