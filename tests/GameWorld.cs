using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;

/// <summary>
/// The start-up scene plus what a run needs: the land, path and build spot prefabs, the five base
/// buildings (the fifth is the observatory), castle, lighthouse, last defence, a walking monster,
/// four days of waves and the XP table. Taps go through the touches and GameControlsController.
/// </summary>
public static class GameWorld
{
    public const int WalkerNumber = 0;
    public const int GridSize = 5;

    /// <summary>
    /// Builds the scene with the tutorial muted (unless asked for) and runs its first frame.
    /// </summary>
    public static void Build(bool tutorial = false, Action content = null)
    {
        Prepare(content);
        Engine.Step();
        if (!tutorial)
        {
            MuteTutorial();
        }
    }

    /// <summary>
    /// The scene and the run content before the first frame (Start has not run yet); content adds
    /// what a test needs to the scene before that frame (e.g. towers, see Tower).
    /// </summary>
    public static void Prepare(Action content = null)
    {
        StartScene.Build();
        PrefabController prefabs = PrefabController.controller;
        GameController game = GameController.controller;

        GameObject landNode = new GameObject("LandNode");
        landNode.transform.position = new Vector3(0, Land.groundY, 0);
        landNode.transform.eulerAngles = new Vector3(90, 0, 0);
        landNode.transform.localScale = Vector3.one * 100f;
        Landscape landscape = game.landscape;
        landscape.landNode = landNode;
        landscape.setupVariables = new LandscapeSetUpVariables { xDirectionMaxLand = GridSize, yDirectionMaxLand = GridSize, landModels = new GameObject[0] };
        landscape.natureSetupVariables = new NatureSetUpVariables { naturePercent = 0f };
        landscape.turnPrice = new[] { new ResourceAmount(Resource.Gold, 5) };
        // Monsters come from the portal below the start tile and leave past the end tile.
        landscape.firstPaths = new[] { new Path(new Vector3(4, Land.groundY, -6), new Vector3(4, Land.groundY, 0)) };
        landscape.lastPaths = new[] { new Path(new Vector3(-6, Land.groundY, 12), new Vector3(-14, Land.groundY, 12)) };
        landscape.landPrefab = Prefab<Land>("Land", "BuildSpot", typeof(BuildSpot), typeof(Renderer), typeof(MeshFilter), typeof(Collider));
        landscape.landPrefab.buildspot = landscape.landPrefab.GetComponent<BuildSpot>();
        landscape.landPrefab.GetComponent<Collider>().size = Vector3.one * 0.02f;

        prefabs.pathLands = new PathLands[5];
        for (int main = 0; main < prefabs.pathLands.Length; main++)
        {
            prefabs.pathLands[main] = new PathLands { lands = new GameObject[Math.Max(1, main - 1)] };
            for (int sub = 0; sub < prefabs.pathLands[main].lands.Length; sub++)
            {
                PathLand path = Prefab<PathLand>("Path " + main + "." + sub, "Untagged");
                path.mainCode = main;
                path.subCode = sub;
                prefabs.pathLands[main].lands[sub] = path.gameObject;
            }
        }
        prefabs.buildSpot = Prefab<BuildSpot>("BuildSpot", "BuildSpot", typeof(Collider));
        prefabs.buildSpot.GetComponent<Collider>().size = Vector3.one * 0.02f;
        prefabs.buildSpotNature = new GameObject[9];
        for (int i = 0; i < prefabs.buildSpotNature.Length; i++)
        {
            prefabs.buildSpotNature[i] = Engine.CreatePrefab("Nature " + i);
        }

        prefabs.buildings = new BuildingLevels[5];
        for (int i = 0; i < prefabs.buildings.Length; i++)
        {
            prefabs.buildings[i] = new BuildingLevels { levels = new[] { BaseBuilding(i, 1), BaseBuilding(i, 2) } };
            ModelReplacingLevelHandler first = (ModelReplacingLevelHandler)prefabs.buildings[i].levels[0].levelHandler;
            first.upgrade = prefabs.buildings[i].levels[1];
            first.price = new[] { new ResourceAmount(Resource.Wood, 10) };
        }
        prefabs.castle = Tagged("Castle", new Vector3(-16, Land.groundY, 16));
        prefabs.lighthouse = Tagged("LightHouse", new Vector3(-14, Land.groundY, 14));
        // The last defence goes when a run is quit; its panel shows one slot for each of its one-resource prices.
        prefabs.lastDefence = Prefab<LastDefence>("LastDefence", "LastDefence", typeof(ResourceHandler), typeof(SphereCollider));
        prefabs.lastDefence.resource = prefabs.lastDefence.GetComponent<ResourceHandler>();
        prefabs.lastDefence.resource.maxResources = new MonsterResourceAmount(50, 0, 0);
        prefabs.lastDefence.resource.useResourceRepresentatorFromPool = false;
        prefabs.lastDefence.resource.affectedByDefaultMultiplier = false;
        prefabs.lastDefence.hpRestoreAmount = 10;
        prefabs.lastDefence.hpIncreaseAmount = 10;
        prefabs.lastDefence.hpPrice = new[] { new ResourceAmount(Resource.Gold, 10) };
        prefabs.lastDefence.hpMaxPrice = new[] { new ResourceAmount(Resource.Stone, 10) };
        prefabs.lastDefence.transform.position = new Vector3(-10, Land.groundY, 12);
        prefabs.lastDefence.GetComponent<SphereCollider>().isTrigger = true;
        LastDefencePanel panel = MenuController.controller.lastDefencePanel;
        panel.restoreLifePrices = new[] { panel.restoreLifePrices[0] };
        panel.extendMaxLifePrices = new[] { panel.extendMaxLifePrices[0] };

        prefabs.monsters[WalkerNumber] = Walker("Walker", 10f, 4f);
        game.attackWaves = new List<AttackSpecification>();
        for (int day = 0; day < 4; day++)
        {
            MonsterAmount[] monsters = day == 0 ? new MonsterAmount[0] : new[] { new MonsterAmount(0f, WalkerNumber, day, 0) };
            game.attackWaves.Add(new AttackSpecification("Day " + day, monsters, 0, false));
        }

        content?.Invoke();
        FillPrefabs();
        foreach (BuildingLevels building in prefabs.buildings)
        {
            // The top level upgrades no further.
            ((ModelReplacingLevelHandler)building.levels[1].levelHandler).upgrade = null;
        }
        PrepareRunEnds();
    }

    /// <summary>
    /// Turns the tutorial off with its button, once the settings are loaded.
    /// </summary>
    public static void MuteTutorial()
    {
        if (SettingsController.controller.TutorialEnabled())
        {
            SettingsController.controller.ToggleTutorial();
        }
    }

    /// <summary>
    /// A walking monster prefab worth gold and XP.
    /// </summary>
    public static Monster Walker(string name, float life, float speed)
    {
        Monster monster = Prefab<Monster>(name, "Untagged", typeof(Walker), typeof(ResourceHandler), typeof(SphereCollider), typeof(DestroyOnReset));
        monster.monsterNumber = WalkerNumber;
        monster.walker = monster.GetComponent<Walker>();
        monster.walker.speed = speed;
        monster.resourceHandler = monster.GetComponent<ResourceHandler>();
        monster.resourceHandler.maxResources = new MonsterResourceAmount(life, 0, 0);
        monster.resourceHandler.affectedByDefaultMultiplier = false;
        monster.resourceWorth = new List<ResourceAmount> { new ResourceAmount(Resource.Gold, 5) };
        monster.experienceWorth = 60;
        monster.spawnTime = 0.5f;
        monster.specifications = new MonsterSpecification();
        monster.hitPoint = monster.transform;
        monster.GetComponent<SphereCollider>().radius = 0.5f;
        return monster;
    }

    private static Building BaseBuilding(int number, int level)
    {
        bool observatory = number == 4;
        Building building = Prefab<Building>("Base " + number + " level " + level, observatory ? "Observatory" : "Building",
            typeof(ModelReplacingLevelHandler), typeof(ResourceIncrementer), typeof(Collider), typeof(Faller));
        building.type = BuildingType.BaseBuilding;
        building.buildingNumber = number;
        building.title = "Base " + number;
        building.transform.position = new Vector3(-6 + 3 * number, Land.groundY, 18);
        building.levelHandler = building.GetComponent<ModelReplacingLevelHandler>();
        ((ModelReplacingLevelHandler)building.levelHandler).purchasedByDefault = true;
        building.levelHandler.level = level - 1;
        ResourceIncrementer incrementer = building.GetComponent<ResourceIncrementer>();
        incrementer.resourceType = (Resource)number;
        incrementer.baseIncrementAmount = 5 * level;
        incrementer.incrementAmountPerSettler = 1;
        incrementer.maxAmount = 100 * level;
        building.buildingEffect = incrementer;
        // It drops in and starts working when it lands.
        Drop(building.GetComponent<Faller>());
        if (observatory)
        {
            ChurchTower tower = building.gameObject.AddComponent<ChurchTower>();
            tower.speedUpCooldownInformationObject = StartScene.TimerPrefab("SpeedUpTimer");
            tower.speedUpCooldown = 1f;
            // At dawn the bell swings 30 degrees and back in half a second, each swing 0.8 of the
            // last, and rings three times.
            tower.rotation = new Vector3(0, 0, 30);
            tower.speed = 0.5f;
            tower.fallOffConstant = 0.8f;
            tower.endConditionValue = 1f;
            tower.maxBellRings = 3;
            unfilled.Add(tower);
        }
        return building;
    }

    // A drop from high above at instantiation, with two short bounces.
    private static void Drop(Faller faller)
    {
        faller.fallAtInstantiation = true;
        faller.gravityMultiplier = 4f;
        faller.bounceCoefficient = 0.2f;
        faller.maxBounces = 2;
        faller.fallSmokeScale = Vector3.one;
    }

    private static GameObject Tagged(string tag, Vector3 position)
    {
        GameObject prefab = Engine.CreatePrefab(tag, typeof(Collider));
        prefab.tag = tag;
        prefab.transform.position = position;
        return prefab;
    }

    private static readonly List<Component> unfilled = new List<Component>();

    /// <summary>
    /// A prefab with the given components; its empty inspector fields are filled by FillPrefabs.
    /// </summary>
    public static T Prefab<T>(string name, string tag, params Type[] others) where T : Component
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.tag = tag;
        foreach (Type type in others)
        {
            unfilled.Add(prefab.AddComponent(type));
        }
        T made = prefab.AddComponent<T>();
        unfilled.Add(made);
        return made;
    }

    /// <summary>
    /// Fills what the made prefabs' inspectors leave empty, once their own values are set.
    /// </summary>
    public static void FillPrefabs()
    {
        foreach (Component component in unfilled)
        {
            Placeholders.Fill(component);
        }
        unfilled.Clear();
    }

    /// <summary>
    /// A finger put down on the object and lifted again.
    /// </summary>
    public static void Tap(GameObject target)
    {
        Vector2 point = Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
        Engine.SetTouches(new Touch { position = point, phase = TouchPhase.Began });
        Engine.Step();
        Engine.SetTouches(new Touch { position = point, phase = TouchPhase.Ended });
        Engine.Step();
        Engine.SetTouches();
        Engine.Step();
    }

    /// <summary>
    /// The New Game button, then the difficulty's card once the cards are shown.
    /// </summary>
    public static void NewGame(Difficulty difficulty)
    {
        MainMenu menu = GameController.controller.mainMenu;
        Engine.Run(2f);
        menu.newGameButton.onClick.Invoke();
        Engine.Run(2f);
        DifficultySelection card = menu.difficultySelectionNode.transform.GetChild((int)difficulty).GetComponent<DifficultySelection>();
        Assert(card.button.interactable, "the difficulty card is not clickable");
        card.button.onClick.Invoke();
        Engine.Run(1f);
    }

    /// <summary>
    /// The tile at the given tile coordinates (both layers share one checkerboard).
    /// </summary>
    public static Land Tile(int x, int y)
    {
        return At<Land>(x, y);
    }

    /// <summary>
    /// The road from the start tile to the end tile, as tile coordinates: three turns.
    /// </summary>
    public static readonly int[,] Road = { { 2, 2 }, { 2, 3 }, { 2, 4 }, { 1, 4 }, { 0, 4 }, { 0, 5 }, { 0, 6 }, { -1, 6 }, { -2, 6 } };

    /// <summary>
    /// Taps the road tile by tile (from the given one on) and waits for night 1.
    /// </summary>
    public static void LayRoad(int from = 0)
    {
        for (int i = from; i < Road.GetLength(0); i++)
        {
            Tap(Tile(Road[i, 0], Road[i, 1]).gameObject);
        }
        Engine.Run(3f);
    }

    /// <summary>
    /// A new game at Normal with its road laid: night 1.
    /// </summary>
    public static void StartRun(Action content = null)
    {
        Build(false, content);
        NewGame(Difficulty.Normal);
        LayRoad();
    }

    #region Game flow: the run's ends, the day and the monsters

    /// <summary>
    /// What a run leaves in the world goes when it is quit; the castle blows up at game over; the
    /// portal stands where the monsters' road begins.
    /// </summary>
    private static void PrepareRunEnds()
    {
        PrefabController prefabs = PrefabController.controller;
        Landscape landscape = GameController.controller.landscape;
        List<GameObject> run = new List<GameObject> { landscape.landPrefab.gameObject, prefabs.buildSpot.gameObject, prefabs.castle, prefabs.lighthouse, prefabs.lastDefence.gameObject };
        foreach (PathLands pathLands in prefabs.pathLands)
        {
            run.AddRange(pathLands.lands);
        }
        foreach (BuildingLevels building in prefabs.buildings)
        {
            run.AddRange(Array.ConvertAll(building.levels, level => level.gameObject));
        }
        foreach (GameObject prefab in run)
        {
            prefab.AddComponent<DestroyOnReset>();
        }
        prefabs.castle.AddComponent<ParticlesOnDestroy>().onlyTriggerOnGameOver = true;
        // The statistics keep a record for each day of the waves.
        StatisticsController.controller.numberOfDays = GameController.controller.attackWaves.Count;
        GameObject.Find("Portal").transform.position = landscape.firstPaths[0].GetPathPoint(0);
    }

    /// <summary>
    /// The observatory's change button, pressed at night after a tap on the observatory; then, if
    /// asked, the wait until the monsters start to come.
    /// </summary>
    public static void StartDay(bool awaitSpawns = false)
    {
        Tap(GameObject.Find(PrefabController.controller.buildings[4].levels[0].name));
        Engine.Run(0.5f);
        ObservatoryPanel panel = MenuController.controller.observatoryPanel;
        Assert(panel.gameObject.activeInHierarchy && panel.changeButton.interactable, "the observatory panel is not open");
        panel.changeButton.onClick.Invoke();
        if (awaitSpawns)
        {
            Engine.Run(GameController.controller.monsterSpawnStartDelay + 0.2f);
        }
    }

    /// <summary>
    /// Waits (at most the given seconds) for a monster with the given prefab name to come out.
    /// </summary>
    public static Monster AwaitMonster(string name, float seconds = 5f)
    {
        for (float waited = 0f; waited < seconds; waited += 0.1f)
        {
            GameObject found = GameObject.Find(name + "(Clone)");
            if (found != null)
            {
                return found.GetComponent<Monster>();
            }
            Engine.Run(0.1f);
        }
        throw new InvalidOperationException("no " + name + " came out");
    }

    /// <summary>
    /// Kills the monster as a tower's hit would, and runs the frame in which it dies.
    /// </summary>
    public static void Kill(Monster monster)
    {
        monster.resourceHandler.TakeDamage(new DamageStats { damage = monster.GetLife() + 1f });
        Engine.Step();
    }

    /// <summary>
    /// What stands at the given tile coordinates (a tile, a build spot or a piece of the path).
    /// </summary>
    public static GameObject At(int x, int y)
    {
        Transform found = At<Transform>(x, y);
        return found == null ? null : found.gameObject;
    }

    /// <summary>
    /// The first component T (that is wanted) on the land at the given tile coordinates.
    /// </summary>
    private static T At<T>(int x, int y, Func<T, bool> wanted = null) where T : Component
    {
        Vector3 local = new Vector3(x * Land.size, y * Land.size, 0f);
        foreach (Transform child in GameController.controller.landscape.landNode.transform)
        {
            Vector3 offset = child.localPosition - local;
            T part = child.GetComponent<T>();
            if (part != null && (wanted == null || wanted(part)) && offset.x * offset.x + offset.y * offset.y < 1e-8f)
            {
                return part;
            }
        }
        return null;
    }

    /// <summary>
    /// Save and Quit from the lighthouse's in-game menu, and the main menu's return.
    /// </summary>
    public static void Quit()
    {
        Tap(GameObject.Find(PrefabController.controller.lighthouse.name));
        Engine.Run(0.5f);
        MenuController.controller.inGameMenuPanel.saveAndQuitButton.onClick.Invoke();
        Engine.Run(1f);
    }

    /// <summary>
    /// Waits for the end-of-day note to finish showing: its close button turns on.
    /// </summary>
    public static EndOfDayNote AwaitDayNote()
    {
        EndOfDayNote note = GameController.controller.dailyNote;
        for (float waited = 0f; !note.closeButton.interactable; waited += 0.25f)
        {
            Assert(waited < 20f, "the end-of-day note has no close button");
            Engine.Run(0.25f);
        }
        return note;
    }

    /// <summary>
    /// Presses the end-of-day note's close button once it is on, and waits for the note to go.
    /// </summary>
    public static void CloseDayNote()
    {
        AwaitDayNote().closeButton.onClick.Invoke();
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Starts the day and kills each of its monsters as it comes out: the night follows.
    /// </summary>
    public static void SurviveDay()
    {
        StartDay();
        while (GameController.controller.GetTime() == TimeOfDay.Day)
        {
            Kill(AwaitMonster("Walker"));
        }
    }

    #endregion

    #region Buildings and towers (J6-J12, J14)

    /// <summary>
    /// The layer of the towers' range triggers, which taps pass through.
    /// </summary>
    public const int RangeLayer = 2;

    /// <summary>
    /// A tower prefab put at PrefabController.towers[number] and on the tower shop's entry of that
    /// number (call it from Build's content): Building, StaticLevelHandler (3 levels, each step
    /// gives +5 damage and a settler slot), Faller, SettlerHandler (2 slots) and the effect T with
    /// its range child (a MonsterDetector or, for the buffers, a TowerDetector) of radius 3; a
    /// ProjectileLauncher fires pooled arrows. Set the effect's numbers before the first frame.
    /// </summary>
    public static T Tower<T>(int number, int gold, int levelRequirement = 0) where T : BuildingEffect
    {
        PrefabController prefabs = PrefabController.controller;
        T effect = Prefab<T>("Tower " + number, "Building", typeof(Building), typeof(StaticLevelHandler), typeof(Faller), typeof(SettlerHandler), typeof(Collider));
        GameObject tower = effect.gameObject;
        // Towers lie on the layer that wrecking monsters look at.
        tower.layer = 11;
        // A build spot's scale is 100, so the tower stands at scale 1 on it.
        tower.transform.localScale = Vector3.one * 0.01f;
        tower.GetComponent<Collider>().size = new Vector3(1, 4, 1);

        Building building = tower.GetComponent<Building>();
        building.type = BuildingType.Tower;
        building.buildingNumber = number;
        building.title = "Tower " + number;
        building.buildingEffect = effect;
        building.settlerHandler = tower.GetComponent<SettlerHandler>();
        building.settlerHandler.maxNumberOfSettlers = 2;
        StaticLevelHandler levels = tower.GetComponent<StaticLevelHandler>();
        building.levelHandler = levels;
        levels.price = new[] { new ResourceAmount(Resource.Gold, gold) };
        levels.maxLevel = 3;
        levels.perLevelPriceIncrease = 1.5f;
        levels.upgradeLevelRequirements = new[] { levelRequirement, 1, 1 };
        levels.upgradePerks = new UpgradePerks[2];
        for (int i = 0; i < levels.upgradePerks.Length; i++)
        {
            levels.upgradePerks[i] = new UpgradePerks { perks = new List<Perk> { new Perk(PerkType.DamagePerk, 5), new Perk(PerkType.SettlerSlotPerk, 1) } };
        }
        Drop(tower.GetComponent<Faller>());

        switch (effect)
        {
            case StaticDamager damager:
                damager.detector = Range<MonsterDetector>(tower);
                break;
            case LineLinkDamager lightning:
                lightning.detector = Range<MonsterDetector>(tower);
                break;
            case ProjectileLauncher launcher:
                launcher.detector = Range<MonsterDetector>(tower);
                launcher.projectileType = ProjectileType.Arrow;
                SingleProjectileSpawnHandler muzzle = Part<SingleProjectileSpawnHandler>(tower, "Muzzle");
                muzzle.spawnTransform = muzzle.transform;
                launcher.spawnCalculator = muzzle;
                if (Array.Find(AssetPoolHandler.handler.projectileAssetDefinitions, asset => asset.type == ProjectileType.Arrow) == null)
                {
                    Projectile<Projectile>(ProjectileType.Arrow);
                }
                break;
            case AreaDamager area:
                area.detector = Range<MonsterDetector>(tower);
                // The barrel's impact effect has a smoke and a sparks part.
                UpAndDownMover barrel = Part<UpAndDownMover>(tower, "Barrel");
                barrel.impactEffect = Part<ParticleSystem>(barrel.gameObject, "Impact");
                Part<ParticleSystem>(barrel.impactEffect.gameObject, "Smoke");
                Part<ParticleSystem>(barrel.impactEffect.gameObject, "Sparks");
                area.visuals = barrel;
                break;
            case Silencer silencer:
                silencer.detector = Range<MonsterDetector>(tower);
                silencer.silencingPower = 1;
                break;
            case ResourceGainBuffer gain:
                gain.detector = Range<MonsterDetector>(tower);
                gain.baseEffect = 2f;
                break;
            case TowerFireModuleBuffer fire:
                fire.detector = Range<TowerDetector>(tower);
                fire.detector.onlyDetectOffensiveTowers = true;
                fire.baseEffect = 0.5f;
                break;
            case SettlerHandlerBuffer slots:
                slots.detector = Range<TowerDetector>(tower);
                slots.detector.onlyDetectOffensiveTowers = true;
                slots.settlerSlotIncrease = 1;
                break;
        }
        if (effect is Damager hitter)
        {
            hitter.damageStats = new DamageStats { damage = 4 };
            hitter.fireRate = 1f;
            hitter.damagePercentIncreasePerSettler = 0.5f;
        }

        prefabs.towers[number] = building;
        MenuController.controller.towerBuilder.entries[number].building = building;

        TowerScene();
        return effect;
    }

    /// <summary>
    /// What towers need of the scene: foundations for upgrades, a short implosion, and taps that
    /// pass through the range triggers.
    /// </summary>
    private static void TowerScene()
    {
        PrefabController prefabs = PrefabController.controller;
        if (prefabs.towerFoundations.Length == 0)
        {
            prefabs.towerFoundations = new GameObject[9];
            for (int i = 0; i < prefabs.towerFoundations.Length; i++)
            {
                prefabs.towerFoundations[i] = Engine.CreatePrefab("Foundation " + i);
            }
        }
        // Sold towers and removed nature implode in half a second.
        foreach (ParticleSystemAsset effect in AssetPoolHandler.handler.particleSystemAssetDefinitions)
        {
            if (effect.type == ParticleSystemAssetType.Implosion)
            {
                ParticleSystem.MainModule main = effect.prefab.systems[0].main;
                main.startLifetime = 0.5f;
            }
        }
        GameController.controller.gameControls.layerMask = ~(1 << RangeLayer);
    }

    /// <summary>
    /// A pooled projectile prefab for the given type (call it from Build's content).
    /// </summary>
    public static P Projectile<P>(ProjectileType type) where P : Projectile
    {
        P projectile = Prefab<P>(type.ToString(), "Untagged");
        projectile.speed = 20f;
        AssetPoolHandler pool = AssetPoolHandler.handler;
        List<ProjectileAsset> assets = new List<ProjectileAsset>(pool.projectileAssetDefinitions);
        assets.Add(new ProjectileAsset { title = type.ToString(), type = type, prefab = projectile, extenderMultiplier = 2, maxCount = 8 });
        pool.projectileAssetDefinitions = assets.ToArray();
        return projectile;
    }

    private static D Range<D>(GameObject tower) where D : Component
    {
        D detector = Part<D>(tower, "Range");
        detector.gameObject.layer = RangeLayer;
        // The detectors require their sphere, which comes with them.
        detector.GetComponent<SphereCollider>().isTrigger = true;
        if (detector is MonsterDetector monsters)
        {
            monsters.range = 3f;
        }
        else if (detector is TowerDetector towers)
        {
            towers.radius = 3f;
        }
        return detector;
    }

    private static C Part<C>(GameObject parent, string name) where C : Component
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent.transform, false);
        C made = part.AddComponent<C>();
        unfilled.Add(made);
        return made;
    }

    /// <summary>
    /// The build spot on the tile at the given tile coordinates (see Tile).
    /// </summary>
    public static BuildSpot Spot(int x, int y)
    {
        return At<BuildSpot>(x, y, spot => spot.active);
    }

    /// <summary>
    /// A click as the event system gives it: only on an active, interactable button.
    /// </summary>
    public static bool Press(Button button)
    {
        if (!button.interactable || !button.gameObject.activeInHierarchy)
        {
            return false;
        }
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// In the open shop, the main menu's image of the tower menu that holds the entry, then the entry.
    /// </summary>
    public static void PickEntry(int number)
    {
        TowerShop shop = MenuController.controller.towerBuilder;
        TowerShopEntry entry = shop.entries[number];
        int menu = Array.IndexOf(shop.towerMenues, entry.transform.parent.parent.GetComponent<CircularPopulater>());
        Press(shop.mainMenu.subImages[menu].GetComponent<Button>());
        Engine.Run(0.6f);
        Press(entry.GetComponent<Button>());
        Engine.Run(0.6f);
    }

    /// <summary>
    /// Taps the build spot, picks the shop's entry, presses buy and waits for the tower to land.
    /// </summary>
    public static Building BuyTower(BuildSpot spot, int number)
    {
        Tap(spot.gameObject);
        Engine.Run(0.6f);
        PickEntry(number);
        Press(MenuController.controller.towerBuilder.buyButton);
        Engine.Run(2.5f);
        return spot.tower;
    }

    /// <summary>
    /// Taps the building and waits for its panel.
    /// </summary>
    public static BuildingPanel Open(Building building)
    {
        Tap(building.gameObject);
        Engine.Run(0.6f);
        return MenuController.controller.buildingPanel;
    }

    /// <summary>
    /// The base building of the given number standing in the base, at its current level.
    /// </summary>
    public static Building Base(int number)
    {
        foreach (Transform child in GameController.controller.buildingNode.transform)
        {
            Building building = child.GetComponent<Building>();
            if (building != null && building.type == BuildingType.BaseBuilding && building.buildingNumber == number)
            {
                return building;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs frames until the condition holds or the seconds have passed.
    /// </summary>
    public static void RunUntil(Func<bool> done, float seconds, float frameLength = 1f / 60f)
    {
        for (float passed = 0f; passed < seconds && !done(); passed += frameLength)
        {
            Engine.Step(frameLength);
        }
    }

    /// <summary>
    /// The living instance of the monster prefab with the given name, or null.
    /// </summary>
    public static Monster Living(string name)
    {
        GameObject monster = GameObject.Find(name + "(Clone)");
        return monster == null ? null : monster.GetComponent<Monster>();
    }

    /// <summary>
    /// Day 1's wave: the given number of the monster prefab put at PrefabController.monsters[number]
    /// (call it from Build's content).
    /// </summary>
    public static void FirstWave(Monster monster, int number, int count)
    {
        monster.monsterNumber = number;
        PrefabController.controller.monsters[number] = monster;
        GameController.controller.attackWaves[1] = new AttackSpecification("Day 1", new[] { new MonsterAmount(0f, number, count, 0) }, 0, false);
    }

    /// <summary>
    /// Presses the main menu's Continue and closes the load note.
    /// </summary>
    public static void ContinueRun()
    {
        Press(GameController.controller.mainMenu.continueButton);
        Button close = GameController.controller.loadNote.closeButton;
        RunUntil(() => close.interactable, 10f);
        Press(close);
        Engine.Run(1f);
    }

    #endregion

    #region Monster effects (J13)

    /// <summary>
    /// A walking monster prefab at PrefabController.monsters[number] carrying the effect T. With a
    /// range the effect sits on a child with a trigger sphere of that radius (and a MonsterDetector
    /// for a MonsterBuffer), as a healer's or buffer's range does.
    /// </summary>
    public static T EffectMonster<T>(int number, string name, float life, float speed, float range = 0f) where T : MonsterEffect
    {
        Monster monster = Walker(name, life, speed);
        monster.monsterNumber = number;
        PrefabController.controller.monsters[number] = monster;
        GameObject holder = monster.gameObject;
        if (range > 0f)
        {
            holder = Placeholders.Child(monster.gameObject, name + " Range");
            SphereCollider sphere = holder.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = range;
            if (typeof(T) == typeof(MonsterBuffer))
            {
                holder.AddComponent<MonsterDetector>().range = range;
            }
        }
        T effect = holder.AddComponent<T>();
        unfilled.Add(effect);
        monster.monsterEffect = effect;
        if (effect is MonsterBuffer buffer)
        {
            buffer.monsterDetector = holder.GetComponent<MonsterDetector>();
        }
        return effect;
    }

    /// <summary>
    /// Night 1 of a new game at Normal whose first day brings the given groups of monsters.
    /// </summary>
    public static void StartRunWithWave(params MonsterAmount[] wave)
    {
        GameController.controller.attackWaves[1] = new AttackSpecification("Day 1", wave, 0, false);
        FillPrefabs();
        NewGame(Difficulty.Normal);
        LayRoad();
    }

    /// <summary>
    /// Runs frames until a monster of the prefab has come out and returns it, renamed so that the
    /// next call finds the next one.
    /// </summary>
    public static Monster NextMonster(string prefabName)
    {
        for (int frame = 0; frame < 600; frame++)
        {
            GameObject found = GameObject.Find(prefabName + "(Clone)");
            if (found != null)
            {
                found.name = prefabName + " " + Engine.frameCount;
                return found.GetComponent<Monster>();
            }
            Engine.Step();
        }
        throw new InvalidOperationException("no " + prefabName + " came out");
    }

    /// <summary>
    /// A tower to be wrecked (tag Building, layer 11, a StaticLevelHandler that cost 10 gold),
    /// placed under the BaseBuildings node and activated as its Faller would.
    /// </summary>
    public static Building Tower(Vector3 position)
    {
        Building prefab = TowerPrefab<ResourceIncrementer>("Tower");
        ResourceIncrementer storage = (ResourceIncrementer)prefab.buildingEffect;
        storage.resourceType = Resource.Gold;
        storage.maxAmount = ResourceController.controller.maxGold;
        return PlaceTower(prefab, position);
    }

    /// <summary>
    /// A Silencer tower of the given range and power, placed like Tower.
    /// </summary>
    public static Building SilencerTower(Vector3 position, float range, int power)
    {
        Building prefab = TowerPrefab<Silencer>("Silencer");
        Silencer silencer = (Silencer)prefab.buildingEffect;
        silencer.silencingPower = power;
        silencer.detector = Placeholders.Child(prefab.gameObject, "Detector").AddComponent<MonsterDetector>();
        silencer.detector.range = range;
        silencer.detector.GetComponent<SphereCollider>().isTrigger = true;
        return PlaceTower(prefab, position);
    }

    private static Building TowerPrefab<T>(string name) where T : BuildingEffect
    {
        // The Building itself is left unfilled: no settler handler, no information panel.
        Building prefab = Engine.CreatePrefab(name, typeof(Collider)).AddComponent<Building>();
        unfilled.Add(prefab.gameObject.AddComponent<StaticLevelHandler>());
        unfilled.Add(prefab.gameObject.AddComponent<T>());
        prefab.tag = "Building";
        prefab.gameObject.layer = 11;
        prefab.type = BuildingType.Tower;
        prefab.levelHandler = prefab.GetComponent<StaticLevelHandler>();
        ((StaticLevelHandler)prefab.levelHandler).price = new[] { new ResourceAmount(Resource.Gold, 10) };
        prefab.buildingEffect = prefab.GetComponent<T>();
        return prefab;
    }

    private static Building PlaceTower(Building prefab, Vector3 position)
    {
        FillPrefabs();
        Building tower = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity, GameObject.Find("BaseBuildings").transform);
        tower.ActivateBuilding(true);
        // Bought on day 0, so the nightly note does not list it.
        tower.levelHandler.SetDayOfPurchase(0);
        return tower;
    }

    #endregion

    #region Camera, sound and light jobs (J27-J29)

    /// <summary>
    /// The run's placed object with the given tag (castle, lighthouse, observatory, ...).
    /// </summary>
    public static GameObject Placed(string tag)
    {
        foreach (Transform child in GameController.controller.buildingNode.transform)
        {
            if (child.gameObject.tag == tag)
            {
                return child.gameObject;
            }
        }
        return null;
    }

    #endregion

    private static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            throw new InvalidOperationException(message);
        }
    }
}
