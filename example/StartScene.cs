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
        // The rating is the highest index whose threshold is at or above the share of monsters that
        // reached the wall.
        statistics.successRateThresholds = new[] { 1f, 0.8f, 0.5f };
        System.Array types = System.Enum.GetValues(typeof(AchievementType));
        statistics.achievements = new Achievement[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            AchievementType type = (AchievementType)types.GetValue(i);
            statistics.achievements[i] = new Achievement { title = type.ToString(), description = "Earn " + type + ".", id = "achievement." + type, number = i, type = type, valueForCompletion = 1, image = new Sprite(), imageBlack = new Sprite() };
            // A completed run's last defence flag is 0 for a wall that took no damage.
            if (type == AchievementType.LastDefence)
            {
                statistics.achievements[i].valueForCompletion = 0;
                statistics.achievements[i].exactValueForCompletion = true;
            }
        }
        statistics.tutorial = Placeholders.Child(statistics.gameObject, "Tutorial").AddComponent<Tutorial>();
        singletons.Add(statistics.tutorial);
        statistics.tutorial.tutorial = new[]
        {
            Message("Welcome, settler! Tap the tiles from the portal to lay the monsters' road.", 0, TutorialPrompt.ResourceBarShow),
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
        SettingsController settings = Singleton<SettingsController>(root);
        PrefabController prefabs = Singleton<PrefabController>(root);
        prefabs.rangeAsTextMultiplier = 1f;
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
        // Icons of the building levels (extra upgrades, then levels 1 to 5) and of 0 to 3 stars.
        prefabs.iconBuildingLevels = Sprites(9);
        prefabs.iconStars = Sprites(4);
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
            effect.colorSetups = new[]
            {
                new ParticleEffectColorSetup { title = "White", startColor = new[] { Color.white }, colorOverLifetime = new Gradient[0] },
                new ParticleEffectColorSetup { title = "Red", startColor = new[] { new Color(1, 0, 0, 1) }, colorOverLifetime = new Gradient[0] },
            };
            singletons.Add(effect);
            pool.particleSystemAssetDefinitions[i] = new ParticleSystemAsset { type = (ParticleSystemAssetType)effects.GetValue(i), prefab = effect, count = 2 };
        }
        // Buildings explode in a red colour setup 0 or a blue setup 1; the effect's own start colour is white.
        pool.particleSystemAssetDefinitions[(int)ParticleSystemAssetType.Explosion].prefab.colorSetups = new[]
        {
            new ParticleEffectColorSetup { title = "Red", startColor = new[] { new Color(1, 0, 0, 1) }, colorOverLifetime = new Gradient[0] },
            new ParticleEffectColorSetup { title = "Blue", startColor = new[] { new Color(0, 0, 1, 1) }, colorOverLifetime = new Gradient[0] },
        };
        Singleton<CameraShaker>(cameraObject);
        statistics.socialPlatformHandler = Singleton<SocialPlatformHandler>(root);
        game.dayNightCycler = Singleton<DayNightCycle>(root);
        game.landscape = Singleton<Landscape>(root);
        // The controls move the camera's own transform, so they sit on the camera object.
        game.gameControls = cameraObject.AddComponent<GameControlsController>();
        singletons.Add(game.gameControls);
        // Taps hit every layer but Ignore Raycast (2), where the towers' range spheres lie.
        game.gameControls.layerMask = ~(1 << 2);
        game.gameControls.xBoundary = new Boundary(-30, 30);
        game.gameControls.zBoundary = new Boundary(-30, 30);
        game.gameControls.zoomBoundary = new Boundary(3, 20);
        game.gameControls.xDragSpeed = 10;
        game.gameControls.yDragSpeed = 10;
        // A flick coasts on and slows down, two fingers zoom, and a press held half a second marks a tower.
        game.gameControls.momentumMultiplier = new Vector2(60, 60);
        game.gameControls.momentumFalloffMultiplier = new Vector2(1, 1);
        game.gameControls.mobileZoomMultiplier = 0.05f;
        game.gameControls.lightSelectionThreshold = 0.5f;
        statistics.tutorial.cameraController = game.gameControls;
        Placeholders.Fill(statistics.tutorial);
        game.mainMenu = Singleton<MainMenu>(canvas);
        game.mainMenu.gameObject.AddComponent<CanvasGroup>();

        // The panels that both controllers hold are one and the same.
        // The battleplan shows three days ahead.
        menu.battleplanPanel = Placeholders.Child(menu.gameObject, "battleplanPanel").AddComponent<BattleplanPanel>();
        menu.battleplanPanel.numberOfDayEntries = 3;
        Placeholders.Fill(menu.battleplanPanel);
        Placeholders.Fill(menu);
        Shop(menu.towerBuilder);
        game.battleplan = menu.battleplanPanel;
        foreach (Panel panel in new Panel[] { menu.towerBuilder, menu.natureRemovalPanel, menu.buildingPanel, menu.statistcsPanel, menu.battleplanPanel,
            menu.lastDefencePanel, menu.observatoryPanel, menu.inGameMenuPanel })
        {
            panel.transform.SetParent(menu.hiddenNode.transform, false);
        }
        // The sound and tutorial buttons sit in the main menu and in the in-game menu.
        Placeholders.Fill(settings);
        settings.soundMuteButtonMainMenu.transform.SetParent(game.mainMenu.transform, false);
        settings.tutorialMuteButtonMainMenu.transform.SetParent(game.mainMenu.transform, false);
        game.mainMenu.tutorialButton = settings.tutorialMuteButtonMainMenu.gameObject;
        settings.soundMuteButtonInGameMenu.transform.SetParent(menu.inGameMenuPanel.transform, false);
        settings.tutorialMuteButtonInGameMenu.transform.SetParent(menu.inGameMenuPanel.transform, false);
        menu.inGameMenuPanel.soundButton = settings.soundMuteButtonInGameMenu;
        menu.inGameMenuPanel.soundButtonImage = settings.soundMuteButtonInGameMenu.image;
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
        Sky(game.dayNightCycler, audio);
        menu.statistcsPanel.maxResourceCount = 99999;
        menu.statistcsPanel.maxMonsterAndTowerCount = 999;
        canvasController.achievementPopUpHandler.achievementMultiplePopUpDelay = 0.5f;
        canvasController.achievementPopUpHandler.clearDelay = 2f;
        // The bubble's tap prompt fades in once a message is fully shown; the bubble shows only when asked.
        statistics.tutorial.tutorialTextHandlerPrefab.clickIndicator.alpha = 0f;
        statistics.tutorial.tutorialTextHandlerPrefab.gameObject.SetActive(false);
        // The range ring pulses while shown and fades out when released.
        AlphaOverTime ring = pool.towerRangePrefab.GetComponent<AlphaOverTime>();
        ring.minAlpha = 0.2f;
        ring.maxAlpha = 0.5f;
        ring.alphaChangeSpeed = 1f;
        // A battleplan entry shows its wait badge only for a group that waits.
        menu.battleplanPanel.battleplanDayEntryPrefab.battleplanEntry.waitTimeNode.SetActive(false);
        // A monster's armour and shield bars each sit in a group that is hidden when it has none.
        MonsterResourceRepresentation bars = pool.monsterResourceRepresentationPrefab;
        foreach (Image bar in new[] { bars.armorImage, bars.shieldImage })
        {
            bar.transform.SetParent(Placeholders.Child(bars.gameObject, bar.name + "Group").transform, false);
        }
        // The effect panel is shown only for monsters with an effect.
        bars.monsterEffectRepresentation.gameObject.SetActive(false);
        singletons.Clear();
        RunValues(game, menu, audio);
        // A star for each success rate threshold.
        Trim(ref game.dailyNote.successRateImages, statistics.successRateThresholds.Length);
        // The buildings shown again at a completed game's end go with the run.
        prefabs.farmHouseBuildingPrefab.AddComponent<DestroyOnReset>();
        prefabs.foodStorageBuildingPrefab.AddComponent<DestroyOnReset>();

        // The continue panel holds the saved run's button and status.
        MainMenu mainMenu = game.mainMenu;
        foreach (Component part in new Component[] { mainMenu.continueButton, mainMenu.dayText, mainMenu.timeOfDayImage, mainMenu.difficultyImage })
        {
            part.transform.SetParent(mainMenu.continuePanel.transform, false);
        }
        mainMenu.continuePanel.transform.SetParent(mainMenu.continueCanvasGroup.transform, false);
        mainMenu.newGameButtonText.text = "New Game";
        mainMenu.creditsPrefab.scrollDuration = 60f;
        mainMenu.creditsPrefab.notes = "Made with care by the settlers' team.";
        mainMenu.creditsPrefab.website = "settlers.example";

        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// What a run's days, notes and ends read from the scene: the battleplan's days ahead, the
    /// end-of-day note's papers and pace, the last defence panel's prices, the end-of-game camera
    /// pans, the monsters' sounds and the thunder.
    /// </summary>
    private static void RunValues(GameController game, MenuController menu, AudioHandler audio)
    {
        // A paper for each resource with a daily diff: all but food.
        Trim(ref game.dailyNote.resourcePapers, 5);
        game.dailyNote.textShowMaxSteps = 5;
        game.dailyNote.textShowDeltaDuration = 0.05f;
        game.dailyNote.levelBarAnimationSpeed = 1f;
        game.dailyNote.animationSpeedMultiplier = new AnimationCurve();
        game.dailyNote.animationSpeedMultiplier.AddKey(0f, 1f);
        game.dailyNote.animationSpeedMultiplier.AddKey(1f, 1f);
        game.dailyNote.seperationTime = 0.1f;
        game.dailyNote.starWaitTime = 0.1f;
        game.dailyNote.maxNumberOfVisibleNewBuildings = 5;
        // The load note lists up to eight monsters on the land, then a "+N" badge, hidden until needed.
        game.loadNote.maxNumberOfShownSpawnedMonsters = 8;
        game.loadNote.listOverloadInfo.transform.SetParent(game.loadNote.monsterContentNode.transform, false);
        game.loadNote.listOverloadInfo.gameObject.SetActive(false);
        // The unlocked towers' slots are shown only when a level-up fills them.
        foreach (PaperWithImageAndAnimation slot in game.dailyNote.unlockedBuildingsElements)
        {
            slot.gameObject.SetActive(false);
        }
        menu.statistcsPanel.gameOverTitleText = "Game Over";
        menu.statistcsPanel.gameCompleteTitleText = "Game Completed";
        // One price for each last defence purchase.
        Trim(ref menu.lastDefencePanel.restoreLifePrices, 1);
        Trim(ref menu.lastDefencePanel.extendMaxLifePrices, 1);
        AnimationCurve linear = new AnimationCurve();
        linear.AddKey(0f, 0f);
        linear.AddKey(1f, 1f);
        game.gameControls.gameOverRoutineParameters = new[] { new MoveAnimationParameters { moveToPosition = new Vector3(0, 30, 0), moveCurve = linear, duration = 0.02f } };
        game.gameControls.gameCompleteRoutineParameters = new[] { new MoveAnimationParameters { moveToPosition = new Vector3(0, 30, 16), moveCurve = linear, duration = 0.02f } };
        GameEndingController ending = game.gameControls.GetComponent<GameEndingController>();
        ending.lightController = game.dayNightCycler;
        Placeholders.Fill(ending);
        ending.gameEndingImagePrefab.gameObject.AddComponent<Animator>();
        // One repeating clip for each monster sound, in the enum's order.
        audio.monsterClips = new RepeatAudioClip[System.Enum.GetValues(typeof(MonsterSound)).Length];
        for (int i = 0; i < audio.monsterClips.Length; i++)
        {
            audio.monsterClips[i] = new RepeatAudioClip { clipSetup = new LocationBasedAudioClipSetup { clip = new AudioClip("Monster sound " + i, 1f), volume = 1f, distance = Placeholders.SoundReach } };
        }
    }

    private static void Trim<T>(ref T[] parts, int length) where T : Component
    {
        for (int i = length; i < parts.Length; i++)
        {
            Object.Destroy(parts[i].gameObject);
        }
        System.Array.Resize(ref parts, length);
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

    // The sun rises from dark to white and sets to dark, the moon to a dim blue; each change takes
    // a second. Storm flashes reach 2 to 3 and thunder; the last defence's lasers hum on.
    private static void Sky(DayNightCycle cycle, AudioHandler audio)
    {
        LightState dark = new LightState(new Vector3(0, 0, 0), new Color(0, 0, 0, 1), 1f, 0f);
        cycle.sun.start = cycle.moon.start = cycle.sun.end = cycle.moon.end = dark;
        cycle.sun.middle = new LightState(new Vector3(50, 0, 0), Color.white, 1f, 1f);
        cycle.moon.middle = new LightState(new Vector3(30, 0, 0), new Color(0.2f, 0.2f, 0.5f, 1f), 1f, 0.4f);
        cycle.stormSetup = new RandomLightNoise
        {
            intensityVariation = new Vector2(2f, 3f),
            lightUpDuration = new Vector2(0.1f, 0.1f),
            lightDownDuration = new Vector2(0.2f, 0.2f),
            delayDuration = new Vector2(1f, 1f),
            otherAngle = new Vector3(80, 0, 0),
        };
        audio.thunderClip.clips = new[] { new AudioClipSetup { clip = new AudioClip("Thunder", 2f), volume = 1f } };
        audio.lastDefenceSoundPlayer.loop = true;
        audio.monsterPortalSoundPlayer.loop = true;
        // The ambience loops; the camera looks at z 30, the seaside lies at 0, the forest at 60 and
        // the mountains at 80. The seaside and the mountains play from the start, the forest's clip
        // follows the time of day.
        Ambience(audio.forestSoundPlayer, audio.forestClip, 60f);
        Ambience(audio.seasideSoundPlayer, audio.seasideClip, 0f).clip = audio.seasideClip.clip;
        Ambience(audio.mountainSoundPlayer, audio.mountainClip, 80f).clip = audio.mountainClip.clip;
    }

    // A looping player, heard at full volume at the reference point and up to 60 away.
    private static AudioSource Ambience(AudioSource player, LocationBasedAudioClipSetup setup, float referencePoint)
    {
        player.loop = true;
        setup.volume = 1f;
        setup.referencePoint = referencePoint;
        setup.distance = 60f;
        return player;
    }

    // The shop's main menu holds an image for each tower menu, which opens it; each tower menu holds
    // three entries, whose buttons turn the entry to the top and pick it.
    private static void Shop(TowerShop shop)
    {
        Trim(ref shop.towerMenues, shop.entries.Length / 3);
        Trim(ref shop.mainMenu.subImages, shop.towerMenues.Length);
        shop.mainMenu.radius = 100f;
        for (int i = 0; i < shop.towerMenues.Length; i++)
        {
            CircularPopulater menu = shop.towerMenues[i];
            menu.radius = 100f;
            menu.radiusMultiplier = 0.5f;
            Trim(ref menu.subImages, 3);
            Button open = shop.mainMenu.subImages[i].gameObject.AddComponent<Button>();
            open.image = shop.mainMenu.subImages[i];
            open.onClick.AddListener(() => shop.ShowMenu(menu));
        }
        for (int i = 0; i < shop.entries.Length; i++)
        {
            TowerShopEntry entry = shop.entries[i];
            CircularPopulater menu = shop.towerMenues[i / 3];
            entry.transform.SetParent(menu.subImages[i % 3].transform, false);
            Button pick = entry.gameObject.AddComponent<Button>();
            pick.image = entry.GetComponent<Image>();
            pick.onClick.AddListener(() =>
            {
                menu.SelectImage(pick.image);
                shop.PopulateWithTowerShopEntry(entry);
            });
        }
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
