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
    private static int Count(Resource resource) => ResourceController.controller.GetResourceCount()[(int)resource];

    [Fact]
    public void BuyingATowerTakesItsPriceAndDropsItOnTheSpot()
    {
        GameWorld.StartRun(() =>
        {
            GameWorld.Tower<ProjectileLauncher>(0, 60);
            GameWorld.Tower<ProjectileLauncher>(1, 10, levelRequirement: 3);
        });
        TowerShop shop = MenuController.controller.towerBuilder;
        BuildSpot spot = GameWorld.Spot(1, 3);
        int gold = Count(Resource.Gold);

        GameWorld.Tap(spot.gameObject);
        Engine.Run(0.6f);
        Assert.True(shop.gameObject.activeInHierarchy);
        GameWorld.Press(shop.entries[1].GetComponent<Button>());
        Engine.Run(0.6f);
        Assert.True(shop.levelRequirementPanel.activeSelf);
        Assert.Equal(shop.entries[1].building.buildingCircleImageBlack, shop.entries[1].GetComponent<Image>().sprite);
        Assert.False(GameWorld.Press(shop.buyButton));

        Building tower = GameWorld.BuyTower(spot, 0);

        Assert.Equal(gold - 60, Count(Resource.Gold));
        Assert.Equal(spot.transform, tower.transform.parent);
        Assert.True(Vector3.Distance(spot.transform.position, tower.transform.position) < 1e-3f);
        Assert.True(tower.IsSelectable());
        Assert.Null(GameWorld.BuyTower(GameWorld.Spot(1, 2), 0));
        Assert.Equal(gold - 60, Count(Resource.Gold));
    }

    [Fact]
    public void AMonsterWalkingIntoRangeIsShotAndGivesItsWorth()
    {
        GameWorld.StartRun(() => GameWorld.Tower<ProjectileLauncher>(0, 20).damageStats.damage = 5);
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        int gold = Count(Resource.Gold);

        GameWorld.StartDay();
        GameWorld.RunUntil(() => GameController.controller.GetTime() == TimeOfDay.Night, 10f);

        Assert.Equal(50, GameController.controller.lastDefence.GetCurrentLife());
        Assert.Equal(gold + 5, Count(Resource.Gold));
        Assert.Equal(60, GameController.controller.GetCurrentXP());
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
            walker.gameObject.layer = 12;
            walker.spawnTime = 0.2f;
            GameWorld.FirstWave(walker, 1, 2);
        });
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);

        GameWorld.StartDay();
        GameWorld.RunUntil(() => GameWorld.Living("Pair") != null && GameWorld.Living("Pair").GetLife() < 10f, 6f);
        Engine.Step();

        Assert.Equal(new[] { 6f, 6f }, System.Array.ConvertAll(Monsters("Pair"), monster => monster.GetLife()));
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

        GameWorld.StartDay();
        GameWorld.RunUntil(() => tower.detector.NumberOfMonstersInRange() > 0, 6f);
        Monster walker = GameWorld.Living("Walker");

        Assert.Equal(7f, walker.GetLife());
        Assert.Equal(2f, walker.walker.currentSpeed);
        GameWorld.RunUntil(() => tower.detector.NumberOfMonstersInRange() == 0, 6f);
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

        GameWorld.StartDay();
        GameWorld.RunUntil(() => GameWorld.Living("Walker") != null && GameWorld.Living("Walker").GetLife() < 10f, 6f, 1f / 30f);
        Monster walker = GameWorld.Living("Walker");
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

        GameWorld.StartDay();
        GameWorld.RunUntil(() => silencer.detector.NumberOfMonstersInRange() > 0, 6f);
        Monster healer = GameWorld.Living("Healer");

        Assert.True(healer.monsterEffect.IsSilenced());
        GameWorld.RunUntil(() => silencer.detector.NumberOfMonstersInRange() == 0, 6f);
        Assert.False(healer.monsterEffect.IsSilenced());
    }

    // The monsters on the splash layer.
    private static Monster[] Monsters(string name)
    {
        return System.Array.ConvertAll(Physics.OverlapSphere(Vector3.zero, 100f, 1 << 12), collider => collider.GetComponent<Monster>());
    }
}
