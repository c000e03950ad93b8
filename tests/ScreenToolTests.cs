/*
 * Drives three screen tools step by step through the engine. The screenshot button hides for the
 * frame in which the image is written and comes back one frame later. The scene loader requests
 * its scene once, on the first step, and fills its bar as the load progresses. The FPS counter's
 * label settles on the average of its frame history.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStub;
using Xunit;

/// <summary>
/// J30, J31, J32: the screenshot button, the scene loader's bar and the frames-per-second label.
/// </summary>
public class ScreenToolTests : EngineTest
{
    [Fact]
    public void TheScreenshotButtonHidesForAFrameAndAnImageIsWritten()
    {
        string file = System.IO.Path.Combine(saveFolder, "shot.png");
        ScreenShotter shotter = SceneryWorld.ScreenShotter(file, 2);
        Engine.Step();

        // The click only hides the button, and the file appears on the next step.
        shotter.screenshotButton.onClick.Invoke();
        Assert.False(shotter.screenshotButton.gameObject.activeSelf);
        Assert.False(File.Exists(file));
        Engine.Step();
        Assert.True(File.Exists(file));
        Assert.False(shotter.screenshotButton.gameObject.activeSelf);
        Engine.Step();
        Assert.True(shotter.screenshotButton.gameObject.activeSelf);
        Assert.True(new FileInfo(file).Length > 0);
    }

    [Fact]
    public void TheSceneLoaderStartsTheLoadOnceAndItsBarFollowsTheProgress()
    {
        SceneLoader loader = SceneryWorld.SceneLoader("Scenes/Game");
        SceneManager.requestedScene = null;

        Engine.Step();
        Assert.Equal("Scenes/Game", SceneManager.requestedScene);
        Assert.Equal(0f, loader.loadBar.fillAmount);
        SceneManager.requestedScene = null;

        // requestedScene was reset, so the final Null check shows that the load was not requested
        // a second time.
        Engine.Run(5f / 60f);
        Assert.Equal(0.5f, loader.loadBar.fillAmount, 3);
        Engine.Run(0.5f);
        Assert.Equal(1f, loader.loadBar.fillAmount);
        Assert.Null(SceneManager.requestedScene);
    }

    [Fact]
    public void TheFpsCounterShowsTheAverageOfItsHistory()
    {
        SceneryWorld.FpsCounter(10);

        Engine.Run(3f, 1f / 60f);
        Assert.Equal(new[] { "60" }, GUI.labels);

        // Ten frames at 30 fps: the smoothed reading and the history fall halfway behind.
        Engine.Run(10f / 30f, 1f / 30f);
        // A range is used because the reading lags between 60 and 30 while the history still holds
        // older frames.
        Assert.InRange(int.Parse(GUI.labels[0]), 35, 50);
        Engine.Run(5f, 1f / 30f);
        Assert.Equal(new[] { "30" }, GUI.labels);
    }
}
