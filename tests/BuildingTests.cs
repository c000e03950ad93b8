/*
 * Tests towers, stores, nature and the last defence in a started run. Most tests pass
 * GameWorld.StartRun a setup action that configures tower prefabs, monsters and waves before the
 * run begins. They then buy towers onto build spots, let time pass with Engine.Run, Engine.Step or
 * GameWorld.RunUntil, and compare resource counts, lives, speeds and damage with worked figures.
 * Count reads one resource from the array that GetResourceCount returns, so a test takes a count
 * before an action and asserts on the difference. Sold, upgraded or killed objects are checked
 * with == null, which is true for destroyed Unity objects. SplashLayerMonsters finds monsters
 * through a physics overlap on one layer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

/// <summary>
/// J6-J12 and J14: towers bought, firing, upgraded, sold, settled and buffed; nature removed; the
/// last defence.
/// </summary>
public class BuildingTests : EngineTest
{
    /// <summary>
    /// The count array is indexed by the enum's int value and fetched afresh on each call.
    /// </summary>
    private static int Count(Resource resource) => ResourceController.controller.GetResourceCount()[(int)resource];

    [Fact]
    public void BuyingATowerTakesItsPriceAndDropsItOnTheSpot()
    {
        GameWorld.StartRun(() =>
        {
            // Entry 0 costs 60. Entry 1 costs 10 but requires level 3, which the shop is expected
            // to refuse.
            GameWorld.Tower<ProjectileLauncher>(0, 60);
            GameWorld.Tower<ProjectileLauncher>(1, 10, levelRequirement: 3);
        });
        TowerShop shop = MenuController.controller.towerBuilder;
        BuildSpot spot = GameWorld.Spot(1, 3);
        int gold = Count(Resource.Gold);

        GameWorld.Tap(spot.gameObject);
        Engine.Run(0.6f);
        Assert.True(shop.gameObject.activeInHierarchy);
        GameWorld.PickEntry(1);
        // The picked entry is turned to the top of its menu.
        Transform slot = shop.entries[1].transform.parent;
        // (0, 100, 0) is the top of the menu ring. The 1e-3 tolerance allows for float error from
        // the rotation.
        Assert.True(Vector3.Distance(new Vector3(0f, 100f, 0f), slot.localPosition) < 1e-3f);
        // For the locked entry, the level-requirement panel shows instead of the description, the
        // entry's circle uses the black sprite, and pressing buy is expected to fail.
        Assert.True(shop.levelRequirementPanel.activeSelf);
        Assert.False(shop.descriptionPanel.activeSelf);
        Assert.Equal(shop.entries[1].building.buildingCircleImageBlack, shop.entries[1].GetComponent<Image>().sprite);
        Assert.False(GameWorld.Press(shop.buyButton));

        Building tower = GameWorld.BuyTower(spot, 0);

        Assert.Equal(gold - 60, Count(Resource.Gold));
        Assert.Equal(spot.transform, tower.transform.parent);
        Assert.True(Vector3.Distance(spot.transform.position, tower.transform.position) < 1e-3f);
        Assert.True(tower.IsSelectable());
        // A second purchase of entry 0 on another spot is expected to give null and leave the gold
        // unchanged.
        Assert.Null(GameWorld.BuyTower(GameWorld.Spot(1, 2), 0));
        Assert.Equal(gold - 60, Count(Resource.Gold));

        // An entry picked while the ring still turns to another ends at the top.
        Assert.True(GameWorld.Press(shop.entries[1].GetComponent<Button>()));
        Engine.Step();
        Assert.True(GameWorld.Press(shop.entries[0].GetComponent<Button>()));
        Engine.Run(0.6f);
        Assert.True(Vector3.Distance(new Vector3(0f, 100f, 0f), shop.entries[0].transform.parent.localPosition) < 1e-3f);
    }

    [Fact]
    public void AMonsterWalkingIntoRangeIsShotAndGivesItsWorth()
    {
        GameWorld.StartRun(() => GameWorld.Tower<ProjectileLauncher>(0, 20).damageStats.damage = 5);
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        int gold = Count(Resource.Gold);

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 10f);

        // The wall keeps its 50 life, whereas in the last-defence test a walker that arrives costs
        // it 10.
        Assert.Equal(50, GameController.controller.lastDefence.GetCurrentLife());
        // Its worth, and the gold store's 5 at nightfall.
        Assert.Equal(gold + 5 + 5, Count(Resource.Gold));
        // The kill also gives 60 experience.
        Assert.Equal(60, GameController.controller.GetCurrentXP());
    }

    [Fact]
    public void ALightningTowerHitsTheNextMonsterAtItsFireRateAfterItsTargetDied()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<LineLinkDamager>(0, 20);
            // Two slow monsters 2.5 s apart, both in range at once.
            Monster walker = PrefabController.controller.monsters[GameWorld.WalkerNumber];
            walker.walker.speed = 1f;
            walker.resourceHandler.maxResources = new MonsterResourceAmount(100f, 0, 0);
            GameWorld.FirstWave(GameWorld.Walker("Runner", 100f, 1f), 1, 1);
            GameController.controller.attackWaves[1].monsters = new[] { new MonsterAmount(0f, GameWorld.WalkerNumber, 1, 0), new MonsterAmount(2f, 1, 1, 0) };
        });
        // buildingEffect is cast to the lightning type in order to reach its detector.
        LineLinkDamager tower = (LineLinkDamager)GameWorld.BuyTower(GameWorld.Spot(1, 3), 0).buildingEffect;
        GameWorld.StartDay(true);
        Monster walker = GameWorld.AwaitMonster("Walker");
        Monster runner = GameWorld.AwaitMonster("Runner");

        // The walker dies the frame before the runner comes into range (the triggers see where the
        // monsters stood after the last frame).
        Bounds range = tower.detector.GetComponent<SphereCollider>().bounds;
        float reach = range.extents.x + runner.GetComponent<SphereCollider>().bounds.extents.x;
        Vector3 last = runner.transform.position;
        Engine.Step();
        // 2 × current − last extrapolates the runner one frame ahead at constant speed. The loop
        // stops on the frame before that point comes within reach of the range's centre.
        while (Vector3.Distance(2 * runner.transform.position - last, range.center) > reach)
        {
            last = runner.transform.position;
            Engine.Step();
        }
        Assert.True(walker.GetLife() < 100f);
        // The walker is killed on that frame, so the runner enters range on the very next one.
        GameWorld.Kill(walker);
        Engine.Step();
        // 96 = 100 − 4: the tower's default damage of 4 (the same 4 that the upgrade test raises
        // to 9) strikes the runner on the first frame after the walker died.
        Assert.Equal(96f, runner.GetLife());
        Engine.Run(1.5f);

        // 92: exactly one more hit of 4 lands within the next 1.5 s.
        Assert.Equal(92f, runner.GetLife());
    }

    [Fact]
    public void ASplashHitsEveryMonsterAroundItsTarget()
    {
        GameWorld.StartRun(() =>
        {
            ProjectileLauncher cannon = GameWorld.Tower<ProjectileLauncher>(0, 20);
            cannon.projectileType = ProjectileType.CannonBall;
            cannon.damageStats = new DamageStats { damage = 4, explosive = true, explosiveRadius = 3f };
            cannon.fireRate = 100f;
            GameWorld.Projectile<ProjectileSplash>(ProjectileType.CannonBall);
            // Splashes hit the monsters' layer.
            Monster walker = GameWorld.Walker("Pair", 10f, 4f);
            // Layer 12 is the layer that the overlap mask 1 << 12 selects in SplashLayerMonsters.
            walker.gameObject.layer = 12;
            walker.spawnTime = 0.2f;
            GameWorld.FirstWave(walker, 1, 2);
        });
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);

        GameWorld.StartDay(true);
        // RunUntil stops at the first damage to a Pair, and one more step lets the splash land.
        GameWorld.RunUntil(() => GameWorld.Living("Pair") != null && GameWorld.Living("Pair").GetLife() < 10f, 6f);
        Engine.Step();

        // Both monsters at 6 = 10 − 4 means the target and the one beside it each took exactly one
        // hit.
        Assert.Equal(new[] { 6f, 6f }, System.Array.ConvertAll(SplashLayerMonsters(), monster => monster.GetLife()));
    }

    [Fact]
    public void AnAreaTowerHurtsAndSlowsWhatIsInItsRange()
    {
        GameWorld.StartRun(() =>
        {
            AreaDamager area = GameWorld.Tower<AreaDamager>(0, 20);
            area.damageStats = new DamageStats { damage = 3, aoe = true, slowImpact = 0.5f };
            area.fireRate = 100f;
        });
        AreaDamager tower = (AreaDamager)GameWorld.BuyTower(GameWorld.Spot(1, 3), 0).buildingEffect;
        // The barrel's impact effect and its parts are scaled to the range.
        Transform impact = ((UpAndDownMover)tower.visuals).impactEffect.transform;
        Assert.All(new[] { impact.GetChild(0), impact.GetChild(1) }, part => Assert.Equal(impact.localScale, part.localScale));

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => tower.detector.NumberOfMonstersInRange() > 0, 6f);
        Monster walker = GameWorld.Living("Walker");

        // 7 = 10 − 3 from one hit so far. Speed 2 = 4 × 0.5 while inside the range.
        Assert.Equal(7f, walker.GetLife());
        Assert.Equal(2f, walker.walker.currentSpeed);
        GameWorld.RunUntil(() => tower.detector.NumberOfMonstersInRange() == 0, 6f);
        // After the walker leaves the range, its speed is back at the walker's 4.
        Assert.Equal(4f, walker.walker.currentSpeed);
    }

    [Fact]
    public void DamageOverTimeTakesItsDamageWithinASecondWhateverTheFrameRate()
    {
        GameWorld.StartRun(() =>
        {
            StaticDamager burner = GameWorld.Tower<StaticDamager>(0, 20);
            burner.damageStats = new DamageStats { damage = 6, overTime = true };
            burner.fireRate = 100f;
        });
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);

        // At 30 frames a second the life part (6) drains at the walker's max life (10) a second.
        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameWorld.Living("Walker") != null && GameWorld.Living("Walker").GetLife() < 10f, 6f, 1f / 30f);
        Monster walker = GameWorld.Living("Walker");
        // Both calls use a 1/30 s frame. One second after the first damage the full 6 is gone: 10
        // − 6 = 4, checked to three decimal places.
        Engine.Run(1f, 1f / 30f);

        Assert.Equal(4f, walker.GetLife(), 3);
    }

    [Fact]
    public void ASilencerSilencesAMonsterEffectInItsRange()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<Silencer>(0, 20).silencingPower = 1;
            Monster healer = GameWorld.Walker("Healer", 10f, 4f);
            Healer effect = healer.gameObject.AddComponent<Healer>();
            effect.effectPower = 1;
            effect.healingCooldownTime = 100f;
            healer.monsterEffect = effect;
            GameWorld.FirstWave(healer, 1, 1);
        });
        Silencer silencer = (Silencer)GameWorld.BuyTower(GameWorld.Spot(1, 3), 0).buildingEffect;

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => silencer.detector.NumberOfMonstersInRange() > 0, 6f);
        Monster healer = GameWorld.Living("Healer");

        // The effect is silenced while the healer is in range and unsilenced once the detector
        // counts no monsters.
        Assert.True(healer.monsterEffect.IsSilenced());
        GameWorld.RunUntil(() => silencer.detector.NumberOfMonstersInRange() == 0, 6f);
        Assert.False(healer.monsterEffect.IsSilenced());
    }

    [Fact]
    public void UpgradingTakesTheStepPriceAndRaisesLevelAndPerks()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 20);
            // The wood store's upgrade is open from level 1.
            ((ModelReplacingLevelHandler)PrefabController.controller.buildings[1].levels[0].levelHandler).levelRequirementMultiplier = 1;
        });
        Building tower = GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        int gold = Count(Resource.Gold);

        BuildingPanel panel = GameWorld.Open(tower);
        // 3 is the base range shown to two decimals with a metre suffix; the support test buffs
        // the range to 4.
        Assert.Equal("3.00m", panel.visualRange.textElement.text);
        Assert.True(GameWorld.Press(panel.levelUpButton));
        Engine.Run(0.6f);

        // 20 x 1.5 - 20 for the step from level 1 to 2; +5 damage and a settler slot.
        Assert.Equal(gold - 10, Count(Resource.Gold));
        Assert.Equal(2, tower.GetLevel());
        // 9 = 4 + 5; the settler slots go from 2 to 3.
        Assert.Equal(9f, ((Damager)tower.buildingEffect).damageStats.damage);
        Assert.Equal(3, tower.settlerHandler.maxNumberOfSettlers);

        Building store = GameWorld.Base(1);
        int wood = Count(Resource.Wood);
        Assert.True(GameWorld.Press(GameWorld.Open(store).levelUpButton));
        // 2.5 s lets the store's model replacement finish.
        Engine.Run(2.5f);

        // Base(1) is read again because the upgrade replaces the building. The old reference
        // compares equal to null, and the new object is an instance of the level-2 prefab with
        // Unity's "(Clone)" suffix.
        Building upgraded = GameWorld.Base(1);
        Assert.Equal(wood - 10, Count(Resource.Wood));
        Assert.True(store == null);
        Assert.Equal(PrefabController.controller.buildings[1].levels[1].name + "(Clone)", upgraded.name);
        Assert.Equal(2, upgraded.GetLevel());
        // The level-2 wood store raises the wood maximum to 200.
        Assert.Equal(200, ResourceController.controller.GetResourceMax()[(int)Resource.Wood]);
    }

    [Fact]
    public void SellingByDayRefundsTheInvestmentLessTheDailyDropAndFreesTheSpot()
    {
        GameWorld.StartRun(() => GameWorld.Tower<ProjectileLauncher>(0, 20).damageStats.damage = 10);
        BuildSpot spot = GameWorld.Spot(1, 3);
        Building tower = GameWorld.BuyTower(spot, 0);
        // A whole day and night pass, the note is closed and a second day starts, so the tower has
        // been owned for one day when it is sold.
        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 10f);
        GameWorld.CloseDayNote();
        GameWorld.StartDay(true);
        int gold = Count(Resource.Gold);

        Assert.True(GameWorld.Press(GameWorld.Open(tower).destroyButton));
        Engine.Run(1f);

        // Owned for one day: 20 x 0.9.
        Assert.Equal(gold + 18, Count(Resource.Gold));
        Assert.True(tower == null);
        // Selling also frees the spot for another tower.
        Assert.False(spot.IsOccupiedByTower());
    }

    [Fact]
    public void SettlersMoveTheFoodCounterAndTheEffectAndLeaveAtNightfall()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 20);
            // The metal store holds food instead.
            ResourceIncrementer store = PrefabController.controller.buildings[3].levels[0].GetComponent<ResourceIncrementer>();
            store.resourceType = Resource.Food;
            // With no amount per settler, the store's counter moves only with the settlers
            // themselves.
            store.incrementAmountPerSettler = 0;
        });
        Building tower = GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        Damager damager = (Damager)tower.buildingEffect;
        BuildingPanel panel = GameWorld.Open(tower);

        Assert.True(GameWorld.Press(panel.addSettlerButton));
        // Food counts settlers here. One settler gives 1 and raises damage from 4 to 6; removing
        // it undoes both.
        Assert.Equal(1, Count(Resource.Food));
        Assert.Equal(6f, damager.damageStats.damage);
        Assert.True(GameWorld.Press(panel.removeSettlerButton));
        Assert.Equal(0, Count(Resource.Food));
        Assert.Equal(4f, damager.damageStats.damage);
        Assert.True(GameWorld.Press(panel.addSettlerButton));

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 15f);

        // By nightfall the settler added before the day has left, and food and damage are back to
        // 0 and 4.
        Assert.Equal(0, tower.settlerHandler.currentNumberOfSettlers);
        Assert.Equal(0, Count(Resource.Food));
        Assert.Equal(4f, damager.damageStats.damage);
    }

    [Fact]
    public void RemovingNatureTakesTheDaysPriceGivesItsResourceAndFreesTheSpot()
    {
        GameWorld.StartRun(() =>
        {
            // A nature percent of 1 is expected to cover the spots with nature; the spot used next
            // is asserted to hold some.
            GameController.controller.landscape.natureSetupVariables.naturePercent = 1f;
            // One kind of nature, trees (wood).
            PrefabController.controller.buildSpotNature = new[] { Engine.CreatePrefab("Tree", typeof(Renderer)) };
            NatureRemovalPanel removal = MenuController.controller.natureRemovalPanel;
            removal.startPrice = 10;
            removal.startGain = 20;
            removal.priceMultiplierPerDay = 0.5f;
            removal.gainMultiplierPerDay = 0.5f;
            GameWorld.Tower<ProjectileLauncher>(0, 20);
        });
        BuildSpot spot = GameWorld.Spot(1, 3);
        int gold = Count(Resource.Gold);
        int wood = Count(Resource.Wood);
        Assert.True(spot.IsOccupiedByNature());

        GameWorld.Tap(spot.gameObject);
        Engine.Run(0.6f);
        Assert.True(GameWorld.Press(MenuController.controller.natureRemovalPanel.removeNatureButton));
        Engine.Run(1f);

        // Day 1: (0.5 + 1) x 10 gold for (0.5 + 1) x 20 wood.
        Assert.Equal(gold - 15, Count(Resource.Gold));
        Assert.Equal(wood + 30, Count(Resource.Wood));
        Assert.False(spot.IsOccupiedByNature());
        // The freed spot accepts a tower.
        Assert.NotNull(GameWorld.BuyTower(spot, 0));

        // A second removal while the first one's zoom runs: the view and the world's labels zoom
        // back to their own size.
        CameraShaker zoom = CameraShaker.controller;
        zoom.zoomConstant = 1f;
        zoom.uiScaleConstant = 0.5f;
        // The chained assignment sets both durations to 1 s. The later Engine.Run(3f) leaves time
        // for both zooms and their rewinds.
        zoom.zoomDuration = zoom.zoomRewindDuration = 1f;
        float size = Camera.main.orthographicSize;
        Vector3 labels = CanvasController.controller.canvasWorldCenter.transform.localScale;
        // Two more removals start 0.6 s apart, so the second begins while the first's zoom still
        // runs.
        foreach (BuildSpot other in new[] { GameWorld.Spot(1, 2), GameWorld.Spot(0, 3) })
        {
            GameWorld.Tap(other.gameObject);
            Engine.Run(0.6f);
            Assert.True(GameWorld.Press(MenuController.controller.natureRemovalPanel.removeNatureButton));
        }
        Engine.Run(3f);
        // The camera size and label scale must match the values read before the removals, not a
        // zoomed value taken as the new base.
        Assert.Equal(size, Camera.main.orthographicSize, 3);
        Assert.Equal(labels, CanvasController.controller.canvasWorldCenter.transform.localScale);
    }

    [Fact]
    public void SupportTowersBuffTheTowersInTheirRangeUntilTheyLeave()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 20).damageStats.armorPiercing = true;
            GameWorld.Tower<TowerFireModuleBuffer>(1, 20).baseEffect = 0.5f;
            TowerFireModuleBuffer range = GameWorld.Tower<TowerFireModuleBuffer>(2, 20);
            range.buffType = TowerBuffType.Range;
            range.baseEffect = 1f;
            GameWorld.Tower<SettlerHandlerBuffer>(3, 20).settlerSlotIncrease = 1;
        });
        Building tower = GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        Damager damager = (Damager)tower.buildingEffect;
        Building damageBuffer = GameWorld.BuyTower(GameWorld.Spot(1, 2), 1);
        // The shop showed the buffer without the armour-piercing icon of the tower picked before it.
        Assert.False(MenuController.controller.towerBuilder.armorPiercingIcon.activeSelf);
        GameWorld.BuyTower(GameWorld.Spot(0, 3), 2);
        GameWorld.BuyTower(GameWorld.Spot(0, 2), 3);

        // Damage rises from 4 to 6, range from 3 to 4, and settler slots from 2 to 3, measured
        // against the defaults seen in the other tests.
        Assert.Equal(6f, damager.damageStats.damage);
        Assert.Equal(4f, damager.detector.range);
        Assert.Equal(3, tower.settlerHandler.maxNumberOfSettlers);

        GameWorld.StartDay(true);
        // Selling the damage buffer by day removes only its bonus, so damage falls back to 4.
        Assert.True(GameWorld.Press(GameWorld.Open(damageBuffer).destroyButton));
        Engine.Run(1f);
        Assert.Equal(4f, damager.damageStats.damage);
    }

    [Fact]
    public void AResourceGainBufferRaisesTheRewardOfMonstersInItsRange()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 20).damageStats.damage = 10;
            // A base effect of 2 doubles the walker's worth of 5 to 10.
            GameWorld.Tower<ResourceGainBuffer>(1, 20).baseEffect = 2f;
        });
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        GameWorld.BuyTower(GameWorld.Spot(1, 2), 1);
        int gold = Count(Resource.Gold);

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 10f);

        // Twice its worth, and the gold store's 5 at nightfall.
        Assert.Equal(gold + 10 + 5, Count(Resource.Gold));
    }

    [Fact]
    public void TheLastDefenceStopsAMonsterAtTheCostOfLifeAndIsRestoredAndExtendedForItsPrice()
    {
        GameWorld.StartRun();
        LastDefence wall = GameController.controller.lastDefence;

        GameWorld.StartDay(true);
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 15f);

        // 40 = 50 − 10 for the one walker that reached the wall.
        Assert.Equal(40f, wall.GetCurrentLife());
        Assert.Null(GameWorld.Living("Walker"));
        // No kill, so no experience.
        Assert.Equal(0, GameController.controller.GetCurrentXP());
        // The day's one monster reached the wall: one star.
        EndOfDayNote note = GameWorld.AwaitDayNote();
        Assert.True(note.successRateImages[0].GetBool("Show"));
        Assert.False(note.successRateImages[1].GetBool("Show"));
        GameWorld.CloseDayNote();
        GameWorld.Tap(wall.gameObject);
        Engine.Run(0.6f);
        LastDefencePanel panel = MenuController.controller.lastDefencePanel;
        int gold = Count(Resource.Gold);
        int stone = Count(Resource.Stone);

        // Restoring before extending leaves life at the old maximum of 50 while the maximum
        // becomes 60. The two presses cost 10 gold and 10 stone between them.
        Assert.True(GameWorld.Press(panel.restoreHpButton));
        Assert.True(GameWorld.Press(panel.extendHpButton));

        Assert.Equal(gold - 10, Count(Resource.Gold));
        Assert.Equal(stone - 10, Count(Resource.Stone));
        Assert.Equal(50f, wall.GetCurrentLife());
        Assert.Equal(60f, wall.GetMaxLife());
    }

    [Fact]
    public void ASoldTowerLeavesTheListOfTheBufferThatBuffedIt()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 20);
            GameWorld.Tower<TowerFireModuleBuffer>(1, 20);
        });
        Building tower = GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        TowerDetector detector = ((TowerFireModuleBuffer)GameWorld.BuyTower(GameWorld.Spot(1, 2), 1).buildingEffect).detector;
        GameWorld.StartDay(true);

        GameWorld.Press(GameWorld.Open(tower).destroyButton);
        Engine.Run(1f);

        Assert.True(tower == null);
        // The predicate uses == null, which also matches destroyed objects, so a sold tower left
        // in the list would fail this assert.
        Assert.DoesNotContain(detector.GetBuffedTowers(), building => building == null);
    }

    [Fact]
    public void AfterQuittingTheLastDefencePanelChargesOnlyTheNewWall()
    {
        GameWorld.StartRun();
        GameWorld.Quit();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        LastDefence wall = GameController.controller.lastDefence;
        GameWorld.Tap(wall.gameObject);
        Engine.Run(0.6f);
        int stone = Count(Resource.Stone);

        // Only the new wall changes: 10 stone for a maximum of 60, as for a first extension on a
        // fresh wall.
        Assert.True(GameWorld.Press(MenuController.controller.lastDefencePanel.extendHpButton));

        Assert.Equal(stone - 10, Count(Resource.Stone));
        Assert.Equal(60f, wall.GetMaxLife());
    }

    [Fact]
    public void AfterContinuingAtNightTheLastDefenceLasersAreOff()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.FillPrefabs();
            // The lasers play from the start, as particle systems do by default.
            foreach (ParticleSystem laser in PrefabController.controller.lastDefence.lasers)
            {
                laser.playOnAwake = true;
            }
        });
        // Even with play on awake set, the lasers are off right after the run starts.
        Assert.False(GameController.controller.lastDefence.lasers[0].isPlaying);
        GameWorld.Quit();

        GameWorld.ContinueRun();

        // Continuing resumes at night, and every laser stays off.
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
        Assert.All(GameController.controller.lastDefence.lasers, laser => Assert.False(laser.isPlaying));
    }

    // The monsters on the splash layer.
    private static Monster[] SplashLayerMonsters()
    {
        // Radius 100 around the origin and mask 1 << 12 select only colliders on layer 12. Each is
        // mapped to its Monster component, which is null for a collider without one.
        return System.Array.ConvertAll(Physics.OverlapSphere(Vector3.zero, 100f, 1 << 12), collider => collider.GetComponent<Monster>());
    }
}
