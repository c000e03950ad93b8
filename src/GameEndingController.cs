using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the end sequences: a game over fades the ambient light and shows statistics, while a game
/// complete shows an image, then statistics.
/// </summary>
public class GameEndingController : MonoBehaviour
{

    public Image gameEndingImagePrefab;

    // GAMEOVER AND GAMECOMPLETE RELATED VARIABLES

    [Header("Game Over Variables")]
    // Game over state for lighting and ambient color
    public LightState gameOverState;
    public Color gameOverAmbientColor;

    [Header("Game Complete Variables")]
    // The sprite to show when game is completed
    public Sprite gameCompleteImage;

    // OTHER

    [Header("Animation Related Variables")]
    // Delay between picking up the last land and showing the "Game Over/Complete" image
    public float gameEndImageShowDelay;

    // Duration to show "Game Over/Complete" after it appears
    public float gameEndImageDisplayDuration;

    public DayNightCycle lightController;

    // Ambient color of the scene at the start of the game
    private Color startRenderAmbientColor;

    // Start is called before the first frame update
    private void Start()
    {
        // Captured once in Start so Reset can restore the ambient color after a game over fade has
        // changed it.
        startRenderAmbientColor = RenderSettings.ambientLight;
        // The handler is never removed, so this object must live as long as the game controller.
        GameController.controller.resetTrigger += Reset;
    }

    // Change game state
    public void SetGameOverState()
    {
        // The UI hides over a quarter of the show delay, so it is gone before the lighting change
        // is visible.
        MenuController.controller.HideUIAnimated(0.25f * gameEndImageShowDelay);
        lightController.ChangeActiveLight(gameOverState);
        GameController.controller.TriggerBaseDestruction();
        // The ambient fade takes a quarter of the light state's duration, so it ends well before
        // the light transition does.
        StartCoroutine(GameOverRoutine(gameOverAmbientColor, 0.25f * gameOverState.duration));
    }

    public void SetGameCompleteState()
    {
        // Hiding over a tenth of the show delay keeps the UI out of the way before the completion
        // image appears.
        MenuController.controller.HideUIAnimated(0.1f * gameEndImageShowDelay);

        // Show buildings again
        Instantiate(PrefabController.controller.farmHouseBuildingPrefab, GameController.controller.buildingNode.transform, false);
        Instantiate(PrefabController.controller.foodStorageBuildingPrefab, GameController.controller.buildingNode.transform, false);

        StartCoroutine(GameCompleteRoutine());
    }

    // Custom reset functionality
    private void Reset()
    {
        RenderSettings.ambientLight = startRenderAmbientColor;
    }

    // Game over routine to fade the ambient color, play the game over sound and show the statistics panel with a delay
    private System.Collections.IEnumerator GameOverRoutine(Color color, float duration)
    {

        // Color animation
        Color startColor = RenderSettings.ambientLight;

        AudioHandler.handler.PlayGameOverJingle(false);

        // If the duration is zero, t becomes infinity after one frame, so the loop still ends
        // after a single step.
        for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
        {
            RenderSettings.ambientLight = Color.Lerp(startColor, color, t);
            yield return null;
        }
        // Sets the exact target, because the last lerp step stops short of t = 1.
        RenderSettings.ambientLight = color;

        // Wait for duration
        yield return new WaitForSeconds(gameEndImageDisplayDuration);

        // Show statistics panel
        MenuController.controller.ShowStatisticsPanel(Vector3.zero, false, 0.25f * gameEndImageShowDelay, false, true);
    }

    // Game complete routine to show "game complete", play the game complete sound and show the statistics panel with a delay
    private System.Collections.IEnumerator GameCompleteRoutine()
    {
        // Instantiate and show finish image with delay
        Image gameEndImage = Instantiate(gameEndingImagePrefab, CanvasController.controller.transform);
        // The prefab must carry an Animator with a "Show" bool parameter.
        Animator gameEndImageAnimator = gameEndImage.GetComponent<Animator>();

        // Wait for delay
        yield return new WaitForSeconds(gameEndImageShowDelay);

        AudioHandler.handler.PlayGameOverJingle(true);
        // The prefab may be saved inactive, so it is enabled only once the delay has passed.
        gameEndImage.gameObject.SetActive(true);
        gameEndImage.sprite = gameCompleteImage;
        gameEndImageAnimator.SetBool("Show", true);

        // Wait for duration
        yield return new WaitForSeconds(gameEndImageDisplayDuration);

        gameEndImageAnimator.SetBool("Show", false);

        // Show statistics panel
        MenuController.controller.ShowStatisticsPanel(Vector3.zero, false, 0.1f * gameEndImageShowDelay, true, false);
    }
}
