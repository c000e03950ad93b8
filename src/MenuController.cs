/*
 * Keeps one MenuController instance that decides which UI panel is visible when buildings, build
 * spots or landmarks are selected, and fades the resource bar along with it. Most show and hide
 * requests go through ShowPanel, which stops any running transition and starts ShowPanelRoutine.
 * That routine fades out the current panel and moves it under hiddenNode, records the new
 * selection, plays a sound, waits an optional delay, then moves the new panel under the screen or
 * world canvas group and fades it in. The building and buildSpot fields are shared selection
 * state: ResetSelect clears them, resource changes use them to refresh prices, and tutorial
 * interruptions park them for ResumeBuildingOrBuildspotSelection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own game object.
    /// </summary>
    public static MenuController controller; //used for singelton pattern

    [Header("Panels")]
    public TowerShop towerBuilder = null;
    public NatureRemovalPanel natureRemovalPanel = null;
    public BuildingPanel buildingPanel;
    public StatisticsPanel statistcsPanel;
    public BattleplanPanel battleplanPanel;
    public LastDefencePanel lastDefencePanel;
    public ObservatoryPanel observatoryPanel;
    public InGameMenuPanel inGameMenuPanel;

    [Header("Canvas Groups")]
    public CanvasGroup resourceNode;
    public CanvasGroup panelNode;
    public CanvasGroup panelWorldNode;
    public GameObject hiddenNode;

    /// <summary>
    /// Selected build spot, or one parked while a tutorial message shows; also used by the purchase
    /// and nature removal actions.
    /// </summary>
    BuildSpot buildSpot = null;
    Building building = null;
    [Header("Animation Variables")]
    public float panelToggleDuration;

    public GameObject panelFocusBlobxx;

    /// <summary>
    /// Assigned only after the show delay in ShowPanelRoutine, so IsPanelVisible stays false while
    /// a delayed panel is still waiting.
    /// </summary>
    Panel currentVisiblePanel = null;
    /// <summary>
    /// Kept so that a new request can stop a transition that is still running before starting its
    /// own.
    /// </summary>
    Coroutine panelRoutine = null;
    public float menuPanTime;

    [Header("Sound Variables")]
    public AudioClipSetup castleSelectionSound = null;
    public AudioClipSetup lighthouseSelectionSound = null;
    public AudioClipSetup observatorySelectionSound = null;
    public AudioClipSetup selectLastDefenceSound = null;
    public AudioClipSetup selectMonsterPortalSound = null;

    void Awake()
    {
        if (controller == null) //check if there already is a UIController, if not...
        {
            controller = this; //set this to UIController 
        }
        else if (controller != null) //if there is an instance already... 
        {
            Destroy(this.gameObject); //destroy the one attached to this Game Object.
        }
    }

    void Start()
    {
        // Refreshes the open price panels whenever any resource amount changes.
        ResourceController.controller.resourceChange += UpdateResourceBasedPanelsIfVisible;
    }

    public bool IsPanelVisible()
    {
        return currentVisiblePanel != null;
    }

    public bool IsBigPanelVisible()
    {
        // Only the statistics and battleplan panels count as big.
        return currentVisiblePanel == statistcsPanel || currentVisiblePanel == battleplanPanel;
    }

    /// <summary>
    /// Hides the current panel at once, with no fade, no sound and no deselection, and also turns
    /// the resource bar off.
    /// </summary>
    public void Reset()
    {
        if (currentVisiblePanel != null)
        {
            // The panel's parent is whichever canvas group it was shown under; zeroing that group
            // keeps it invisible until the next panel fades it in.
            var currentPanelNode = currentVisiblePanel.transform.parent.GetComponent<CanvasGroup>();
            currentPanelNode.alpha = 0.0f;

            currentVisiblePanel.transform.SetParent(hiddenNode.gameObject.transform, false);
            currentVisiblePanel.Hide();
            currentVisiblePanel = null;
        }

        resourceNode.alpha = 0;
        resourceNode.gameObject.SetActive(false);
    }

    public void ShowBuildingPanelForBuilding(Building building)
    {
        // When the tutorial call returns true, the panel is not opened; the building is parked
        // instead so ResumeBuildingOrBuildspotSelection can reopen it later.
        if (!StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.BuildingSelection))
        {
            // Clicking the building that is already selected does nothing.
            if (building.IsSelectable() && this.building != building)
                ShowPanel(building.transform.position, building, null, building.selectionAudio, buildingPanel);
        }
        else
        {
            HidePanels();
            // Assigned after HidePanels because the hide routine calls ResetSelect before its
            // first yield, which would otherwise clear this field straight away.
            this.building = building;
        }
    }

    public void HideBuildingPanelForBuilding(Building building)
    {
        if (this.building == building && currentVisiblePanel == buildingPanel)
            HidePanels();
    }

    public bool ShowTowerBuilderForBuildSpot(BuildSpot buildSpot)
    {
        // Build spots covered by nature open the removal panel and return false; every other case
        // returns true, whether a panel opened or the tutorial interrupted.
        if (buildSpot.IsOccupiedByNature())
        {
            ShowPanel(buildSpot.transform.position, null, buildSpot, null, natureRemovalPanel);
            return false;
        }

        //check if tutorial in menu,,, Repeat tutorial message
        if (!StatisticsController.controller.tutorial.ShowNonLinearTutorialMessage(NonLinearTutorialType.BuildSpotSelection))
        {
            // ShowPanelRoutine records the spot and selects it; the tower panel receives only the
            // position.
            ShowPanel(buildSpot.transform.position, null, buildSpot, null, towerBuilder);
        }
        else
        {
            HidePanels();
            // Set after HidePanels for the same reason as the parked building above.
            this.buildSpot = buildSpot;
            buildSpot.Select(true);
        }

        return true;
    }

    public void ResumeBuildingOrBuildspotSelection()
    {
        // Each field is cleared before the call so that the same-building check does not reject it
        // and a repeated tutorial message can park it again. A building takes priority over a
        // build spot.
        if (building != null)
        {
            var selectedBuilding = building;
            building = null;
            ShowBuildingPanelForBuilding(selectedBuilding);
        }
        else if (buildSpot != null)
        {
            var selectedBuildSpot = buildSpot;
            buildSpot = null;
            ShowTowerBuilderForBuildSpot(selectedBuildSpot);
        }
    }

    /// <summary>
    /// The completion and game-over flags are set on the panel before the transition starts; delay
    /// becomes the wait before the panel fades in.
    /// </summary>
    public void ShowStatisticsPanel(Vector3 worldPosition, bool playSound, float delay = 0, bool openWithGameCompletion = false, bool openWithGameOver = false)
    {
        if (openWithGameCompletion)
        {
            statistcsPanel.SetGameCompleteFlag();
        }

        if (openWithGameOver)
        {
            statistcsPanel.SetGameOverFlag();
        }

        ShowPanel(worldPosition, null, null, playSound ? castleSelectionSound : null, statistcsPanel, delay);
    }

    public void ShowBattleplan(Vector3 worldPosition)
    {
        ShowPanel(worldPosition, null, null, selectMonsterPortalSound, battleplanPanel);
    }

    public void ShowLastDefencePanel(LastDefence lastDefence, Vector3 worldPosition)
    {
        // The last defence refreshes its panel contents before the panel is faded in.
        lastDefence.UpdatePanel();
        ShowPanel(worldPosition, null, null, selectLastDefenceSound, lastDefencePanel);
    }

    public void ShowObservatoryPanel(Vector3 worldPosition)
    {
        ShowPanel(worldPosition, null, null, observatorySelectionSound, observatoryPanel);
    }

    public void ShowInGameMenuPanel(Vector3 worldPosition)
    {
        ShowPanel(worldPosition, null, null, lighthouseSelectionSound, inGameMenuPanel);
    }

    public void HidePanels()
    {
        // With no panel given, ShowPanel only acts if a panel is visible. The routine then fades
        // it out, and because the next panel is null the resource bar fades to full alpha.
        ShowPanel(Vector3.zero, null, null, null);
    }

    /// <summary>
    /// Same end state as HidePanels, but with no fade or sound.
    /// </summary>
    public void InstantlyHidePanels()
    {
        if (currentVisiblePanel != null)
        {
            ResetPanelVisibility();
        }

        ResetSelect();
    }

    public void ExecuteTowerPurchase(Building towerPurchased)
    {
        if (buildSpot != null)
        {
            // The price is read from the LevelHandler on the prefab and charged at the spot's
            // position before the tower is created.
            ResourceController.controller.RemoveResources(towerPurchased.GetComponent<LevelHandler>().GetPrice(), buildSpot.transform.position);

            // The tower is parented under the build spot and then takes its place through
            // ReplaceObject.
            Building newTower = Instantiate(towerPurchased, buildSpot.gameObject.transform, false);
            newTower.ReplaceObject(buildSpot);
            HidePanels();
        }
    }

    public void ExecuteNatureRemoval()
    {
        if (buildSpot != null)
        {
            buildSpot.RemoveNature();
            HidePanels();
        }
    }

    /// <summary>
    /// Runs HideEverything over hideDuration seconds.
    /// </summary>
    public void HideUIAnimated(float hideDuration)
    {
        StartCoroutine(HideEverything(hideDuration));
    }

    public void ShowResourceBar(bool show)
    {
        StartCoroutine(ShowResourceBarRoutine(show));
    }

    /// <summary>
    /// Only one panel is refreshed: a selected building comes first, then a build spot, then the
    /// last defence panel if it is open.
    /// </summary>
    private void UpdateResourceBasedPanelsIfVisible()
    {
        if (building != null)
        {
            building.UpdatePriceInformation(buildingPanel);
        }
        else if (buildSpot != null)
        {
            towerBuilder.UpdatePricePanel();
        }
        else if (currentVisiblePanel == lastDefencePanel)
        {
            // The last defence is refreshed only when a landscape exists.
            if (GameController.controller.landscape != null)
            {
                GameController.controller.lastDefence.UpdatePricePanel();
            }
        }
    }

    private void ChangeTimeAction()
    {
        GameController.controller.ChangeTime(true);
    }

    /// <summary>
    /// Deselects both objects so their selection visuals turn off, then forgets them.
    /// </summary>
    private void ResetSelect()
    {
        if (building != null)
        {
            building.Select(false);
            building = null;
        }

        if (buildSpot != null)
        {
            buildSpot.Select(false);
            buildSpot = null;
        }
    }

    /// <summary>
    /// Callers must make sure a panel is visible; currentVisiblePanel is dereferenced without a
    /// check.
    /// </summary>
    private void ResetPanelVisibility()
    {
        var currentPanelNode = currentVisiblePanel.transform.parent.GetComponent<CanvasGroup>();
        currentPanelNode.alpha = 0.0f;

        currentVisiblePanel.transform.SetParent(hiddenNode.gameObject.transform, false);
        currentVisiblePanel.Hide();
        currentVisiblePanel = null;
    }

    private void ShowPanel(Vector3 worldPosition, Building building, BuildSpot buildSpot, AudioClipSetup panelSound, Panel panel = null, float showDelay = 0f)
    {
        // When no panel is open and none is requested, nothing happens, so the main menu is not
        // reshown.
        if (currentVisiblePanel != null || panel != null)
        {
            // Stopping the old routine keeps two routines from fading the same canvas groups at
            // once. The new routine reads the resource bar's current alpha, so it continues from
            // wherever the stopped one left off.
            if (panelRoutine != null)
            {
                StopCoroutine(panelRoutine);
            }

            panelRoutine = StartCoroutine(ShowPanelRoutine(worldPosition, building, buildSpot, showDelay, panelSound, panel));
        }
    }

    IEnumerator ShowPanelRoutine(Vector3 worldPosition, Building building, BuildSpot buildSpot, float showDelay, AudioClipSetup panelSound, Panel panel = null)
    {
        if (currentVisiblePanel != null)
        {
            // Runs synchronously inside StartCoroutine, before the first yield.
            ResetSelect();

            CanvasGroup currentPanelNode = currentVisiblePanel.transform.parent.GetComponent<CanvasGroup>();

            float resourceNodeStartAlpha = resourceNode.alpha;
            // During fade-out the resource bar already moves toward the next panel's setting; when
            // only hiding, it fades to 1.
            float resourceNodeEndAlpha = panel != null && panel.hideResourceBar ? 0f : 1f;

            AudioHandler.handler.StopBuildingSound();
            AudioHandler.handler.PlayPaperFlickSound(true);

            // t rises by deltaTime/panelToggleDuration each frame. For example, 0.25 s at 60 fps
            // gives about 15 frames; a duration of 0 makes t infinite after the first frame and
            // ends the loop.
            for (float t = 0; t < 1; t += Time.deltaTime / panelToggleDuration)
            {
                currentPanelNode.alpha = Mathf.Lerp(1, 0, t);
                resourceNode.alpha = Mathf.Lerp(resourceNodeStartAlpha, resourceNodeEndAlpha, t);
                yield return null;
            }

            resourceNode.alpha = resourceNodeEndAlpha;
            // Sets the group alpha to 0 exactly, which the loop stops just short of.
            ResetPanelVisibility();
        }

        // The new selection is recorded and selected before the delay, so it appears selected
        // while the panel is still waiting.
        if (panel != null)
        {
            if (building != null)
            {
                this.building = building;
                this.building.Select(true);
                this.buildingPanel.ShowForBuilding(this.building);
            }

            if (buildSpot != null)
            {
                this.buildSpot = buildSpot;
                this.buildSpot.Select(true);
                // Nature-covered spots also hand the spot itself to the removal panel.
                if (this.buildSpot.IsOccupiedByNature())
                {
                    this.natureRemovalPanel.Show(this.buildSpot);
                }
            }

            if (panelSound != null)
            {
                AudioHandler.handler.PlayBuildingSound(panelSound);
            }

            yield return new WaitForSeconds(showDelay);

            this.currentVisiblePanel = panel;

            // Panels with placeInWorld go under the world-space canvas group; all others go under
            // the screen group.
            var currentPanelNode = panel.placeInWorld ? panelWorldNode : panelNode;

            this.currentVisiblePanel.transform.SetParent(currentPanelNode.gameObject.transform, false);
            // Show runs only after the frame in which the panel was moved under its new parent has
            // ended.
            yield return new WaitForEndOfFrame();

            panel.Show(worldPosition);
            AudioHandler.handler.PlayPaperFlickSound(false);

            float resourceNodeStartAlpha = resourceNode.alpha;
            float resourceNodeEndAlpha = panel.hideResourceBar ? 0f : 1f;

            //animate the alpha changing process to transition between the canvas groups
            for (float t = 0; t < 1; t += Time.deltaTime / panelToggleDuration)
            {
                // Here currentPanelNode is the destination group, faded from 0 to 1.
                currentPanelNode.alpha = Mathf.Lerp(0, 1, t);
                resourceNode.alpha = Mathf.Lerp(resourceNodeStartAlpha, resourceNodeEndAlpha, t);
                yield return null;
            }

            // Sets the exact end values, since the loop exits before t reaches 1.
            currentPanelNode.alpha = 1;
            resourceNode.alpha = resourceNodeEndAlpha;
        }
        else if (!GameController.controller.gameStarted) //ensure that the MainMenuPanel doesn't disappear when starting the game while showing the menu.
        {
            // Reached only when hiding. Reshowing the main menu here happens only before the game
            // has started.
            GameController.controller.ShowMainMenu(false);
        }
    }

    IEnumerator ShowResourceBarRoutine(bool show)
    {
        // The bar is activated before fading in so it is visible during the fade.
        if (show)
        {
            resourceNode.gameObject.SetActive(true);
        }

        float endAlpha = show ? 1 : 0;
        float startAlpha = resourceNode.alpha;

        for (float t = 0; t < 1; t += Time.deltaTime / panelToggleDuration)
        {
            resourceNode.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
            yield return null;
        }

        resourceNode.alpha = endAlpha;

        // The bar is deactivated only after it has fully faded out.
        if (!show)
        {
            resourceNode.gameObject.SetActive(false);
        }
    }

    public IEnumerator HideEverything(float hideDuration)
    {
        // Only the references are cleared; the panels are not hidden, moved or deselected, so
        // later requests treat the UI as empty.
        currentVisiblePanel = null;
        building = null;
        buildSpot = null;

        //animate the alpha changing process to animate a fade out to black
        for (float t = 0; t < 1; t += Time.deltaTime / hideDuration)
        {
            // All three groups fade together. With hideDuration 2, alpha reaches 0.5 after about 1
            // second.
            var alpha = 1 - t;
            resourceNode.alpha = alpha;
            panelNode.alpha = alpha;
            panelWorldNode.alpha = alpha;
            yield return null;
        }

        // Only the resource bar is deactivated; the two panel groups keep whatever alpha the last
        // frame left them at.
        resourceNode.gameObject.SetActive(false);
    }
}
