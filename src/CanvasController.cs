/*
 * Keeps one persistent UI canvas in step with an orthographic world camera and places UI elements
 * over world positions. Awake keeps the first instance as the static controller and runs Reset,
 * which sizes the camera to the canvas and caches the scale values used later for clamping. Every
 * world-to-canvas mapping goes through the main camera's screen projection, and its result is
 * written straight into transform.position. LateUpdate moves canvasWorldCenter back over the world
 * origin each frame. Children are parented under informationNode, buildingInformationNode or
 * canvasWorldCenter, and the fade and pulse coroutines are kept in fields so that a new call can
 * stop the running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasController : MonoBehaviour
{
    /// <summary>
    /// Static instance set by the first Awake. Reset and several methods read it, so they depend on
    /// Awake having run.
    /// </summary>
    public static CanvasController controller;

    public AchievementPopUpHandler achievementPopUpHandler;
    /// <summary>
    /// World-space half-extent along x. Reset places the left and right borders at -worldWidth and
    /// +worldWidth, and GetLengthOutsideCanvas projects them to clamp UI elements.
    /// </summary>
    public float worldWidth;

    [Header("Canvas Nodes")]
    public GameObject canvasWorldCenter;
    public CanvasGroup informationNode;
    public GameObject buildingInformationNode;
    public GameObject panelNode;

    [Header("Animation Variables")]
    public float informationNodeFadeTime;

    [Header("Size Variables")]
    public Rect canvasRect;
    public float orthographicWidth;
    /// <summary>
    /// Set by Reset to the new orthographic size divided by the camera's previous one. For example,
    /// a previous size of 5 and a new size of 5.625 give 1.125. A second Reset on the same canvas
    /// gives 1, because the size has already been adjusted.
    /// </summary>
    public float orthographicNormalizeMultiplier;
    /// <summary>
    /// Screen pixels per reference-resolution unit on each axis. For example, a 2560-pixel-wide
    /// screen over a 1920 reference gives x of about 1.333. It converts widths and offsets given in
    /// reference units into the pixel space that WorldToCanvasPoint returns.
    /// </summary>
    public Vector2 screenScale;

    #region PrivateVariables
    private Coroutine showInformationNodeRoutine;
    private Coroutine scaleWorldCenterRoutine;
    /// <summary>
    /// Base scale recorded at the start of each ScaleWorldCenterCoroutine, so an interrupted pulse
    /// can be undone.
    /// </summary>
    private Vector3 worldCenterOriginalScale;
    private Vector3 worldCenter;
    private Vector3 worldRightBorder;
    private Vector3 worldLeftBorder;

    /// <summary>
    /// World x used in place of the real x by the ignore-horizontal placement. It stays 0 until
    /// SetTemporaryPositionOffsetX changes it.
    /// </summary>
    private float temporaryOffsetX;
    private Camera mainCamera;
    #endregion

    #region Unity Functions

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        // The first instance survives scene loads and becomes the controller. Any later instance
        // destroys its own GameObject.
        if (controller == null)
        {
            //if not, set instance to this
            DontDestroyOnLoad(gameObject);
            controller = this;
            // Reset runs only after controller is assigned, because it reads canvasRect through
            // controller.
            Reset();
        }
        else if (controller != null)
        {
            Destroy(gameObject);
        }
    }
    #endregion
    #region Public Functions
    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so the anchor follows camera moves made earlier in
        // the same frame.
        UpdateCanvasWorldCenterTransform();
    }

    public Camera GetMainCamera()
    {
        return mainCamera;
    }

    /// <summary>
    /// Needs a RectTransform and a CanvasScaler on this object and a camera tagged MainCamera.
    /// </summary>
    public void Reset()
    {
        canvasRect = gameObject.GetComponent<RectTransform>().rect;
        mainCamera = Camera.main;
        // Picks the size at which the visible half-width in world units equals orthographicWidth
        // at the canvas aspect ratio. For example, orthographicWidth 10 on a 1920×1080 canvas
        // gives 10 / 1920 × 1080 = 5.625.
        float newOrthographicSize = orthographicWidth / controller.canvasRect.width * controller.canvasRect.height;
        // The ratio has to be taken before the next line overwrites the camera's size.
        orthographicNormalizeMultiplier = newOrthographicSize / mainCamera.orthographicSize;
        mainCamera.orthographicSize = newOrthographicSize;
        

        worldCenter = new Vector3(0, 0);
        worldRightBorder = Vector3.right * worldWidth;
        worldLeftBorder = Vector3.right * -worldWidth;

        CanvasScaler scaler = GetComponent<CanvasScaler>();
        // Screen sizes are ints but referenceResolution is a float vector, so the division keeps
        // its fraction.
        screenScale = new Vector2(Screen.width / scaler.referenceResolution.x, Screen.height / scaler.referenceResolution.y);

        UpdateCanvasWorldCenterTransform();
    }

    public void SetTemporaryPositionOffsetX(float x)
    {
        temporaryOffsetX = x;
    }

    public Vector2 WorldToCanvasPoint(Vector3 worldPoint)
    {
        // Returns the camera's screen pixel position, and converting to Vector2 drops the depth.
        // Callers assign this result directly to transform.position.
        return mainCamera.WorldToScreenPoint(worldPoint);
    }

    public Vector2 WorldToCanvasPointRelativeToScreenCenter(Vector3 worldPoint)
    {
        Vector2 canvasPoint = WorldToCanvasPoint(worldPoint);
        // Moves the origin to the middle of the canvas rect. With a 1920×1080 canvas, a point
        // projected to (960, 540) returns (0, 0).
        return canvasPoint - new Vector2(canvasRect.width/2, canvasRect.height/2);
    }

    public void AddChild(GameObject child, bool worldPositionStays = false)
    {
        child.transform.SetParent(gameObject.transform, worldPositionStays);
    }

    public void AddChildToCanvasWorldCenter(GameObject child, Vector3 worldPosition, bool ignoreHorizontal = false)
    {
        // Position is set before SetParent, and SetParent's default keeps the world position, so
        // the child stays where it was placed.
        if (ignoreHorizontal)
        {
            // Projects at x = temporaryOffsetX, so the element follows the world point only
            // vertically. It keeps its own scale under canvasWorldCenter.
            UpdateChildCanvasWorldCenterPositionIgnoreHorizontal(child, worldPosition);
            child.transform.SetParent(canvasWorldCenter.transform);
        }
        else
        {
            UpdateChildCanvasWorldCenterPosition(child, worldPosition);
            child.transform.SetParent(informationNode.transform);
            // SetParent with the world position kept adjusts localScale. Resetting it to one makes
            // the child take on informationNode's scale, which ScaleWorldCenter sets.
            child.transform.localScale = Vector3.one;
        }


        
    }

    public void AddBuildingInformationToCanvasWorldCenter(GameObject child, Vector3 worldPosition)
    {
        UpdateChildCanvasWorldCenterPosition(child, worldPosition);
        child.transform.SetParent(buildingInformationNode.transform);
        child.transform.localScale = Vector3.one;
    }

    public void UpdateChildCanvasWorldCenterPosition(GameObject child, Vector3 worldPosition)
    {
        Vector2 canvasPoint = WorldToCanvasPoint(worldPosition);
        child.transform.position = canvasPoint;
        
    }

    public void UpdateChildCanvasWorldCenterPositionIgnoreHorizontal(GameObject child, Vector3 worldPosition)
    {
        Vector3 ignoreHorizontalPosition = new Vector3(temporaryOffsetX, worldPosition.y, worldPosition.z);
        Vector2 canvasPoint = WorldToCanvasPoint(ignoreHorizontalPosition);
        child.transform.position = new Vector2(canvasPoint.x, canvasPoint.y);
    }

    public void UpdateChildCanvasWorldCenterPosition(GameObject child, Vector3 worldPosition, Vector2 offset)
    {
        Vector2 canvasPoint = WorldToCanvasPoint(worldPosition);
        // offset is subtracted in screen pixels. A point at (500, 300) with offset (0, 40) lands
        // at (500, 260).
        child.transform.position = canvasPoint - offset;
    }

    public void ScaleWorldCenter(float scale)
    {
        // Scales informationNode uniformly, which also scales children added with localScale one.
        // canvasWorldCenter is not affected.
        informationNode.transform.localScale = new Vector3(scale, scale, scale);
    }

    #region CanvasAnimationFunctions

    public void ShowInformationNode(bool show)
    {
        // Stops a running fade so that two coroutines never write alpha at once. The new fade
        // starts from whatever alpha was reached.
        if (showInformationNodeRoutine != null)
        {
            StopCoroutine(showInformationNodeRoutine);
        }

        showInformationNodeRoutine = StartCoroutine(ChangeInformationNodeAlphaAnimation(show ? 1 : 0));
    }

    public void ScaleWorldCenterAnimated(float scale, float scaleDuration, float scaleWarpbackDuration)
    {
        // A running animation is stopped and the node's original scale put back, so the new one
        // starts and ends there.
        if (scaleWorldCenterRoutine != null)
        {
            StopCoroutine(scaleWorldCenterRoutine);
            canvasWorldCenter.transform.localScale = worldCenterOriginalScale;
        }
        scaleWorldCenterRoutine = StartCoroutine(ScaleWorldCenterCoroutine(scale, scaleDuration, scaleWarpbackDuration));
    }

    public void SetElementInsideCanvas(GameObject element, float width, float xOffset = 0)
    {
        // A positive result moves the element left and a negative one moves it right. z is set to
        // 0.
        float lengthToCanvasBorder = GetLengthOutsideCanvas(element, width, xOffset);
        element.transform.position = new Vector3(element.transform.position.x - lengthToCanvasBorder, element.transform.position.y, 0);
    }

    /// <summary>
    /// Returns how far the element's horizontal span, centred on its x with half-width width/2,
    /// reaches past the projected world borders. The result is positive past the right, negative
    /// past the left and 0 inside. width and xOffset are in reference units and are scaled by
    /// screenScale.x. A positive xOffset widens the allowed band on both sides.
    /// </summary>
    public float GetLengthOutsideCanvas(GameObject element, float width, float xOffset = 0)
    {
        float scaledOffset = screenScale.x * xOffset;
        float scaledWidthHalf = screenScale.x * width / 2;
        // Borders are projected on every call, so camera movement is taken into account.
        float rightMax = controller.WorldToCanvasPoint(worldRightBorder).x;
        float leftMax = controller.WorldToCanvasPoint(worldLeftBorder).x;

        
        float lengthToCanvasBorder = 0;
        // Right overflow is tested first, so an element wider than the band is only pushed back
        // from the right. Example: screenScale.x 1, width 200, rightMax 1800 and x 1750 give a
        // right edge at 1850 and a result of 50.
        if (element.transform.position.x + scaledWidthHalf > rightMax + scaledOffset)
        {
            lengthToCanvasBorder = element.transform.position.x + scaledWidthHalf - (rightMax + scaledOffset);
        }
        else if (leftMax - scaledOffset > element.transform.position.x - scaledWidthHalf)
        {
            // Example: leftMax 100, width 200 and x 150 give a left edge at 50 and a result of
            // -50, so SetElementInsideCanvas moves x to 200.
            lengthToCanvasBorder = (-1.0f) * (leftMax - scaledOffset - (element.transform.position.x - scaledWidthHalf));
        }
        return lengthToCanvasBorder;
    }

    public void AddAchievementPopUps(List<Achievement> achievements)
    {
        achievementPopUpHandler.AddAchievementPopUps(achievements);
    }
    #endregion
    #endregion

    #region private Functions

    private void UpdateCanvasWorldCenterTransform()
    {
        canvasWorldCenter.transform.position = controller.WorldToCanvasPoint(worldCenter);
    }
    #region Animation Functions

    /// <summary>
    /// The scale argument is added to each axis. From (1,1,1) with scale 0.2, the node grows to
    /// (1.2,1.2,1.2) over scaleDuration, then returns over scaleWarpbackDuration.
    /// </summary>
    private IEnumerator ScaleWorldCenterCoroutine(float scale, float scaleDuration, float scaleWarpbackDuration)
    {
        Vector3 originalScale = canvasWorldCenter.transform.localScale;
        worldCenterOriginalScale = originalScale;
        Vector3 newScale = new Vector3(originalScale.x + scale, originalScale.y + scale, originalScale.z + scale);

        // Each frame t advances by the fraction of the duration that has elapsed, so the loop
        // spans about scaleDuration seconds and its last frame stops short of t = 1.
        for (float t = 0; t < 1; t += Time.deltaTime / scaleDuration)
        {
            canvasWorldCenter.transform.localScale = Vector3.Lerp(originalScale, newScale, t);
            yield return null;
        }

        for (float t = 0; t < 1; t += Time.deltaTime / scaleWarpbackDuration)
        {
            canvasWorldCenter.transform.localScale = Vector3.Lerp(newScale, originalScale, t);
            yield return null;
        }

        // Sets the exact original scale, because the warp-back loop ends before t reaches 1.
        // Clearing the handle tells ScaleWorldCenterAnimated that nothing needs stopping.
        canvasWorldCenter.transform.localScale = originalScale;
        scaleWorldCenterRoutine = null;
    }

    private IEnumerator ChangeInformationNodeAlphaAnimation(float endAlpha)
    {
        float currentAlpha = informationNode.alpha;
        // A zero informationNodeFadeTime makes the step infinite. The loop then runs once at t =
        // 0, and the assignment after it sets endAlpha.
        for (float t = 0; t < 1; t += Time.deltaTime / informationNodeFadeTime)
        {
            informationNode.alpha = Mathf.Lerp(currentAlpha, endAlpha, t);
            yield return null;
        }

        informationNode.alpha = endAlpha;
        showInformationNodeRoutine = null;
    }
    #endregion
    #endregion
}
