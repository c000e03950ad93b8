/*
 * Tests the audio handler's players in a built game world. Each test builds the world or starts a
 * run through GameWorld, then changes time of day, weather, monsters, resources or menus. It
 * checks which clip each player holds, whether the player is playing, and at what volume. The
 * distance-based volumes checked here fit a linear fall-off over 60 units. Several tests shorten
 * fade-out durations or swap in longer clips, so that a fade ends or overlaps at a known moment.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J28: ambience, monster loops, event sounds and the mute button.
/// </summary>
public class AudioTests : EngineTest
{
    [Fact]
    public void TheForestFollowsTheTimeOfDayAndTheRainAndFadesWithDistance()
    {
        GameWorld.Build();
        AudioHandler audio = AudioHandler.handler;

        // The forest lies 30 past the point that the camera looks at; it is heard up to 60 away.
        audio.ChangeForestClipBasedOnTime(false);
        Engine.Step();
        Assert.Same(audio.forestClip.clip2, audio.forestSoundPlayer.clip);
        Assert.True(audio.forestSoundPlayer.isPlaying);
        // 0.5 = 1 − 30/60 under the linear fall-off.
        Assert.Equal(0.5f, audio.forestSoundPlayer.volume, 3);

        // Rain swaps in its own clip at 0.99. After the rain stops, the clip expected is clip, not
        // the clip2 chosen at the start.
        GameController.controller.dayNightCycler.SimulateThunder(true);
        Engine.Step();
        Assert.Same(audio.forestRainClip.clip, audio.forestSoundPlayer.clip);
        Assert.Equal(0.99f, audio.forestSoundPlayer.volume, 3);

        GameController.controller.dayNightCycler.SimulateThunder(false);
        Engine.Step();
        Assert.Same(audio.forestClip.clip, audio.forestSoundPlayer.clip);
        Assert.Equal(0.5f, audio.forestSoundPlayer.volume, 3);
    }

    [Fact]
    public void TheSeasideAndMountainsLoopAtTheirDistanceAndTheObservatoryRingsAtDawn()
    {
        GameWorld.Build();
        GameWorld.StartRunWithWave(new MonsterAmount(0f, GameWorld.WalkerNumber, 4, 0));
        AudioHandler audio = AudioHandler.handler;

        // Long past their clips; the camera looks 30 past the seaside and 50 short of the mountains.
        Assert.True(audio.seasideSoundPlayer.isPlaying);
        Assert.True(audio.mountainSoundPlayer.isPlaying);
        Assert.Equal(0.5f, audio.seasideSoundPlayer.volume, 3);
        // The seaside is at 1 − 30/60 = 0.5 and the mountains at 1 − 50/60 = 1/6.
        Assert.Equal(1f / 6f, audio.mountainSoundPlayer.volume, 3);

        // The observatory's panel flicks in, and at dawn its bell rings, both heard with the scene's values.
        GameWorld.StartDay();
        // The flick is checked right after StartDay, before any time runs.
        Assert.Same(audio.paperFlickClip.clip, audio.uiSoundPlayer.clip);
        Assert.True(audio.uiSoundPlayer.volume > 0f && audio.uiSoundPlayer.volume <= 1f);
        Engine.Run(1f);
        // The bell plays from a pooled source, so the pool's instances are searched for one that
        // plays the church-bell clip. Array.Find gives null when nothing matches, and the next
        // line would then throw.
        AudioSource bell = System.Array.Find(audio.audioSourcePool.instances, source => source.isPlaying && source.clip == audio.churchBellClip.clip);
        Assert.True(bell.volume > 0f && bell.volume <= 1f);

        // The portal opens with the wave and hums past its clip until the last monster is out.
        Engine.Run(1.2f);
        Assert.True(audio.monsterPortalSoundPlayer.isPlaying);
        Engine.Run(1.2f);
        Assert.False(audio.monsterPortalSoundPlayer.isPlaying);
    }

    [Fact]
    public void AMonsterTypesLoopPlaysWhileSuchMonstersLiveAndStopsWithTheLast()
    {
        GameWorld.Build();
        // The loop is looked up by the enum's int value.
        RepeatAudioClip wings = AudioHandler.handler.monsterClips[(int)MonsterSound.wings];
        Monster prefab = SceneryWorld.Monster(MonsterSound.wings);
        // There are two live monsters of the same sound type. Destroying one must leave the loop
        // playing; destroying the second must stop it.
        Monster first = Object.Instantiate(prefab);
        Monster second = Object.Instantiate(prefab);
        Engine.Run(0.5f);
        Assert.True(wings.currentSource.isPlaying);
        Assert.Same(wings.clipSetup.clip, wings.currentSource.clip);

        Object.Destroy(first.gameObject);
        Engine.Run(2f);
        Assert.True(wings.currentSource.isPlaying);

        // The source is kept before the last monster goes, because currentSource is expected to be
        // null afterwards.
        AudioSource source = wings.currentSource;
        Object.Destroy(second.gameObject);
        Engine.Run(2f);
        Assert.False(source.isPlaying);
        Assert.Null(wings.currentSource);
    }

    [Fact]
    public void NightlyResourcesSoundAfterTheirDelayAndTheCastleSoundsWhenTapped()
    {
        GameWorld.StartRun();
        AudioHandler audio = AudioHandler.handler;

        // As a resource building does at nightfall.
        ResourceController.controller.IncrementResource(Resource.Wood, 5, false, Vector3.zero, 0.5f, false);
        // At 0.25 s the sound has not started. At 0.75 s it has, past the 0.5 delay passed to
        // IncrementResource.
        Engine.Run(0.25f);
        Assert.False(audio.resourceChangeSoundPlayer.isPlaying);
        Engine.Run(0.5f);
        Assert.True(audio.resourceChangeSoundPlayer.isPlaying);
        Assert.Same(audio.resourceChangeClip.clip, audio.resourceChangeSoundPlayer.clip);

        GameWorld.Tap(GameWorld.Placed("Castle"));
        Assert.True(audio.buildingSoundPlayer.isPlaying);
        Assert.Same(MenuController.controller.castleSelectionSound.clip, audio.buildingSoundPlayer.clip);
    }

    [Fact]
    public void TheSoundButtonMutesAndUnmutes()
    {
        GameWorld.Build();
        UnityEngine.UI.Button button = SettingsController.controller.soundMuteButtonMainMenu;

        // Invoke runs the button's listeners as a click would. The first call mutes, the second
        // restores full volume.
        button.onClick.Invoke();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(PrefabController.controller.iconSoundMute, button.image.sprite);

        button.onClick.Invoke();
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void ReopeningAPanelWhileItsSoundFadesOutKeepsTheSoundsVolume()
    {
        GameWorld.StartRun();
        AudioHandler audio = AudioHandler.handler;
        // The 2 s fade outlasts the 0.5 s steps, so the second tap lands while the fade is under
        // way. The final check expects the clip's own 0.4, not a partly faded level.
        audio.fadeOutAudioDuration = 2f;
        AudioClipSetup castleSound = MenuController.controller.castleSelectionSound;
        castleSound.clip = new AudioClip("castle", 10f);
        castleSound.volume = 0.4f;
        GameObject castle = GameWorld.Placed("Castle");

        GameWorld.Tap(castle);
        Engine.Run(0.5f);
        GameWorld.Tap(castle);
        Engine.Run(0.5f);

        Assert.True(audio.buildingSoundPlayer.isPlaying);
        Assert.Equal(0.4f, audio.buildingSoundPlayer.volume, 3);
    }

    [Fact]
    public void QuittingStopsTheLaserHumAndANewWallHumsAgain()
    {
        // A run by day, when the last defence's lasers hum.
        GameWorld.StartRun();
        GameWorld.StartDay();
        AudioHandler audio = AudioHandler.handler;
        LastDefence wall = GameController.controller.lastDefence;
        Assert.True(audio.lastDefenceSoundPlayer.isPlaying);

        GameController.controller.QuitGame();
        Engine.Run(2f);
        // == is used because a destroyed Unity object compares equal to null even though the
        // reference itself is not null.
        Assert.True(wall == null);
        Assert.False(audio.lastDefenceSoundPlayer.isPlaying);

        // A new run's wall hums on its first day.
        GameWorld.NewGame(Difficulty.Normal);
        GameWorld.LayRoad();
        GameWorld.StartDay();
        Assert.True(audio.lastDefenceSoundPlayer.isPlaying);
    }

    [Fact]
    public void AJingleThatStartsWhileTheLastOneFadesOutKeepsPlaying()
    {
        GameWorld.StartRun();
        AudioHandler audio = AudioHandler.handler;
        // The fade lasts 0.5 s. The achievement starts 0.1 s into it and is checked 0.6 s later
        // (0.7 s in total), after the fade has ended, so a fade that stopped the shared player
        // would show up here.
        audio.fadeOutAudioDuration = 0.5f;
        audio.gameOverLossJingle.clip = new AudioClip("loss", 30f);
        GameController.controller.TriggerGameOver();
        StatisticsPanel statistics = MenuController.controller.statistcsPanel;
        // RunUntil is given 15 s for the accept button to become active.
        GameWorld.RunUntil(() => statistics.acceptButton.gameObject.activeInHierarchy, 15f);

        // Accepting fades the game-over jingle out; an achievement's jingle follows at once.
        Assert.True(GameWorld.Press(statistics.acceptButton));
        Engine.Run(0.1f);
        StatisticsController.controller.TriggerAchievement(AchievementType.LastDefence, 0);
        Engine.Run(0.6f);

        Assert.True(audio.uiJinglePlayer.isPlaying);
        Assert.Same(audio.achievementJingle.clip, audio.uiJinglePlayer.clip);
    }
}
