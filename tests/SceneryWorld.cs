using UnityEngine;
using UnityStub;

/// <summary>
/// The start-up scene for the camera, sound and light jobs: a saved run on day 1 with the tutorial
/// muted, sound pools and camera limits set, world objects with a collider in the tap layer, and
/// touches fed frame by frame.
/// </summary>
public static class SceneryWorld
{
    public const int TapLayer = 8;

    public static GameObject Start(int dayNumber = 1, bool active = false)
    {
        SaveDataHandler save = new GameObject("Save").AddComponent<SaveDataHandler>();
        PlaythroughData run = new PlaythroughData(new int[6]);
        run.dayNumber = dayNumber;
        run.currentTime = TimeOfDay.Night;
        run.active = active;
        save.SetDataAndSave(run, null, new SettingsData { tutorialMuted = true });
        Engine.Clear();

        GameObject root = StartScene.Build();
        // The tutorial's bubble prefab, which is made even while the tutorial is muted.
        Placeholders.Fill(StatisticsController.controller.tutorial);
        // Two range markers, as the damage and explosive ranges need.
        AssetPoolHandler pools = AssetPoolHandler.handler;
        pools.towerRangeCount = 2;
        pools.visualResourceDiffCount = 2;
        pools.towerRangePrefab = Engine.CreatePrefab("TowerRange", typeof(Renderer), typeof(TowerRange)).GetComponent<TowerRange>();
        AudioHandler audio = AudioHandler.handler;
        audio.audioSourcePool.count = 4;
        audio.monsterSourcePool.count = 2;
        GameControlsController controls = GameController.controller.gameControls;
        controls.layerMask = 1 << TapLayer;
        controls.xBoundary = new Boundary(-10, 10);
        controls.zBoundary = new Boundary(-15, -5);
        controls.xDragSpeed = controls.yDragSpeed = 10;
        controls.momentumMultiplier = new Vector2(60, 60);
        controls.momentumFalloffMultiplier = new Vector2(1, 1);
        controls.zoomBoundary = new Boundary(5, 15);
        controls.mobileZoomMultiplier = 0.05f;
        controls.lightSelectionThreshold = 0.5f;
        GameObject.Find("Portal").layer = TapLayer;
        // At game over the camera glides back two units in a fifth of a second.
        AnimationCurve linear = new AnimationCurve();
        linear.AddKey(0f, 0f);
        linear.AddKey(1f, 1f);
        controls.gameOverRoutineParameters = new[] { new MoveAnimationParameters { moveToPosition = new Vector3(0, 20, -12), moveCurve = linear, duration = 0.1f } };
        Explosions(pools);
        Sky(GameController.controller.dayNightCycler, audio);
        // The game-ending controller beside the controls turns the day-night cycle's light.
        GameEndingController ending = controls.GetComponent<GameEndingController>();
        ending.lightController = GameController.controller.dayNightCycler;
        Placeholders.Fill(ending);
        Engine.Step();
        GameController.controller.EnableInput(true);
        return root;
    }

    // The sun rises from dark to white and sets to dark, the moon to a dim blue; each change takes
    // a second. Storm flashes reach 2 to 3 and thunder.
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
    }

    // A pool of two explosions with a red colour setup 0 and a blue setup 1; the prefab's own
    // start colour is white.
    private static void Explosions(AssetPoolHandler pools)
    {
        GameObject prefab = Engine.CreatePrefab("Explosion", typeof(ParticleSystem), typeof(ParticleEffect));
        ParticleEffect effect = prefab.GetComponent<ParticleEffect>();
        effect.systems = new[] { prefab.GetComponent<ParticleSystem>() };
        effect.colorSetups = new[]
        {
            new ParticleEffectColorSetup { title = "Red", startColor = new[] { new Color(1, 0, 0, 1) }, colorOverLifetime = new Gradient[0] },
            new ParticleEffectColorSetup { title = "Blue", startColor = new[] { new Color(0, 0, 1, 1) }, colorOverLifetime = new Gradient[0] },
        };
        pools.particleSystemAssetDefinitions = new[] { new ParticleSystemAsset { title = "Explosion", type = ParticleSystemAssetType.Explosion, prefab = effect, count = 2 } };
    }

    // A base building that explodes in colour setup 0 when the base is destroyed at game over.
    public static ParticlesOnDestroy BaseBuildingThatExplodesAtGameOver()
    {
        GameObject building = new GameObject("Farm");
        ParticlesOnDestroy explosion = building.AddComponent<ParticlesOnDestroy>();
        explosion.onlyTriggerOnGameOver = true;
        explosion.particleEffectType = ParticleSystemAssetType.Explosion;
        explosion.particleEffectColor = 0;
        return explosion;
    }

    // A canvas with the screenshot tool and its button.
    public static ScreenShotter ScreenShotter(string fileName, int superSize)
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.SetActive(false);
        ScreenShotter shotter = canvas.AddComponent<ScreenShotter>();
        shotter.fileName = fileName;
        shotter.superSize = superSize;
        shotter.screenshotButton = Placeholders.Child(canvas, "Screenshot").AddComponent<UnityEngine.UI.Button>();
        canvas.SetActive(true);
        return shotter;
    }

    // A loading screen for the given scene with its bar.
    public static SceneLoader SceneLoader(string scenePath)
    {
        GameObject screen = new GameObject("Loading", typeof(RectTransform));
        screen.SetActive(false);
        SceneLoader loader = screen.AddComponent<SceneLoader>();
        loader.scenePath = scenePath;
        loader.loadBar = Placeholders.Child(screen, "Bar").AddComponent<UnityEngine.UI.Image>();
        screen.SetActive(true);
        return loader;
    }

    public static FPSCounter FpsCounter(int historyLength)
    {
        GameObject made = new GameObject("FPS");
        made.SetActive(false);
        FPSCounter counter = made.AddComponent<FPSCounter>();
        counter.fpsHistoryLength = historyLength;
        made.SetActive(true);
        return counter;
    }

    public static Camera Camera
    {
        get { return Camera.main; }
    }

    // A sleeping world object with its components filled with placeholders, to be woken with SetActive.
    public static GameObject WorldObject(string tag, Vector3 position, params System.Type[] components)
    {
        GameObject made = new GameObject(tag);
        made.SetActive(false);
        made.transform.position = position;
        foreach (System.Type type in components)
        {
            Placeholders.Fill((Component)made.AddComponent(type));
        }
        return Tappable(made, tag);
    }

    // A tower whose damager shows its range, activated as the Faller does when it lands.
    public static Building Tower(Vector3 position)
    {
        GameObject made = WorldObject("Building", position, typeof(Building));
        Building tower = made.GetComponent<Building>();
        tower.type = BuildingType.Tower;
        tower.settlerHandler = null;
        GameObject effect = Placeholders.Child(made, "Damager");
        MonsterDetector detector = effect.AddComponent<MonsterDetector>();
        detector.range = 10f;
        tower.buildingEffect = Placeholders.Fill(effect.AddComponent<StaticDamager>());
        ((StaticDamager)tower.buildingEffect).detector = detector;
        made.SetActive(true);
        tower.ActivateBuilding(true);
        return tower;
    }

    // The last defence as a new game places it, with one price slot for each purchase.
    public static LastDefence LastDefence(Vector3 position)
    {
        LastDefence prefab = PrefabController.controller.lastDefence;
        prefab.resource.useResourceRepresentatorFromPool = false;
        prefab.hpPrice = prefab.hpMaxPrice = new[] { new ResourceAmount(Resource.Gold, 10) };
        LastDefencePanel panel = MenuController.controller.lastDefencePanel;
        panel.restoreLifePrices = new[] { panel.restoreLifePrices[0] };
        panel.extendMaxLifePrices = new[] { panel.extendMaxLifePrices[0] };
        LastDefence wall = Object.Instantiate(prefab, GameController.controller.buildingNode.transform, false);
        wall.SetPanel(panel);
        wall.transform.position = position;
        Tappable(wall.gameObject, "LastDefence");
        return wall;
    }

    // A tower that hurts every monster within 5 at the fire rate; its glow turns red in a tenth
    // of a second at each shot and fades back while it reloads.
    public static ColorChanger GlowTower(Vector3 position, float fireRate)
    {
        GameObject tower = new GameObject("Glow tower");
        tower.SetActive(false);
        tower.transform.position = position;
        MonsterDetector detector = tower.AddComponent<MonsterDetector>();
        detector.range = 5f;
        tower.GetComponent<SphereCollider>().isTrigger = true;
        AreaDamager damager = Placeholders.Fill(tower.AddComponent<AreaDamager>());
        damager.detector = detector;
        damager.fireRate = fireRate;
        GameObject glow = Placeholders.Child(tower, "Glow");
        glow.AddComponent<Renderer>();
        ColorChanger changer = glow.AddComponent<ColorChanger>();
        changer.triggerColor = new Color(1, 0, 0, 1);
        changer.triggerTime = 0.1f;
        damager.visuals = changer;
        tower.SetActive(true);
        damager.InitialActivate();
        return changer;
    }

    // One looping clip per monster sound type, heard up to 100 away.
    public static RepeatAudioClip[] MonsterSounds()
    {
        AudioHandler audio = AudioHandler.handler;
        audio.monsterClips = new RepeatAudioClip[System.Enum.GetValues(typeof(MonsterSound)).Length];
        for (int i = 0; i < audio.monsterClips.Length; i++)
        {
            audio.monsterClips[i] = new RepeatAudioClip { clipSetup = new LocationBasedAudioClipSetup { clip = new AudioClip("Monster sound " + i, 1f), volume = 1f, distance = 100f } };
        }
        return audio.monsterClips;
    }

    // The first monster prefab, making the given sound and carrying its own life bar.
    public static Monster Monster(MonsterSound sound)
    {
        Monster prefab = PrefabController.controller.monsters[0];
        prefab.soundType = sound;
        prefab.resourceHandler.useResourceRepresentatorFromPool = false;
        return prefab;
    }

    // Gives the object a tag and a box collider in the tap layer.
    public static GameObject Tappable(GameObject target, string tag)
    {
        target.tag = tag;
        target.layer = TapLayer;
        target.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        return target;
    }

    public static Vector2 ScreenPoint(Vector3 world)
    {
        return Camera.WorldToScreenPoint(world);
    }

    public static void Touch(params Touch[] touches)
    {
        Engine.SetTouches(touches);
        Engine.Step();
    }

    public static Touch Finger(Vector2 position, TouchPhase phase, Vector2 delta = default(Vector2), int finger = 0)
    {
        return new Touch { fingerId = finger, position = position, phase = phase, deltaPosition = delta };
    }

    // Press and release on the object, then one frame without touches.
    public static void Tap(GameObject target)
    {
        Vector2 point = ScreenPoint(target.transform.position);
        Touch(Finger(point, TouchPhase.Began));
        Touch(Finger(point, TouchPhase.Ended));
        Touch();
    }
}
