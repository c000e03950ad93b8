/*
 * Tests of the day and night lighting advance the engine clock with Engine.Run or Engine.Step,
 * then read the sun and moon light components, the rain, the thunder sound and the ambient colour.
 * Each test builds or starts a world through GameWorld and reaches the cycle through
 * GameController.controller.dayNightCycler. The two game-over tests set the ending controller's
 * gameOverState before they trigger the game over, so the asserted intensity and colour come from
 * those values.
 */
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J29: day and night lights, the storm and the game-over light.
/// </summary>
public class LightingTests : EngineTest
{
    [Fact]
    public void DawnAndNightfallMoveTheLightsOverTheirDuration()
    {
        GameWorld.Build();
        DayNightCycle cycle = GameController.controller.dayNightCycler;
        Light sun = cycle.sun.lightComponent;
        Light moon = cycle.moon.lightComponent;
        cycle.SetTimeOfDayInstantly(TimeOfDay.Night);
        Assert.False(cycle.sun.gameObject.activeSelf);
        Assert.Equal(0.4f, moon.intensity, 3);

        cycle.SetTimeOfDay(TimeOfDay.Day);
        // After 0.5 s the sun is expected near half of 1 and the moon near half of 0.4, so these
        // checks treat the dawn as a blend lasting about one second.
        Engine.Run(0.5f);
        Assert.InRange(sun.intensity, 0.4f, 0.6f);
        Assert.InRange(moon.intensity, 0.15f, 0.25f);
        // Another 0.6 s brings the total to 1.1 s, past the end of the dawn, so the values must
        // now be exact and the moon's object inactive.
        Engine.Run(0.6f);
        Assert.Equal(1f, sun.intensity, 3);
        Assert.Equal(Color.white, sun.color);
        Assert.False(cycle.moon.gameObject.activeSelf);

        cycle.SetTimeOfDay(TimeOfDay.Night);
        // 1.1 s again covers the whole nightfall.
        Engine.Run(1.1f);
        Assert.Equal(0.4f, moon.intensity, 3);
        Assert.False(cycle.sun.gameObject.activeSelf);

        // Set to night at once while the dawn hides the moon: the moon stays.
        cycle.SetTimeOfDay(TimeOfDay.Day);
        Engine.Run(0.5f);
        // The instant switch comes halfway through a dawn that is hiding the moon; the extra
        // second would show any of the dawn's remaining work turning the moon off.
        cycle.SetTimeOfDayInstantly(TimeOfDay.Night);
        Engine.Run(1f);
        Assert.True(cycle.moon.gameObject.activeSelf);
        Assert.Equal(0.4f, moon.intensity, 3);
    }

    [Fact]
    public void AGameOverAtDawnEndsInTheGameOverLight()
    {
        GameWorld.StartRun();
        DayNightCycle cycle = GameController.controller.dayNightCycler;
        GameEndingController ending = GameController.controller.gameControls.GetComponent<GameEndingController>();
        // The sun's intensity is expected to end at 0.3, the last argument here, rather than at
        // the dawn's 1.
        ending.gameOverState = new LightState(Vector3.zero, new Color(1f, 0.2f, 0.1f, 1f), 0.25f, 0.3f);

        cycle.SetTimeOfDay(TimeOfDay.Day);
        // A quarter of a second into the dawn, so the game over interrupts a transition that is
        // still running.
        Engine.Run(0.25f);
        GameController.controller.TriggerGameOver();
        Engine.Run(3f);

        Assert.Equal(0.3f, cycle.sun.lightComponent.intensity, 3);
    }

    [Fact]
    public void TheStormFlashesAndThundersUntilItStops()
    {
        GameWorld.Build();
        DayNightCycle cycle = GameController.controller.dayNightCycler;
        AudioHandler audio = AudioHandler.handler;
        cycle.SetTimeOfDayInstantly(TimeOfDay.Day);
        Light sun = cycle.sun.lightComponent;

        cycle.SimulateThunder(true);
        Assert.True(cycle.rain.isPlaying);
        float brightest = 0f;
        // Twelve single steps sample the sun often enough to catch a short flash; the brightest
        // value must lie between 1.5 and 3, above the day intensity of 1.
        for (int i = 0; i < 12; i++)
        {
            Engine.Step();
            brightest = Mathf.Max(brightest, sun.intensity);
        }
        Assert.InRange(brightest, 1.5f, 3f);
        Assert.True(audio.miscSoundPlayer.isPlaying);
        // The sound playing must be the first clip of the thunder clip set.
        Assert.Same(audio.thunderClip.clips[0].clip, audio.miscSoundPlayer.clip);

        cycle.SimulateThunder(false);
        // Two seconds after the storm stops, the rain is off and the sun is back at the day
        // intensity of 1.
        Engine.Run(2f);
        Assert.False(cycle.rain.isPlaying);
        Assert.Equal(1f, sun.intensity, 3);
    }

    [Fact]
    public void GameOverTurnsTheLightAndTheAmbienceToTheGameOverState()
    {
        GameWorld.StartRun();
        DayNightCycle cycle = GameController.controller.dayNightCycler;
        cycle.SetTimeOfDayInstantly(TimeOfDay.Day);
        GameEndingController ending = GameController.controller.gameControls.GetComponent<GameEndingController>();
        ending.gameOverState = new LightState(Vector3.zero, new Color(1f, 0.2f, 0.1f, 1f), 1f, 0.3f);
        ending.gameOverAmbientColor = new Color(0.3f, 0f, 0f, 1f);
        SceneryWorld.BaseBuildingThatExplodesAtGameOver();

        GameController.controller.TriggerGameOver();
        Engine.Run(3f);

        Assert.Equal(0.3f, cycle.sun.lightComponent.intensity, 3);
        Assert.Equal(new Color(1f, 0.2f, 0.1f, 1f), cycle.sun.lightComponent.color);
        // Ambient light is global RenderSettings state, so it is read there rather than from a
        // light.
        Assert.Equal(new Color(0.3f, 0f, 0f, 1f), RenderSettings.ambientLight);
    }

    [Fact]
    public void AtGameOverTheFirstExplosionTakesColourSetupZero()
    {
        GameWorld.StartRun();
        SceneryWorld.BaseBuildingThatExplodesAtGameOver();

        GameController.controller.TriggerGameOver();
        Engine.Run(1f);

        // The explosion pool is found by its asset type among the pool handler's definitions.
        ParticleSystemAsset explosions = System.Array.Find(AssetPoolHandler.handler.particleSystemAssetDefinitions, asset => asset.type == ParticleSystemAssetType.Explosion);
        ParticleEffect explosion = explosions.instances[0];
        Assert.True(explosion.gameObject.activeSelf);
        // Instance 0 is taken as the first explosion, and the start colour of its first particle
        // system as colour setup zero, pure red here.
        Assert.Equal(new Color(1, 0, 0, 1), explosion.systems[0].main.startColor.color);
    }
}
