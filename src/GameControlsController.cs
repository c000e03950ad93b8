/*
 * Turns touch input into movement of this object's transform, pinch zoom of the main camera's
 * orthographic size, and selection of tagged objects, and plays scripted camera paths for game
 * start, game end and the last boss. On each unpaused frame with input enabled and the pointer off
 * the UI, CheckInput routes the touch to a start, move or end handler or to HandleZoom.
 * UpdateCameraMomentum then lets the rig glide after release. clickedObject holds what the current
 * touch began on and selectedObject holds what a tap last selected. Pan bounds widen as the camera
 * zooms in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

[System.Serializable]
public class Boundary
{
    public float min, max;

    public Boundary(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

[System.Serializable]
public class MoveAnimationParameters
{
    public Vector3 moveToPosition;
    public AnimationCurve moveCurve;

    public float startDelay;
    public float duration;
}

[RequireComponent(typeof(GameEndingController))]
public class GameControlsController : MonoBehaviour
{
    [Header("Drag Control Variables")]
    public float yDragSpeed, xDragSpeed;
    public Vector2 momentumMultiplier;
    public Vector2 momentumFalloffMultiplier;

    public Boundary xBoundary, zBoundary;

    /// <summary>
    /// These are the unwidened bounds, copied in Awake. HandleZoom rebuilds the live bounds from
    /// them, so the widening doesn't compound across pinches.
    /// </summary>
    private Boundary xOriginalBoundary, zOriginalBoundary;

    [Header("Click Control Variables")]
    public float yClickThreshold = 0.01f;

    [Header("Selection Variables")]
    public LayerMask layerMask;

    /// <summary>
    /// The number of seconds a touch must stay on a Building or Portal before HandleLightSelection
    /// light-selects it.
    /// </summary>
    public float lightSelectionThreshold;

    private float selectionTime;

    private Building selectedBuilding;
    private MonsterSpawner selectedMonsterSpawner;

    [Header("Focus Variables")]
    public AnimationCurve focusSpeed;

    public float focusDuration;

    public float offset;

    public float zoomOffsetMultiplierTopHalf;
    public float zoomOffsetMultiplierBottomHalf;

    public Vector3 offsetTowers;
    public Vector3 offsetForNonTowers;
    public Vector3 offsetForBuildableBuildspots;
    public Vector3 offsetForLighthouse;

    [Header("Zoom Variables")]
    public Boundary zoomBoundary;

    /// <summary>
    /// The amount added outward to the x and z bounds at full zoom-in, scaled by
    /// CalculateZoomInAsT.
    /// </summary>
    public Vector2 boundaryZoomAddition;

    public float mobileZoomMultiplier;

    [Header("Animation Variables")]
    public MoveAnimationParameters[] newGameRoutineParameters;
    public MoveAnimationParameters[] continueGameRoutineParameters;

    public MoveAnimationParameters[] gameOverRoutineParameters;
    public MoveAnimationParameters[] gameCompleteRoutineParameters;

    public MoveAnimationParameters[] lastBossRoutineParameters;

    /// <summary>
    /// True from touch start to touch end; momentum moves the rig only while this is false.
    /// </summary>
    private bool dragEnabled;

    /// <summary>
    /// The last touch position seen. Each move frame pans by the difference from it and then
    /// replaces it.
    /// </summary>
    private Vector2 originalTouchPosition;

    private float yAccumulatedDrag;

    private Coroutine cameraPanRoutine;

    private GameObject clickedObject;
    private GameObject selectedObject;

    /// <summary>
    /// Set at touch start and cleared the first time the drag passes yClickThreshold, so selections
    /// are cleared once per touch.
    /// </summary>
    private bool newClick;

    /// <summary>
    /// The sum of viewport deltas over the current drag. UpdateCameraMomentum spends and decays it
    /// after release.
    /// </summary>
    private Vector2 momentum;

    private Camera mainCamera;

    private GameEndingController gameEndingController;

    private int fingerID = -1;

    /// <summary>
    /// Set when the pointer is over the UI and held until the first touch ends off the UI. While it
    /// is set, no pan, pinch or tap is handled.
    /// </summary>
    private bool uiTouched;

    void Awake()
    {
        xOriginalBoundary = new Boundary(xBoundary.min, xBoundary.max);
        zOriginalBoundary = new Boundary(zBoundary.min, zBoundary.max);

        mainCamera = Camera.main;
        mainCamera.depthTextureMode = DepthTextureMode.Depth;
        mainCamera.transparencySortMode = TransparencySortMode.Perspective;

        gameEndingController = GetComponent<GameEndingController>();

        fingerID = 0;
    }

    void Start()
    {
        GameController.controller.gameStartTrigger += TriggerStartGameCameraPan;

        // The zoom limits are scaled once here at startup. Every later use of zoomBoundary sees
        // the scaled values.
        zoomBoundary.min *= CanvasController.controller.orthographicNormalizeMultiplier;
        zoomBoundary.max *= CanvasController.controller.orthographicNormalizeMultiplier;
    }

    void Update()
    {
        if(!GameController.controller.paused && !GameController.controller.inputDisabled)
        {
            CheckInput();
        }
    }

    void OnDestroy()
    {
        GameController.controller.gameStartTrigger -= TriggerStartGameCameraPan;
    }

    public void ClearSelectionsAndPanels()
    {
        ClearSelection();
        MenuController.controller.HidePanels();
    }

    public void ClearSelection()
    {
        StopCameraPan();

        clickedObject = null;
        selectedObject = null;
    }

    public void PanCameraToPosition(Vector3 position, bool bottomHalfOfScreen = false, float speedMultiplier = 1.0f)
    {
        StopCameraPan();

        cameraPanRoutine = StartCoroutine(MoveCameraRelativeToPosition(position, bottomHalfOfScreen, speedMultiplier));
    }

    public void StopCameraPan()
    {
        if(cameraPanRoutine != null)
        {
            StopCoroutine(cameraPanRoutine);
        }
    }

    public void ResetCameraMomentum()
    {
        momentum = Vector3.zero;
    }

    void CheckInput()
    {
        // Returning here also skips UpdateCameraMomentum, so a glide pauses while the pointer is
        // over the UI.
        if (EventSystem.current.IsPointerOverGameObject(fingerID))
        {
            uiTouched = true;
            return;
        }

        if(uiTouched)
        {
            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
            {
                uiTouched = false;
            }
        }
        else if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // The difference is positive when the fingers move together, which adds to
            // orthographicSize and zooms out. For example, fingers 300 px apart last frame and 200
            // px apart now give a difference of 100.
            float difference = prevMagnitude - currentMagnitude;

            HandleZoom(CanvasController.controller.orthographicNormalizeMultiplier * mobileZoomMultiplier * difference);
            // The finger that stays down after the pinch drags on from where it is.
            originalTouchPosition = touchZero.phase == TouchPhase.Ended ? touchOne.position : touchZero.position;
        }
        else if (Input.touchCount > 0)
        {
            switch (Input.touches[0].phase)
            {
                case TouchPhase.Began:
                    HandleNewTouch(Input.touches[0].position);
                    break;
                case TouchPhase.Ended:
                    HandleTouchEnd(Input.touches[0].position);
                    break;
                case TouchPhase.Stationary:
                case TouchPhase.Moved:
                    HandleCurrentTouch(Input.touches[0].position);
                    break;
                default:
                    break;
            }
        }

        // This runs after the touch handling on every frame that reaches here, whether or not a
        // finger is down.
        UpdateCameraMomentum();
    }

    void HandleNewTouch(Vector2 position)
    {
        // An open panel keeps the current selection through a new touch.
        if(!MenuController.controller.IsPanelVisible())
        {
            ClearSelection();
        }

        // A new touch stops any glide immediately.
        momentum = new Vector2(0, 0);

        dragEnabled = true;
        newClick = true;

        originalTouchPosition = position;

        Ray ray = mainCamera.ScreenPointToRay(originalTouchPosition);

        RaycastHit hit;

        // Records what the touch starts on. HandleTouchEnd needs the same object under the release
        // to count a tap.
        if (Physics.Raycast(ray, out hit, 1000f, layerMask))
        {
            clickedObject = hit.collider.gameObject;
            selectionTime = 0.0f;

            // Touching another BuildSpot while a BuildSpot is selected keeps selectedObject.
            // Touching any object other than the selection clears it, so a later tap can select
            // that object afresh.
            if (selectedObject != null && clickedObject.tag == "BuildSpot" && selectedObject.tag == clickedObject.tag)
            {
                StopCameraPan();
            }
            else if(clickedObject != selectedObject)
            {
                StopCameraPan();
                selectedObject = null;
            }
        }
    }

    void HandleTouchEnd(Vector2 position)
    {
        dragEnabled = false;

        // If a long-press light selection was active, the release only ends it and no tap is
        // processed.
        if(!DisableLightSelection())
        {
            if (yAccumulatedDrag < yClickThreshold)
            {
                Ray ray = mainCamera.ScreenPointToRay(position);

                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 1000f, layerMask) && clickedObject == hit.collider.gameObject)
                {
                    HandleGameObjectClick(hit.collider.gameObject);
                }
                else
                {
                    // A tap on nothing clickable, or one that ends on a different object, closes
                    // the selection unless it ends on the UI.
                    if(selectedObject != null && !EventSystem.current.IsPointerOverGameObject(fingerID))
                    {
                        ClearSelectionsAndPanels();
                    }
                }
            }
        }

        // Both values are reset so the next touch starts with no clicked object and no accumulated
        // drag.
        clickedObject = null;
        yAccumulatedDrag = 0;
    }

    void HandleCurrentTouch(Vector2 position)
    {
        // Stationary frames count too, so holding still builds up time toward
        // lightSelectionThreshold.
        selectionTime += Time.deltaTime;

        // The rig moves opposite to the finger: a 100 px move to the right on a 1000 px wide
        // screen gives x = -0.1 in viewport units.
        Vector2 differenceVector = mainCamera.ScreenToViewportPoint(originalTouchPosition - position);

        momentum += differenceVector;

        originalTouchPosition = position;

        yAccumulatedDrag += Mathf.Abs(differenceVector.y);

        // Panning slows when zoomed in: a size of 5 with a max of 10 gives 0.5, which halves the
        // move per drag.
        float speedAssist = mainCamera.orthographicSize / zoomBoundary.max;
        
        transform.position = new Vector3
        (
            Mathf.Clamp(transform.position.x + speedAssist * xDragSpeed * differenceVector.x, xBoundary.min, xBoundary.max),
            transform.position.y,
            Mathf.Clamp(transform.position.z + speedAssist * yDragSpeed * differenceVector.y, zBoundary.min, zBoundary.max)
        );

        if(newClick)
        {
            if (yAccumulatedDrag > yClickThreshold)
            {
                newClick = false;
                ClearSelectionsAndPanels();
            }
        }

        HandleLightSelection();
    }

    void HandleZoom(float zoom)
    {
        // Pinching drops any selection and hides the panels without their animation.
        if(selectedObject != null || clickedObject != null)
        {
            ClearSelection();
            MenuController.controller.InstantlyHidePanels();
        }

        mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize + zoom, zoomBoundary.min, zoomBoundary.max);
        float zoomInAsT = CalculateZoomInAsT();
        
        // The bounds grow symmetrically with zoom-in: an original z range of -10..10,
        // boundaryZoomAddition.y of 5 and t of 0.5 give -12.5..12.5.
        zBoundary.min = zOriginalBoundary.min - zoomInAsT * boundaryZoomAddition.y;
        zBoundary.max = zOriginalBoundary.max + zoomInAsT * boundaryZoomAddition.y;

        xBoundary.min = xOriginalBoundary.min - zoomInAsT * boundaryZoomAddition.x;
        xBoundary.max = xOriginalBoundary.max + zoomInAsT * boundaryZoomAddition.x;

        // Re-clamping is needed because zooming out shrinks the bounds and can leave the rig
        // outside them.
        transform.position = new Vector3
        (
            Mathf.Clamp(transform.position.x, xBoundary.min, xBoundary.max),
            transform.position.y,
            Mathf.Clamp(transform.position.z, zBoundary.min, zBoundary.max)
        );
        // The scale is zoomBoundary.max divided by the current size, so it is 1 at full zoom-out;
        // a max of 10 and a size of 5 give 2.
        CanvasController.controller.ScaleWorldCenter(zoomBoundary.max / mainCamera.orthographicSize);

    }

    void HandleLightSelection()
    {
        // Only one light selection exists at a time, and only for an object the current touch
        // began on.
        if (selectedBuilding == null && selectedMonsterSpawner == null && clickedObject != null)
        {     
            if (selectionTime > lightSelectionThreshold)
            {
                if (clickedObject.tag == "Building")
                {
                    if (clickedObject != selectedObject)
                    {
                        MenuController.controller.HidePanels();
                        selectedBuilding = clickedObject.GetComponent<Building>();
                        selectedBuilding.LightSelect(true);
                    }
                }
                else if(clickedObject.tag == "Portal")
                {
                    // Unlike a building, a Portal is light-selected even when it is already the
                    // selected object.
                    selectedMonsterSpawner = clickedObject.GetComponent<MonsterSpawner>();
                    selectedMonsterSpawner.LightSelect(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true if it cleared a light selection. At most one of the two is set, because
    /// HandleLightSelection assigns only when both are null.
    /// </summary>
    bool DisableLightSelection()
    {
        if (selectedBuilding != null)
        {
            selectedBuilding.LightSelect(false);
            selectedBuilding = null;

            return true;
        }

        if(selectedMonsterSpawner != null)
        {
            selectedMonsterSpawner.LightSelect(false);
            selectedMonsterSpawner = null;

            return true;
        }

        return false;
    }

    float CalculateZoomInAsT()
    {
        // The reversed bounds give 0 at full zoom-out (size = max) and 1 at full zoom-in (size =
        // min), clamped to that range.
        return Mathf.InverseLerp(zoomBoundary.max, zoomBoundary.min, mainCamera.orthographicSize);
    }

    void UpdateCameraMomentum()
    {
        // The glide moves the rig only after release; during a drag, momentum just accumulates.
        if(!dragEnabled)
        {
            transform.position = new Vector3
            (
                Mathf.Clamp(transform.position.x + momentumMultiplier.x * Time.deltaTime * momentum.x, xBoundary.min, xBoundary.max),
                transform.position.y,
                Mathf.Clamp(transform.position.z + momentumMultiplier.y * Time.deltaTime * momentum.y, zBoundary.min, zBoundary.max)
            );
        }
        
        float signX = Mathf.Sign(momentum.x);
        float signY = Mathf.Sign(momentum.y);

        // The decay is linear, a fixed amount per second toward zero on each axis: x of 0.05, a
        // falloff of 1 and a 0.02 s frame give 0.03, then 0.01, then -0.01.
        momentum -= new Vector2(signX * Time.deltaTime * momentumFalloffMultiplier.x, signY * Time.deltaTime * momentumFalloffMultiplier.y);

        // A sign change means the step overshot zero, so the axis is zeroed. Mathf.Sign returns 1
        // for 0, so a zero axis also steps negative and is reset here, which keeps it at zero.
        if (Mathf.Sign(momentum.x) != signX)
        {
            momentum.x = 0;
        }

        if (Mathf.Sign(momentum.y) != signY)
        {
            momentum.y = 0;
        }
    }

    void HandleGameObjectClick(GameObject clickedObject)
    {
        // A new selection needs an object different from the current one, a day number above 0 and
        // selectionEnabled. Otherwise only the BuildSpot case at the end applies.
        if (clickedObject != selectedObject && GameController.controller.GetDayNumber() > 0 && GameController.controller.selectionEnabled)
        {
            if (clickedObject.tag == "Building")
            {
                selectedObject = clickedObject;

                Building building = selectedObject.GetComponent<Building>();

                if(building.IsSelectable())
                {
                    if(building.type != BuildingType.Tower)
                    {
                        PanCameraToPosition(clickedObject.transform.position + offsetForNonTowers);
                    }
                    else
                    {
                        PanCameraToPosition(clickedObject.transform.position + offsetTowers);
                    }

                    MenuController.controller.ShowBuildingPanelForBuilding(building);
                }
            }
            else if (clickedObject.tag == "Gold")
            {
                // Destroy takes effect at the end of the frame, so the position can still be read
                // on the next line for the gold increment.
                Destroy(clickedObject);
                ResourceController.controller.IncrementResource(Resource.Gold, 1, false, clickedObject.transform.position);
            }
            else if (clickedObject.tag == "BuildSpot")
            {
                selectedObject = clickedObject;

                BuildSpot buildSpot = selectedObject.GetComponent<BuildSpot>();

                // Only an active spot with no tower on it opens a panel.
                if (buildSpot.active && !buildSpot.IsOccupiedByTower())
                {
                    // Whether the tower builder opened decides both the offset and whether the
                    // target is framed in the lower half of the screen.
                    if(MenuController.controller.ShowTowerBuilderForBuildSpot(buildSpot))
                    {
                        PanCameraToPosition(clickedObject.transform.position + offsetForBuildableBuildspots, true);
                    }
                    else
                    {
                        PanCameraToPosition(clickedObject.transform.position + offsetForNonTowers);
                    }
                }
            }
            else if (clickedObject.tag == "Castle")
            {
                // Tapping the Castle shows statistics without changing selectedObject or panning.
                MenuController.controller.ShowStatisticsPanel(clickedObject.transform.position, true);
            }
            else if (clickedObject.tag == "Portal")
            {
                selectedObject = clickedObject;
                PanCameraToPosition(clickedObject.transform.position);
                MenuController.controller.ShowBattleplan(clickedObject.transform.position);
            }
            else if (clickedObject.tag == "Observatory")
            {
                selectedObject = clickedObject;

                ChurchTower tower = clickedObject.GetComponent<ChurchTower>();

                if(tower.Select())
                {
                    MenuController.controller.ShowObservatoryPanel(clickedObject.transform.position);
                    PanCameraToPosition(clickedObject.transform.position + offsetForNonTowers);
                }
            }
            else if(clickedObject.tag == "LastDefence")
            {
                PanCameraToPosition(clickedObject.transform.position + offsetForNonTowers);

                selectedObject = clickedObject;

                LastDefence lastDefence = selectedObject.GetComponent<LastDefence>();
                MenuController.controller.ShowLastDefencePanel(lastDefence, clickedObject.transform.position);
            }
            else if(clickedObject.tag == "LightHouse")
            {
                PanCameraToPosition(clickedObject.transform.position);

                selectedObject = clickedObject;
                MenuController.controller.ShowInGameMenuPanel(clickedObject.transform.position + offsetForLighthouse);
            }
        }
        else if(clickedObject.tag == "BuildSpot" && !GameController.controller.IsDataActive() && !GameController.controller.inputDisabled)
        {
            Land land = clickedObject.GetComponent<Land>();

            if(land != null)
            {
                land.Trigger(true);
            }

            clickedObject = null;
        }
    }

    public void TriggerStartGameCameraPan(bool continueGame)
    {
        // Subscribed to gameStartTrigger in Start. Input is enabled at once, before the pan legs
        // play.
        StartCoroutine(CameraMovementRoutine(continueGame ? continueGameRoutineParameters : newGameRoutineParameters, true));
    }

    public void TriggerGameOverCameraPan()
    {
        StopCameraPan();

        // Input stays disabled: enableInput false is passed on to the remaining legs too, and
        // nothing re-enables it at the end.
        StartCoroutine(GameEndCameraMovementRoutine(gameOverRoutineParameters, false, false));
    }

    public void TriggerGameCompleteCameraPan()
    {
        StopCameraPan();

        StartCoroutine(GameEndCameraMovementRoutine(gameCompleteRoutineParameters, false, true));
    }

    public void TriggerLastBossCameraPan()
    {
        StopCameraPan();

        // Disables input for the pan and re-enables it after the last leg.
        StartCoroutine(CameraMovementRoutine(lastBossRoutineParameters, false, 0, true));
    }

    IEnumerator MoveCameraRelativeToPosition(Vector3 position, bool bottomHalfOfScreen = false, float speedMultiplier = 1.0f)
    {
        // The zoom ratio is pushed toward 1 by the half-screen fraction: a size of 5 with a max of
        // 10 gives 0.5, and a multiplier of 0.2 makes it 0.5 + 0.5 × 0.2 = 0.6, so the target z is
        // position.z - 0.6 × offset.
        float zoomScaleMultiplier = mainCamera.orthographicSize / zoomBoundary.max;
        zoomScaleMultiplier += (1.0f - zoomScaleMultiplier) * (bottomHalfOfScreen ? zoomOffsetMultiplierBottomHalf : zoomOffsetMultiplierTopHalf);

        Vector3 startPosition = transform.position;

        Vector3 newPosition = new Vector3(Mathf.Clamp(position.x, xBoundary.min, xBoundary.max),
                                    transform.position.y,
                                    Mathf.Clamp(position.z - zoomScaleMultiplier * offset, zBoundary.min, zBoundary.max));

        // CanvasController is given the target x before the move starts.
        CanvasController.controller.SetTemporaryPositionOffsetX(newPosition.x);

        // speedMultiplier scales the duration, so values above 1 make the pan slower.
        float moveDuration = speedMultiplier * focusDuration;

        for (float t = 0; t < 1; t += Time.deltaTime / moveDuration)
        {
            transform.position = Vector3.Lerp(startPosition, newPosition, focusSpeed.Evaluate(t));

            yield return null;
        }

        // Snaps to the exact target, because the last step of t stops short of 1.
        transform.position = newPosition;
    }

    /// <summary>
    /// Plays the legs in order from startIndex. Each leg starts from wherever the rig is when its
    /// delay ends.
    /// </summary>
    IEnumerator CameraMovementRoutine(MoveAnimationParameters[] parameters, bool enableInput, int startIndex = 0, bool enableInputAfter = false)
    {
        GameController.controller.EnableInput(enableInput);

        for (int i = startIndex; i < parameters.Length; i++)
        {
            yield return new WaitForSeconds(parameters[i].startDelay);

            Vector3 startPosition = transform.position;

            Vector3 endPosition = parameters[i].moveToPosition;

            AnimationCurve curve = parameters[i].moveCurve;

            float duration = parameters[i].duration;

            float accumulatedTime = 0.0f;

            // The curve is evaluated at elapsed time divided by duration, and the position snaps
            // to the end once the duration has passed.
            while (accumulatedTime <= parameters[i].duration)
            {
                transform.position = Vector3.Lerp(startPosition, endPosition, curve.Evaluate(accumulatedTime / duration));

                accumulatedTime += Time.deltaTime;

                yield return null;
            }

            transform.position = endPosition;
        }

        if(enableInputAfter)
        {
            GameController.controller.EnableInput(true);
        }
    }

    /// <summary>
    /// This needs at least one leg. The first leg's duration is treated as seconds per unit of
    /// distance: 0.5 over a 20-unit move gives 10 s.
    /// </summary>
    IEnumerator GameEndCameraMovementRoutine(MoveAnimationParameters[] parameters, bool enableInput, bool gameComplete)
    {
        GameController.controller.EnableInput(enableInput);

        MoveAnimationParameters initialPan = parameters[0];

        Vector3 startPosition = transform.position;

        float secondsPerUnit = initialPan.duration;
        float distance = (initialPan.moveToPosition - startPosition).magnitude;
        float duration = secondsPerUnit * distance;

        yield return new WaitForSeconds(initialPan.startDelay);

        for (float t = 0; t < 1; t += Time.deltaTime / duration)
        {
            transform.position = Vector3.Lerp(startPosition, initialPan.moveToPosition, initialPan.moveCurve.Evaluate(t));

            yield return null;
        }

        transform.position = initialPan.moveToPosition;

        // The ending state is set only after the first pan arrives; the remaining legs then play
        // from index 1.
        if(gameComplete)
        {
            gameEndingController.SetGameCompleteState();
        }
        else
        {
            gameEndingController.SetGameOverState();
        }
        

        StartCoroutine(CameraMovementRoutine(parameters, enableInput, 1));
    }
}
