using UnityEngine;
using UnityStub;

/// <summary>
/// What the camera, sound and light jobs need beyond the game world: tappable world objects, towers
/// that show their range or glow, the screen tools, and touches fed frame by frame.
/// </summary>
public static class SceneryWorld
{
    // The first base building of the run explodes in colour setup 0 when the base is destroyed at game over.
    public static ParticlesOnDestroy BaseBuildingThatExplodesAtGameOver()
    {
        ParticlesOnDestroy explosion = GameWorld.Placed("Building").AddComponent<ParticlesOnDestroy>();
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
        // The range sphere lies in the Ignore Raycast layer, so taps reach the tower.
        effect.layer = 2;
        MonsterDetector detector = effect.AddComponent<MonsterDetector>();
        detector.range = 10f;
        tower.buildingEffect = Placeholders.Fill(effect.AddComponent<StaticDamager>());
        ((StaticDamager)tower.buildingEffect).detector = detector;
        made.SetActive(true);
        tower.ActivateBuilding(true);
        return tower;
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

    // The walking monster prefab, making the given sound.
    public static Monster Monster(MonsterSound sound)
    {
        Monster prefab = PrefabController.controller.monsters[GameWorld.WalkerNumber];
        prefab.soundType = sound;
        return prefab;
    }

    // Gives the object a tag and a box collider.
    public static GameObject Tappable(GameObject target, string tag)
    {
        target.tag = tag;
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
}
