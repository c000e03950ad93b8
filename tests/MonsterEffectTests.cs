/*
 * Tests of the monster effects spawn monsters on the first path of a GameWorld run, step the
 * engine, and check towers, gold, life, walking pace and the effect panel. Each test registers
 * effect monsters with GameWorld.EffectMonster, sets the effect's fields, starts a wave of
 * MonsterAmount entries and then takes each spawned monster by name with NextMonster. Positions
 * are built on the ground height, pace is measured along the route over 30 frames, and the panel
 * is read from each monster's representator. The expected numbers are traced from the effect
 * values set in each test.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J13: monsters with effects come out of the portal on day 1 and walk up the first path, from
/// (4, -6) towards (4, 0); towers stand beside it under the BaseBuildings node.
/// </summary>
public class MonsterEffectTests : EngineTest
{
    private static Vector3 At(float x, float z)
    {
        // Land.groundY keeps every placed tower on the ground, so only x and z vary.
        return new Vector3(x, Land.groundY, z);
    }

    /// <summary>
    /// Distance walked along the route per second, over the next 30 frames.
    /// </summary>
    private static float Pace(Monster monster)
    {
        float start = monster.walker.GetCurrentPathCovered();
        for (int frame = 0; frame < 30; frame++)
        {
            Engine.Step();
        }
        // Dividing by 0.5 treats the 30 steps as half a second, so a monster that covers 3 units
        // returns a pace of 6 per second.
        return (monster.walker.GetCurrentPathCovered() - start) / 0.5f;
    }

    private static MonsterEffectRepresentation Panel(Monster monster)
    {
        // The effect panel hangs off the representator that the monster's resource handler
        // returns.
        return monster.resourceHandler.GetRepresentator().monsterEffectRepresentation;
    }

    [Fact]
    public void KillingAnExploderWrecksTheTowersInItsRadiusWithoutRefundUnlessItIsSilenced()
    {
        GameWorld.Build();
        GameWorld.EffectMonster<Exploder>(1, "Exploder", 10f, 2f).explosionRadius = 3f;
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 2, 0));
        // near stands 2 units from the path at x 4, inside the radius of 3; far stands 6 units
        // away, outside it.
        Building near = GameWorld.Tower(At(6, -6));
        Building far = GameWorld.Tower(At(10, -6));
        // The silencer stands on the path at (4, -1), where the second exploder will walk; beside
        // is 2 units from that point.
        GameWorld.SilencerTower(At(4, -1), 1f, 1);
        Building beside = GameWorld.Tower(At(6, -1));
        GameWorld.StartDay();

        Monster first = GameWorld.NextMonster("Exploder");
        // Gold before the kill; the only change expected afterwards is the +5 of the kill, so the
        // wrecked tower must give nothing back.
        int gold = ResourceController.controller.GetResourceCount()[0];
        GameWorld.Kill(first);
        Engine.Run(0.5f);
        // A destroyed Unity object compares equal to null, so these checks tell whether each tower
        // was destroyed.
        Assert.True(near == null);
        Assert.False(far == null);
        Assert.Equal(gold + 5, ResourceController.controller.GetResourceCount()[0]);

        Monster second = GameWorld.NextMonster("Exploder");
        // It walks into the silencer's range, beside the third tower.
        Engine.Run(2f);
        // Silenced before it dies, so its explosion must spare the tower 2 units away.
        Assert.True(second.monsterEffect.IsSilenced());
        GameWorld.Kill(second);
        Engine.Run(0.5f);
        Assert.False(beside == null);
    }

    [Fact]
    public void AHealerHealsTheMostDamagedMonsterInRangeAfterItsCooldownAndItsTimerShowsTheProgress()
    {
        GameWorld.Build();
        Healer healer = GameWorld.EffectMonster<Healer>(1, "Healer", 10f, 4f, 5f);
        healer.healingAmount = 3f;
        healer.healingCooldownTime = 1f;
        GameWorld.StartRunWithWave(new MonsterAmount(0f, GameWorld.WalkerNumber, 2, 0), new MonsterAmount(0f, 1, 1, 0));
        GameWorld.StartDay();
        Monster hurt = GameWorld.NextMonster("Walker");
        Monster scratched = GameWorld.NextMonster("Walker");
        Monster monster = GameWorld.NextMonster("Healer");
        // Walker life 10: hurt falls to 5 and scratched to 9.
        hurt.TakeDamage(new DamageStats { damage = 5f });
        scratched.TakeDamage(new DamageStats { damage = 1f });

        Engine.Run(0.5f);
        MonsterEffectRepresentation panel = Panel(monster);
        Assert.True(panel.effectTimerPanel.activeInHierarchy);
        // After 0.5 s of the 1 s cooldown the timer is filled about halfway, and no heal has
        // happened yet.
        Assert.InRange(panel.effectTimer.fillAmount, 0.4f, 0.6f);
        Assert.Equal(5f, hurt.GetLife());

        // 0.6 s more passes the 1 s cooldown, and only the most damaged monster gets the 3
        // healing: hurt goes from 5 to 8 while scratched stays at 9.
        Engine.Run(0.6f);
        Assert.Equal(8f, hurt.GetLife());
        Assert.Equal(9f, scratched.GetLife());
    }

    [Fact]
    public void KillingASubSpawnerReleasesTheDaysChildrenAlongTheRouteAndTheDayEndsWithThem()
    {
        GameWorld.Build();
        SubSpawner spawner = GameWorld.EffectMonster<SubSpawner>(1, "SubSpawner", 10f, 1f);
        // The day 1 load-out releases two walkers with offset 0.02.
        spawner.subSpawnPerDay = new[]
        {
            new SubSpawnerLoadOut { dayNumber = 1, offset = 0.02f, monsters = new[] { new MonsterAmountSubSpawner { quantity = 2, monsterType = GameWorld.WalkerNumber } } },
        };
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 1, 0));
        GameWorld.StartDay();
        Monster parent = GameWorld.NextMonster("SubSpawner");
        Engine.Run(0.5f);

        Vector3 place = parent.transform.position;
        GameWorld.Kill(parent);
        Monster first = GameWorld.NextMonster("Walker");
        Monster second = GameWorld.NextMonster("Walker");
        // Both children appear within 2 units of where the parent died, not back at the portal.
        Assert.InRange(Vector3.Distance(place, first.transform.position), 0f, 2f);
        Assert.InRange(Vector3.Distance(place, second.transform.position), 0f, 2f);
        // A positive pace shows that a child goes on along the route from there.
        Assert.True(Pace(first) > 0f);

        GameWorld.Kill(first);
        Engine.Run(0.5f);
        // With one child still alive the day goes on; killing the second ends the day and moves to
        // the night of day 2.
        Assert.Equal(TimeOfDay.Day, GameController.controller.GetTime());
        GameWorld.Kill(second);
        Engine.Run(0.5f);
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
        Assert.Equal(2, GameController.controller.GetDayNumber());
    }

    [Fact]
    public void MonsterBuffersQuickenOrStrengthenTheMonstersInRangeUntilTheyDie()
    {
        GameWorld.Build();
        MonsterBuffer speed = GameWorld.EffectMonster<MonsterBuffer>(1, "SpeedBuffer", 10f, 2f, 10f);
        speed.buffType = MonsterBufferType.MonsterSpeedBuff;
        speed.effect = 0.5f;
        MonsterBuffer strength = GameWorld.EffectMonster<MonsterBuffer>(2, "ResourceBuffer", 10f, 2f, 10f);
        strength.buffType = MonsterBufferType.MonsterResourceBuff;
        strength.effect = 1f;
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 1, 0), new MonsterAmount(0f, 2, 1, 0), new MonsterAmount(0f, GameWorld.WalkerNumber, 1, 0));
        GameWorld.StartDay();
        Monster speedBuffer = GameWorld.NextMonster("SpeedBuffer");
        Monster resourceBuffer = GameWorld.NextMonster("ResourceBuffer");
        Monster walker = GameWorld.NextMonster("Walker");
        Engine.Step();
        walker.TakeDamage(new DamageStats { damage = 5f });

        // The base pace of 4 is raised by half to 6, max life 10 is doubled to 20 by effect 1, and
        // the 5 damage leaves 15.
        Assert.Equal(6f, Pace(walker), 2);
        Assert.Equal(20f, walker.GetMaxLife());
        Assert.Equal(15f, walker.GetLife());

        GameWorld.Kill(speedBuffer);
        GameWorld.Kill(resourceBuffer);
        Engine.Step();
        Assert.Equal(4f, Pace(walker), 2);
        Assert.Equal(10f, walker.GetMaxLife());
        // With both buffers dead the pace is back at 4 and max life at 10; life keeps its share,
        // 15 of 20 becoming 7.5 of 10.
        Assert.Equal(7.5f, walker.GetLife());
    }

    [Fact]
    public void ATowerDestroyerWrecksABuildingInRangeAfterItsCooldown()
    {
        GameWorld.Build(false, () => GameWorld.Tower<ResourceGainBuffer>(0, 20));
        TowerDestroyer destroyer = GameWorld.EffectMonster<TowerDestroyer>(1, "TowerDestroyer", 10f, 1f);
        destroyer.destructionCooldown = 1f;
        destroyer.range = 3f;
        // A projectile speed of 20 keeps the stone's flight short, so the hit comes soon after the
        // cooldown.
        destroyer.projectilePrefab = GameWorld.Prefab<MonsterProjectile>("Stone", "Untagged");
        destroyer.projectilePrefab.speed = 20f;
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 1, 0));
        // near is 1 unit beside the path at x 4, inside range 3; far is 6 units away and must
        // survive.
        Building near = GameWorld.Tower(At(6, -5));
        Building far = GameWorld.Tower(At(10, -5));
        // A tower from the shop, at (2, 2) beside the end of the first path.
        Building bought = GameWorld.BuyTower(GameWorld.Spot(1, 1), 0);
        GameWorld.StartDay();
        GameWorld.NextMonster("TowerDestroyer");

        // 0.8 s is still within the 1 s cooldown, so near stands; at 1.4 s it has been wrecked.
        Engine.Run(0.8f);
        Assert.False(near == null);
        Engine.Run(0.6f);
        Assert.True(near == null);
        Assert.False(bought == null);
        // The bought tower near the end of the path falls only once the destroyer gets close
        // enough; RunUntil allows up to 8 s for this.
        GameWorld.RunUntil(() => bought == null, 8f);
        Assert.True(bought == null);
        Assert.False(far == null);
    }

    [Fact]
    public void TheEffectPanelShowsTheSilenceIconWhileSilencedAndHidesTheTimerOfAnEffectWithoutCooldown()
    {
        GameWorld.Build();
        GameWorld.EffectMonster<Healer>(1, "Healer", 10f, 2f, 1f).healingCooldownTime = 1f;
        GameWorld.EffectMonster<Exploder>(2, "Exploder", 10f, 2f);
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 1, 0), new MonsterAmount(0f, 2, 1, 0));
        GameWorld.SilencerTower(At(4, -4), 1f, 1);
        GameWorld.StartDay();
        MonsterEffectRepresentation healer = Panel(GameWorld.NextMonster("Healer"));
        MonsterEffectRepresentation exploder = Panel(GameWorld.NextMonster("Exploder"));
        Engine.Step();

        // The healer is in the silencer's range, the exploder just behind it.
        Assert.True(healer.silencePanel.activeInHierarchy);
        // While the healer is silenced its timer is hidden, even though it has a cooldown.
        Assert.False(healer.effectTimerPanel.activeInHierarchy);
        Assert.False(exploder.silencePanel.activeInHierarchy);
        Assert.False(exploder.effectTimerPanel.activeInHierarchy);

        // After 1.5 s the healer has walked out of the silencer's range, so the silence icon goes
        // and its timer shows; the exploder's timer stays hidden because it has no cooldown.
        Engine.Run(1.5f);
        Assert.False(healer.silencePanel.activeInHierarchy);
        Assert.True(healer.effectTimerPanel.activeInHierarchy);
        Assert.False(exploder.effectTimerPanel.activeInHierarchy);
    }

    [Fact]
    public void ABufferKilledWhileSilencedLeavesAnotherBuffersBuffOnTheMonstersInRange()
    {
        GameWorld.Build();
        for (int number = 1; number <= 2; number++)
        {
            MonsterBuffer buffer = GameWorld.EffectMonster<MonsterBuffer>(number, "Buffer " + number, 10f, 2f, 6f);
            buffer.effect = 0.5f;
            // Only the first is weak enough for the silencer.
            buffer.effectPower = number == 1 ? 1 : 5;
        }
        GameWorld.StartRunWithWave(new MonsterAmount(0f, 1, 1, 0), new MonsterAmount(0f, 2, 1, 0), new MonsterAmount(0f, GameWorld.WalkerNumber, 1, 0));
        GameWorld.SilencerTower(At(4, -4), 4f, 1);
        GameWorld.StartDay();
        Monster silenced = GameWorld.NextMonster("Buffer 1");
        GameWorld.NextMonster("Buffer 2");
        Monster walker = GameWorld.NextMonster("Walker");
        Engine.Step();
        Assert.True(silenced.monsterEffect.IsSilenced());

        // The silence already took the first buffer's buff back; its death must not take the second's.
        GameWorld.Kill(silenced);
        Engine.Step();
        // The walker still moves at 6, its base pace of 4 raised by half by the second buffer
        // alone.
        Assert.Equal(6f, Pace(walker), 2);
    }
}
