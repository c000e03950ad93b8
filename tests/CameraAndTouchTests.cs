/*
 * Drives touch input one frame per SceneryWorld.Touch call after GameWorld.StartRun, then asserts
 * what the gestures did. Single-finger drags move the camera, two-finger pinches change its
 * orthographic size, and taps or long presses act on world objects. Each gesture builds its
 * fingers with SceneryWorld.Finger from a screen position, a phase, and optionally a delta and a
 * finger argument. After a release, the tests send a call with no fingers, then run the engine so
 * that effects carried over time, such as coasting or fading, can finish.
 */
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
        GameWorld.StartRun();
        Transform camera = SceneryWorld.Camera.transform;
        Vector2 finger = new Vector2(960, 540);
        SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Began));
        // Twenty moves of (-100, -300) carry the finger 2000 pixels left and 6000 down in total,
        // far enough for z to reach the limit.
        for (int i = 0; i < 20; i++)
        {
            // Left and down: the view moves right and past the scene's back limit at 30.
            finger += new Vector2(-100, -300);
            SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Moved));
        }
        // The x at release is the baseline for the coasting check: after one more second it must
        // have grown by over 0.5 while z stays clamped at 30.
        float released = camera.position.x;
        Assert.True(released > 1f);
        Assert.Equal(30f, camera.position.z, 3);

        SceneryWorld.Touch(SceneryWorld.Finger(finger, TouchPhase.Ended));
        SceneryWorld.Touch();
        Engine.Run(1f);

        Assert.True(camera.position.x > released + 0.5f);
        Assert.Equal(30f, camera.position.z, 3);
    }

    [Fact]
    public void TwoFingersPinchZoomWithinTheBounds()
    {
        GameWorld.StartRun();
        Camera camera = SceneryWorld.Camera;
        // The expected sizes are the scene limits multiplied by this value, so 3 becomes 3 ×
        // normalize.
        float normalize = CanvasController.controller.orthographicNormalizeMultiplier;

        // The scene's zoom limits are 3 to 20.
        Pinch(30f, 12);
        Assert.Equal(3f * normalize, camera.orthographicSize, 3);
        Pinch(-30f, 12);
        Assert.Equal(20f * normalize, camera.orthographicSize, 3);

        // One finger lifts and the other drags on a little: the view moves only that little.
        Vector3 before = camera.transform.position;
        Vector2 left = new Vector2(760, 540);
        Vector2 right = new Vector2(1160, 540);
        // Both fingers go down together. The right one carries the extra argument 1 in every frame
        // so it stays apart from the left one.
        SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Began), SceneryWorld.Finger(right, TouchPhase.Began, default(Vector2), 1));
        SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Ended), SceneryWorld.Finger(right, TouchPhase.Stationary, default(Vector2), 1));
        // After the left finger is gone, the right one moves only 10 pixels, so the camera may
        // shift by less than 0.5 units.
        SceneryWorld.Touch(SceneryWorld.Finger(right + new Vector2(0, 10), TouchPhase.Moved, new Vector2(0, 10), 1));
        Assert.True(Vector3.Distance(before, camera.transform.position) < 0.5f);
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
        GameWorld.StartRun();
        MenuController menu = MenuController.controller;
        GameObject target;
        Panel panel;
        // Each tag picks an object to tap and the panel it should open; the default branch covers
        // Observatory.
        switch (tag)
        {
            case "Building":
                target = SceneryWorld.Tower(Above(0, 2)).gameObject;
                panel = menu.buildingPanel;
                break;
            case "BuildSpot":
                BuildSpot spot = GameWorld.Spot(1, 2);
                // A spot holding a tree is expected to open the nature removal panel, not a build
                // panel.
                spot.PopulateWithNature(new GameObject("Tree"), 0);
                target = spot.gameObject;
                panel = menu.natureRemovalPanel;
                break;
            case "Castle":
                target = GameWorld.Placed(tag);
                panel = menu.statistcsPanel;
                break;
            case "Portal":
                target = GameObject.Find("Portal");
                panel = menu.battleplanPanel;
                break;
            case "LastDefence":
                target = GameController.controller.lastDefence.gameObject;
                panel = menu.lastDefencePanel;
                break;
            case "LightHouse":
                target = GameWorld.Placed(tag);
                panel = menu.inGameMenuPanel;
                break;
            default:
                target = GameWorld.Placed(tag);
                panel = menu.observatoryPanel;
                break;
        }
        // The panel starts under the hidden node, so the final alpha check reads the CanvasGroup
        // of whatever parent it has after the tap.
        Assert.Same(menu.hiddenNode.transform, panel.transform.parent);

        GameWorld.Tap(target);
        // One second of engine time lets the panel finish appearing before visibility and alpha
        // are checked.
        Engine.Run(1f);

        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(1f, panel.transform.parent.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ALongPressShowsATowersRangeUntilReleasedAndOpensNoPanel()
    {
        GameWorld.StartRun();
        Building tower = SceneryWorld.Tower(Above(0, 2));
        // Pool index 0 is the ring the test expects the long press to show.
        TowerRange range = AssetPoolHandler.handler.GetTowerRange(0);
        Vector2 point = SceneryWorld.ScreenPoint(tower.transform.position);

        SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Began));
        // Forty stationary frames on the tower's screen point make the touch a long press, not a
        // tap.
        for (int i = 0; i < 40; i++)
        {
            SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Stationary));
        }
        Assert.True(range.gameObject.activeSelf);
        Assert.Equal(2f, range.transform.localScale.x, 3);
        // The ring must sit at the tower's depth, matching the tower's z.
        Assert.Equal(tower.transform.position.z, range.transform.position.z, 3);

        SceneryWorld.Touch(SceneryWorld.Finger(point, TouchPhase.Ended));
        // The empty frame after the release plus one second lets the ring fade out, and it must
        // not be counted as a tap that opens a panel.
        SceneryWorld.Touch();
        Engine.Run(1f);
        Assert.False(MenuController.controller.IsPanelVisible());
        // The ring has faded out.
        Assert.False(range.gameObject.activeSelf);
    }

    [Fact]
    public void ATapOnGoldRemovesItAndAddsOneGold()
    {
        GameWorld.StartRun();
        GameObject gold = SceneryWorld.WorldObject("Gold", Above(0, 2));
        gold.SetActive(true);
        // The gold count is read by indexing the resource array with the Gold enum value.
        int before = ResourceController.controller.GetResourceCount()[(int)Resource.Gold];

        GameWorld.Tap(gold);

        // Comparing with == null relies on Unity's equality, which reports a destroyed object as
        // null.
        Assert.True(gold == null);
        Assert.Equal(before + 1, ResourceController.controller.GetResourceCount()[(int)Resource.Gold]);
    }

    // A point just above the land, over which taps hit the object rather than the tile.
    private static Vector3 Above(float x, float z)
    {
        // One unit above Land.groundY lifts the point off the tile surface.
        return new Vector3(x, Land.groundY + 1f, z);
    }

    // Both fingers move apart (positive) or together (negative) by the given pixels each frame.
    private static void Pinch(float spread, int frames)
    {
        Vector2 left = new Vector2(760, 540);
        Vector2 right = new Vector2(1160, 540);
        SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Began), SceneryWorld.Finger(right, TouchPhase.Began, default(Vector2), 1));
        for (int i = 0; i < frames; i++)
        {
            // With spread 30 the step is (15, 0), so each finger moves 15 pixels and the gap
            // changes by 30 a frame; the deltas passed match those moves.
            Vector2 step = new Vector2(spread / 2f, 0);
            left -= step;
            right += step;
            SceneryWorld.Touch(SceneryWorld.Finger(left, TouchPhase.Moved, Vector2.zero - step), SceneryWorld.Finger(right, TouchPhase.Moved, step, 1));
        }
        // A call with no fingers ends the gesture, so the next Pinch starts from fresh touches.
        SceneryWorld.Touch();
    }
}
