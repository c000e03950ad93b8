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

    public static GameObject Start(int dayNumber = 1)
    {
        SaveDataHandler save = new GameObject("Save").AddComponent<SaveDataHandler>();
        PlaythroughData run = new PlaythroughData(new int[6]);
        run.dayNumber = dayNumber;
        run.currentTime = TimeOfDay.Night;
        save.SetDataAndSave(run, null, new SettingsData { tutorialMuted = true });
        Engine.Clear();

        GameObject root = StartScene.Build();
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
        Engine.Step();
        GameController.controller.EnableInput(true);
        return root;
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

    // Press, hold still for the given time, release, then one frame without touches.
    public static void Tap(GameObject target, float hold = 0f)
    {
        Vector2 point = ScreenPoint(target.transform.position);
        Touch(Finger(point, TouchPhase.Began));
        for (float held = 0f; held < hold; held += 1f / 60f)
        {
            Touch(Finger(point, TouchPhase.Stationary));
        }
        Touch(Finger(point, TouchPhase.Ended));
        Touch();
    }
}
