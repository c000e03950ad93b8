/*
 * Tests of saving and continuing a run write settlers.dat through the in-game menu buttons or
 * through engine pause and quit events. Then they clear the engine, build the same world again and
 * press Continue on the main menu. Continue takes the builder of the first session so that prefabs
 * and waves match when the save is read back. The checks cover day, resources, buildings, levels,
 * settlers, nature, monster life, effect cooldowns, head starts in the portal, the battleplan and
 * the load note, which holds the run until its close button is pressed. SavedRun reads the file
 * directly to check stored values.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J17 and J18: the run written to settlers.dat, and a new start-up continuing it.
/// </summary>
public class SaveContinueTests : EngineTest
{
    private static int Count<T>(Transform node) where T : Component
    {
        // The node counts itself and then each descendant through recursion, so components nested
        // at any depth are included.
        int count = node.GetComponent<T>() != null ? 1 : 0;
        foreach (Transform child in node)
        {
            count += Count<T>(child);
        }
        return count;
    }

    // The monsters on the land, found through the physics of their colliders.
    private static List<Monster> Monsters()
    {
        List<Monster> monsters = new List<Monster>();
        // A 1000-unit sphere over every layer (~0) covers the whole land, so every monster with a
        // collider is listed.
        foreach (Collider collider in Physics.OverlapSphere(Vector3.zero, 1000f, ~0))
        {
            if (collider.GetComponent<Monster>() != null)
            {
                monsters.Add(collider.GetComponent<Monster>());
            }
        }
        return monsters;
    }

    // Day 1 brings a walker, then after a wait two runners; each session builds the same world.
    private static void BuildWorld()
    {
        GameWorld.Build();
        PrefabController.controller.monsters[GameWorld.WalkerNumber].spawnTime = 1f;
        Monster runner = GameWorld.Walker("Runner", 10f, 4f);
        runner.monsterNumber = 1;
        // The runner takes prefab slot 1, so wave entries of type 1 spawn it.
        PrefabController.controller.monsters[1] = runner;
        GameWorld.FillPrefabs();
        GameController.controller.attackWaves[1].monsters = new[] { new MonsterAmount(0f, GameWorld.WalkerNumber, 1, 0), new MonsterAmount(2f, 1, 2, 0) };
    }

    // The save comes while the walker walks and the runners wait.
    private static void SaveDuringTheFirstDay()
    {
        BuildWorld();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameController.controller.ChangeTime(true);
        Engine.Run(3f);
        Assert.Single(Monsters());
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();
    }

    [Fact]
    public void ASavedDayContinuesWithItsBuildingsMonstersAndSpawner()
    {
        SaveDuringTheFirstDay();
        // Copied, so the comparison after Continue uses the values from the time of the save.
        int[] resources = (int[])ResourceController.controller.GetResourceCount().Clone();
        float wallLife = GameController.controller.lastDefence.GetCurrentLife();

        Continue();

        Assert.Equal(1, GameController.controller.GetDayNumber());
        Assert.Equal(TimeOfDay.Day, GameController.controller.GetTime());
        Assert.Equal(resources, ResourceController.controller.GetResourceCount());
        Assert.Equal(5, Count<ResourceIncrementer>(GameObject.Find("BaseBuildings").transform));
        Assert.Equal(wallLife, GameController.controller.lastDefence.GetCurrentLife());
        Assert.True(GameController.controller.loadNote.gameObject.activeSelf);
        Assert.True(GameController.controller.loadNote.lastDefenceLifePanel.activeSelf);
        // While the load note is open no monster is on the land.
        Assert.Empty(Monsters());

        // Closing the note lets the saved walker go on and the other two come out.
        GameController.controller.loadNote.closeButton.onClick.Invoke();
        Engine.Run(0.5f);
        // Half a second after closing, only the saved walker is out; 2 s later the two runners
        // have joined it, 3 in all.
        Assert.Single(Monsters());
        Engine.Run(2f);
        Assert.Equal(3, Monsters().Count);
        KillAll();
        // Killing all three ends day 1 and brings the night of day 2.
        Assert.Equal(TimeOfDay.Night, GameController.controller.GetTime());
        Assert.Equal(2, GameController.controller.GetDayNumber());
    }

    // Continues the saved run from a fresh start-up of the same world.
    private static void Continue(System.Action buildWorld = null)
    {
        // Clear drops the first session; the world is then built again, by BuildWorld or by the
        // caller's builder, so the save meets the same prefabs and waves.
        Engine.Clear();
        (buildWorld ?? BuildWorld)();
        // Two seconds bring the new start-up to the main menu, where Continue is pressed.
        Engine.Run(2f);
        GameController.controller.mainMenu.continueButton.onClick.Invoke();
        Engine.Run(1f);
    }

    private static void KillAll()
    {
        foreach (Monster monster in Monsters())
        {
            GameWorld.Kill(monster);
        }
        Engine.Run(1f);
    }

    // The day titles that the battleplan shows.
    private static List<string> Battleplan()
    {
        List<string> days = new List<string>();
        foreach (Transform entry in GameController.controller.battleplan.contentNode.transform)
        {
            // Inactive entries are left out, so only the days shown are returned.
            if (entry.gameObject.activeSelf)
            {
                days.Add(entry.GetComponent<BattleplanDayEntry>().dayTitle.text);
            }
        }
        return days;
    }

    [Fact]
    public void EachSaveEntryPointWritesTheRunAndAnInactiveRunKeepsOnlyStatisticsAndSettings()
    {
        string file = saveFolder + "/settlers.dat";
        GameWorld.Build();
        Engine.Run(1f);
        // A settings change on the main menu, before any run exists.
        SettingsController.controller.soundMuteButtonMainMenu.onClick.Invoke();
        // A pause with no run yet still writes the file.
        Engine.SendApplicationPause(true);
        Assert.True(File.Exists(file));
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        // The file is deleted before each entry point, so each following assert shows that this
        // entry point wrote it.
        File.Delete(file);
        Engine.SendApplicationQuit();
        Assert.True(File.Exists(file));
        File.Delete(file);
        GameController.controller.isQuitting = false;
        Engine.SendApplicationPause(true);
        Assert.True(File.Exists(file));
        File.Delete(file);
        MenuController.controller.inGameMenuPanel.saveAndQuitButton.onClick.Invoke();
        Assert.True(File.Exists(file));

        Engine.Clear();
        GameWorld.Build();
        // After a fresh start-up the saved run is still active and the mute set on the main menu
        // is kept.
        Assert.True(SaveDataHandler.handler.GetPlaythroughData().active);
        Assert.True(SaveDataHandler.handler.GetSettingsData().soundMuted);
    }

    [Fact]
    public void AContinuedRunShowsOnlyItsOwnDaysInTheBattleplan()
    {
        BuildWorld();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameController.controller.ChangeTime(true);
        // 6 s lets the runners' 2 s delay pass, so all three are out before KillAll ends day 1.
        Engine.Run(6f);
        KillAll();
        Assert.Equal(2, GameController.controller.GetDayNumber());
        MenuController.controller.inGameMenuPanel.saveAndQuitButton.onClick.Invoke();
        Engine.Run(1f);

        GameController.controller.mainMenu.continueButton.onClick.Invoke();
        Engine.Run(1f);

        // Only days 2 and 3 are listed, not the day 1 already played.
        Assert.Equal(new[] { "Day 2", "Day 3" }, Battleplan());
    }

    [Fact]
    public void ALoadNoteShowsTheWallsLifeAgainAfterOneForADestroyedWall()
    {
        GameWorld.StartRun();
        Object.Destroy(GameController.controller.lastDefence.gameObject);
        Engine.Step();
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();
        Continue();
        LoadNote note = GameController.controller.loadNote;
        // With no wall, the load note hides the wall's life panel.
        Assert.False(note.lastDefenceLifePanel.activeSelf);
        note.closeButton.onClick.Invoke();
        Engine.Run(1f);
        MenuController.controller.inGameMenuPanel.saveAndQuitButton.onClick.Invoke();
        Engine.Run(1f);

        // A new run with a wall, saved and continued, must show the life panel again on the same
        // note.
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        MenuController.controller.inGameMenuPanel.saveAndQuitButton.onClick.Invoke();
        Engine.Run(1f);
        GameController.controller.mainMenu.continueButton.onClick.Invoke();
        Engine.Run(1f);

        // note is the same LoadNote object as before, so the panel hidden by the earlier continue
        // has to be shown again.
        Assert.True(note.lastDefenceLifePanel.activeSelf);
    }

    // The run as settlers.dat holds it.
    private PlaythroughData SavedRun()
    {
        using (FileStream stream = File.OpenRead(saveFolder + "/settlers.dat"))
        {
            // Deserializes the whole SaveData with BinaryFormatter and returns only its
            // playthroughData.
            return ((SaveData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream)).playthroughData;
        }
    }

    // Day 1 brings a healer with a four-second cooldown.
    private static void BuildHealerWorld()
    {
        GameWorld.Build();
        GameWorld.EffectMonster<Healer>(1, "Healer", 10f, 1f, 3f).healingCooldownTime = 4f;
        GameWorld.FillPrefabs();
        GameController.controller.attackWaves[1] = new AttackSpecification("Day 1", new[] { new MonsterAmount(0f, 1, 1, 0) }, 0, false);
    }

    [Fact]
    public void APauseWhileTheLoadNoteIsOpenSavesTheEffectCooldownThatWasLoaded()
    {
        BuildHealerWorld();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameWorld.StartDay();
        GameWorld.NextMonster("Healer");
        Engine.Run(1f);
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();
        // After 1 s of a 4 s cooldown the stored value is about 0.25, one quarter.
        float cooldown = SavedRun().monsters[0].effectCooldown;
        Assert.InRange(cooldown, 0.2f, 0.3f);

        Continue(BuildHealerWorld);
        // The pause comes while the load note still holds the run, so the saved cooldown must
        // equal the loaded one exactly.
        Engine.SendApplicationPause(true);

        Assert.Equal(cooldown, SavedRun().monsters[0].effectCooldown);
    }

    // The walker takes four seconds to come out of the portal.
    private static void SlowWalker()
    {
        PrefabController.controller.monsters[GameWorld.WalkerNumber].spawnTime = 4f;
    }

    [Fact]
    public void AMonstersHeadStartInThePortalOutlastsAPauseOnTheLoadNoteAndASecondSave()
    {
        GameWorld.StartRun(SlowWalker);
        GameWorld.StartDay(true);
        Engine.Run(2f);
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();

        Continue(() => GameWorld.Build(false, SlowWalker));
        Engine.SendApplicationPause(true);
        GameController.controller.loadNote.closeButton.onClick.Invoke();
        Engine.Run(1f);
        // 2.2 s before the first save plus 1 s now makes 3.2 of the 4 s, so the walker is still in
        // the portal.
        Assert.Null(GameWorld.Living("Walker"));
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();
        Continue(() => GameWorld.Build(false, SlowWalker));
        GameController.controller.loadNote.closeButton.onClick.Invoke();

        // Of its 4 s the walker had waited 2.2 s before the first save and 1 s before the second.
        Engine.Run(1.2f);
        // The 1.2 s cover the remaining 0.8 s, so the walker is out; without the saved head start
        // it would need the full 4 s.
        Assert.NotNull(GameWorld.Living("Walker"));
    }

    // Day 1's walker waits a second in the portal before its four seconds.
    private static void WaitingSlowWalker()
    {
        SlowWalker();
        GameController.controller.attackWaves[1].monsters = new[] { new MonsterAmount(1f, GameWorld.WalkerNumber, 1, 0) };
    }

    [Fact]
    public void AHeadStartInThePortalOfAQuitRunIsNotSavedWithTheNextRun()
    {
        GameWorld.StartRun(WaitingSlowWalker);
        GameWorld.StartDay(true);
        Engine.Run(3f);
        // The first run is quit with its walker still in the portal.
        GameWorld.Quit();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameWorld.StartDay(true);
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();

        Continue(() => GameWorld.Build(false, WaitingSlowWalker));
        GameController.controller.loadNote.closeButton.onClick.Invoke();

        // 0.8 s of the wait are left, then the walker's full four seconds.
        Engine.Run(3.5f);
        // 3.5 s covers the 0.8 s wait and 2.7 s of the 4 s spawn, so the walker is still inside.
        Assert.Null(GameWorld.Living("Walker"));
        Engine.Run(1.5f);
        // 5 s in all passes 0.8 + 4 = 4.8 s, so the walker is out.
        Assert.NotNull(GameWorld.Living("Walker"));
    }

    // Day 1 brings a buffer that strengthens itself and a walker in its range by half.
    private static void BuildBufferWorld()
    {
        GameWorld.Build();
        MonsterBuffer buffer = GameWorld.EffectMonster<MonsterBuffer>(1, "Buffer", 10f, 1f, 10f);
        buffer.buffType = MonsterBufferType.MonsterResourceBuff;
        buffer.effect = 0.5f;
        GameWorld.FillPrefabs();
        GameController.controller.attackWaves[1] = new AttackSpecification("Day 1", new[] { new MonsterAmount(0f, 1, 1, 0), new MonsterAmount(0f, GameWorld.WalkerNumber, 1, 0) }, 0, false);
    }

    [Fact]
    public void BuffedMonstersContinueWithTheLifeTheyWereSavedWith()
    {
        BuildBufferWorld();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameWorld.StartDay();
        Monster buffer = GameWorld.NextMonster("Buffer");
        Monster walker = GameWorld.NextMonster("Walker");
        Engine.Step();
        buffer.TakeDamage(new DamageStats { damage = 6f });
        walker.TakeDamage(new DamageStats { damage = 3f });
        // Walker max life 10 is raised by half to 15, and the 3 damage leaves 12 of 15.
        Assert.Equal(12f / 15f, walker.GetCurrentLifePercentage(), 3);
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();

        Continue(BuildBufferWorld);
        // The load note lists both monsters on the land, before its hidden badge.
        LoadNote note = GameController.controller.loadNote;
        Assert.Equal(3, note.monsterContentNode.transform.childCount);
        Assert.False(note.listOverloadInfo.gameObject.activeSelf);
        note.closeButton.onClick.Invoke();
        Engine.Run(0.5f);

        foreach (Monster monster in new[] { GameWorld.Living("Buffer"), GameWorld.Living("Walker") })
        {
            // Both monsters have max life 15 again after loading, so the buff is back on them.
            Assert.Equal(15f, monster.GetMaxLife(), 3);
        }
        Assert.Equal(9f, GameWorld.Living("Buffer").GetLife(), 3);
        // Life comes back as saved, 9 for the buffer (15 minus 6) and 12 for the walker, without
        // being scaled again.
        Assert.Equal(12f, GameWorld.Living("Walker").GetLife(), 3);
    }

    // Nature on every spot off the road, a tower to buy, a wood store open to upgrade and food for
    // settlers in place of the gold store (gold keeps its own cap).
    private static void TowerWorld()
    {
        // Level 0 of base building 0 now makes food and gains nothing per settler.
        ResourceIncrementer food = PrefabController.controller.buildings[0].levels[0].GetComponent<ResourceIncrementer>();
        food.resourceType = Resource.Food;
        food.incrementAmountPerSettler = 0;
        // A nature percent of 1 puts nature on every spot off the road.
        GameController.controller.landscape.natureSetupVariables.naturePercent = 1f;
        PrefabController.controller.buildSpotNature = new[] { Engine.CreatePrefab("Tree", typeof(Renderer)) };
        MenuController.controller.natureRemovalPanel.startPrice = 10;
        GameWorld.Tower<ProjectileLauncher>(0, 20);
        ((ModelReplacingLevelHandler)PrefabController.controller.buildings[1].levels[0].levelHandler).levelRequirementMultiplier = 1;
    }

    [Fact]
    public void AContinuedRunRebuildsTowersWithLevelsAndSettlersNatureAndUpgradedBaseBuildings()
    {
        GameWorld.StartRun(TowerWorld);
        BuildSpot spot = GameWorld.Spot(1, 3);
        GameWorld.Tap(spot.gameObject);
        Engine.Run(0.6f);
        // Nature removal costs 10, from startPrice above.
        Assert.True(GameWorld.Press(MenuController.controller.natureRemovalPanel.removeNatureButton));
        Engine.Run(1f);
        Building tower = GameWorld.BuyTower(spot, 0);
        BuildingPanel panel = GameWorld.Open(tower);
        Assert.True(GameWorld.Press(panel.addSettlerButton));
        // The tower bought at level 1 is raised to level 2 and given one settler.
        Assert.True(GameWorld.Press(panel.levelUpButton));
        Engine.Run(0.6f);
        // Base building 1 is raised to level 2.
        Assert.True(GameWorld.Press(GameWorld.Open(GameWorld.Base(1)).levelUpButton));
        Engine.Run(2.5f);
        int[] resources = (int[])ResourceController.controller.GetResourceCount().Clone();
        int[] caps = (int[])ResourceController.controller.GetResourceMax().Clone();
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();

        Continue(() => GameWorld.Build(false, TowerWorld));
        GameController.controller.loadNote.closeButton.onClick.Invoke();
        Engine.Run(1f);

        Building loaded = GameWorld.Spot(1, 3).tower;
        Assert.Equal(2, loaded.GetLevel());
        Assert.Equal(1, loaded.settlerHandler.currentNumberOfSettlers);
        // Spot (0, 3) was never cleared, so it must still carry nature after loading.
        Assert.True(GameWorld.Spot(0, 3).IsOccupiedByNature());
        Assert.Equal(2, GameWorld.Base(1).GetLevel());
        Assert.Equal(resources, ResourceController.controller.GetResourceCount());
        Assert.Equal(caps, ResourceController.controller.GetResourceMax());
    }

    // A tower whose prefab has no settler handler.
    private static void SettlerlessTowerWorld()
    {
        GameWorld.Build(false, () => GameWorld.Tower<ProjectileLauncher>(0, 20));
        // Tower 0's prefab loses its settler handler.
        PrefabController.controller.towers[0].settlerHandler = null;
    }

    [Fact]
    public void AContinuedRunRebuildsATowerWithoutSettlers()
    {
        SettlerlessTowerWorld();
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameWorld.BuyTower(GameWorld.Spot(1, 3), 0);
        MenuController.controller.inGameMenuPanel.saveButton.onClick.Invoke();

        Continue(SettlerlessTowerWorld);

        // The loaded tower comes back at level 1 even without settler data.
        Assert.Equal(1, GameWorld.Spot(1, 3).tower.GetLevel());
    }
}
