using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>
/// J27: touches pan, coast and zoom the camera, and taps select world objects.
/// </summary>
public class CameraAndTouchTests : EngineTest
{
    [Fact]
    public void ADragPansWithinTheLimitsAndCoastsAfterRelease()
    {
        SceneryWorld.Start();
        Transform camera = SceneryWorld.Camera.transform;
        Vector2 finger = new Vector2(960, 540);
        SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Began));
        for (int i = 0; i < 5; i++)
        {
            // Left and down: the view moves right and far past the back limit.
            finger += new Vector2(-100, -300);
            SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Moved));
        }
        float released = camera.position.x;
        Assert.True(released > 1f);
        Assert.Equal(-5f, camera.position.z, 3);

        SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Ended));
        SceneryWorld.Touch();
        Engine.Run(1f);

        Assert.True(camera.position.x > released + 0.5f);
        Assert.Equal(-5f, camera.position.z, 3);
    }

    [Fact]
    public void TwoFingersPinchZoomWithinTheBounds()
    {
        SceneryWorld.Start();
        Camera camera = SceneryWorld.Camera;
        float normalize = CanvasController.controller.orthographicNormalizeMultiplier;

        Pinch(30f, 10);
        Assert.Equal(5f * normalize, camera.orthographicSize, 3);
        Pinch(-30f, 10);
        Assert.Equal(15f * normalize, camera.orthographicSize, 3);
    }

    [Theory]
    [InlineData("Building")]
    [InlineData("BuildSpot")]
    [InlineData("Castle")]
    [InlineData("Portal")]
    [InlineData("LastDefence")]
    [InlineData("LightHouse")]
    [InlineData("Observatory")]
    public void ATapOnATaggedObjectOpensItsPanel(string tag)
    {
        SceneryWorld.Start();
        MenuController menu = MenuController.controller;
        Vector3 at = new Vector3(0, 0, 2);
        GameObject target = tag == "Portal" ? GameObject.Find("Portal") : SceneryWorld.WorldObject(tag, at);
        Panel panel;
        switch (tag)
        {
            case "Building":
                Object.Destroy(target);
                target = SceneryWorld.Tower(at).gameObject;
                panel = menu.buildingPanel;
                break;
            case "BuildSpot":
                BuildSpot spot = target.AddComponent<BuildSpot>();
                spot.Activate();
                spot.PopulateWithNature(new GameObject("Tree"), 0);
                panel = menu.natureRemovalPanel;
                break;
            case "Castle":
                panel = menu.statistcsPanel;
                break;
            case "Portal":
                panel = menu.battleplanPanel;
                break;
            case "LastDefence":
                Object.Destroy(target);
                target = SceneryWorld.LastDefence(at).gameObject;
                panel = menu.lastDefencePanel;
                break;
            case "LightHouse":
                panel = menu.inGameMenuPanel;
                break;
            default:
                ChurchTower tower = Placeholders.Fill(target.AddComponent<ChurchTower>());
                Placeholders.Child(tower.speedUpCooldownInformationObject.gameObject, "Timer").AddComponent<UnityEngine.UI.Image>();
                panel = menu.observatoryPanel;
                break;
        }
        target.SetActive(true);
        Engine.Step();
        Assert.Same(menu.hiddenNode.transform, panel.transform.parent);

        SceneryWorld.Tap(target);
        Engine.Run(1f);

        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(1f, panel.transform.parent.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ALongPressShowsATowersRangeUntilReleasedAndOpensNoPanel()
    {
        SceneryWorld.Start();
        Building tower = SceneryWorld.Tower(new Vector3(0, 0, 2));
        TowerRange range = AssetPoolHandler.handler.GetTowerRange(0);
        Vector2 point = SceneryWorld.ScreenPoint(tower.transform.position);

        SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Began));
        for (int i = 0; i < 40; i++)
        {
            SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Stationary));
        }
        Assert.True(range.gameObject.activeSelf);
        Assert.Equal(2f, range.transform.localScale.x, 3);
        Assert.Equal(tower.transform.position.z, range.transform.position.z, 3);

        SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Ended));
        SceneryWorld.Touch();
        Engine.Run(1f);
        Assert.False(MenuController.controller.IsPanelVisible());
    }

    [Fact]
    public void ATapOnGoldRemovesItAndAddsOneGold()
    {
        SceneryWorld.Start();
        GameObject gold = SceneryWorld.WorldObject("Gold", new Vector3(0, 0, 2));
        gold.SetActive(true);
        int before = ResourceController.controller.GetResourceCount()[(int)Resource.Gold];

        SceneryWorld.Tap(gold);

        Assert.True(gold == null);
        Assert.Equal(before + 1, ResourceController.controller.GetResourceCount()[(int)Resource.Gold]);
    }

    // Both fingers move apart (positive) or together (negative) by the given pixels each frame.
    private static void Pinch(float spread, int frames)
    {
        Vector2 left = new Vector2(760, 540);
        Vector2 right = new Vector2(1160, 540);
        SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Began), SceneryWorld.Finger(right, TouchPhase.Began, default(Vector2), 1));
        for (int i = 0; i < frames; i++)
        {
            Vector2 step = new Vector2(spread / 2f, 0);
            left -= step;
            right += step;
            SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Moved, Vector2.zero - step), SceneryWorld.Finger(right, TouchPhase.Moved, step, 1));
        }
        SceneryWorld.Touch();
    }
}
