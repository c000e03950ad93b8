/*
 * Runs the title menu: an intro pan and fade on first show, later fades in and out, a continue
 * panel, and a collapsible difficulty picker under the new-game button. Awake stores the picker
 * grid's cell height and collapses it to zero. Start places the main rect at the pan's starting
 * point, and SetUpButtons wires the buttons and creates one DifficultySelection per difficulty
 * multiplier. Show chooses between FirstShowAnimation and ShowAnimation, and hiding through
 * ShowAnimation resets the picker to closed. The picker opens and closes through
 * ToggleNewGameDifficultyPicker, which flips difficultySelectionVisible only when its animation
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour
{
    [Header("Credits Variables")]
    public CreditsDisplayer creditsPrefab;
    
    [Header("Buttons")]
    public Button continueButton;
    public Button statsButton;
    public Button newGameButton;
    public Button creditsButton;
    public GameObject tutorialButton;
    public TextMeshProUGUI newGameButtonText;

    [Header("Difficulty Setup")]
    public DifficultySelection difficultySelectionPrefab;
    public GridLayoutGroup difficultySelectionNode;
    public CanvasGroup difficultySelectionNodeCanvasGroup;
    public float difficultySelectionDisplayDuration;
    public float difficultySelectionDeltaDuration;
    public AnimationCurve difficultySelectionVisibleCurve;
    
    private DifficultySelection[] difficultySelections;
    private bool difficultySelectionVisible;
    private float difficultySelectionNodeHeight;

    [Header("Canvas Groups")]
    public CanvasGroup continueCanvasGroup;
    public CanvasGroup statsCanvasGroup;
    public CanvasGroup buttonsCanvasGroup;

    [Header("Initial Animation Variables")]
    public float panDuration;
    public AnimationCurve panAnimationCurve;
    public CanvasGroup contentCanvasGroup;
    public CanvasGroup blackBackground;
    public RectTransform mainRect;
    public RectTransform logoRect;

    [Header("Continue Status Variables")]
    public GameObject continuePanel;
    public TextMeshProUGUI dayText;
    public Image timeOfDayImage;
    public Image difficultyImage;

    [Header("Visibility Variables")]
    public float fadeDuration;

    private CanvasGroup panel;
    private bool instantiated;

    // -----
    // Awake
    // -----

    private void Awake()
    {
        if(!instantiated)
        {
            // grab components
            panel = GetComponent<CanvasGroup>();

            // The real cell height is kept for opening the picker; a zero height keeps the picker
            // closed until then.
            difficultySelectionNodeHeight = difficultySelectionNode.cellSize.y;
            difficultySelectionNode.cellSize = new Vector2(difficultySelectionNode.cellSize.x, 0f);
        }
    }

    // -----
    // Start
    // -----

    private void Start()
    {
        // The y set below equals startY in FirstShowAnimation: a canvas 1080 high and a logo 200
        // high give -540 + 100 = -440.
        if(!instantiated)
        {
            // move mainRect accordingly
            mainRect.anchoredPosition = new Vector2(mainRect.anchoredPosition.x, -(CanvasController.controller.canvasRect.height / 2f ) + ( logoRect.rect.height / 2f ));

            SetUpButtons();

            instantiated = true;
        }
    }

    public void SetUpButtons()
    {
        // button listeners
        continueButton.onClick.AddListener(GameController.controller.ContinueGame);
        newGameButton.onClick.AddListener(() => { StartCoroutine(ToggleNewGameDifficultyPicker()); } );
        statsButton.onClick.AddListener(ToggleStatistics);
        creditsButton.onClick.AddListener(ShowCredits);

        // setup difficulty selections
        difficultySelections = new DifficultySelection[GameController.controller.difficultyMultipliers.Length];

        for(int i = 0; i < GameController.controller.difficultyMultipliers.Length; i++)
        {
            // Entries are created per multiplier and given the Difficulty whose value is their
            // index, so entry i stands for (Difficulty) i.
            difficultySelections[i] = Instantiate(difficultySelectionPrefab, difficultySelectionNode.transform);

            difficultySelections[i].Setup((Difficulty) i);
        }
    }

    // -----
    // Show
    // -----

    public void Show(bool firstShow, bool show, bool showContinue = false, int dayNumber = 0, TimeOfDay timeOfDay = TimeOfDay.Day, Difficulty difficulty = Difficulty.Normal)
    {
        // set continue stuff
        if(showContinue)
        {
            // showContinue wins over show; with neither set, the continue panel is left as it was.
            continueCanvasGroup.alpha = 1f;
            continuePanel.SetActive(true);
            dayText.text = dayNumber.ToString();
            timeOfDayImage.sprite = timeOfDay.ToSprite();
            difficultyImage.sprite = difficulty.ToSprite();
        }
        else if(show)
        {
            continueCanvasGroup.alpha = 1f;
            continuePanel.SetActive(false);
        }

        if(firstShow)
        {
            StartCoroutine(FirstShowAnimation());
        }
        else
        {
            StartCoroutine(ShowAnimation(show));
        }
    }

    private IEnumerator ToggleNewGameDifficultyPicker()
    {
        // The button is off for the whole animation, so a second click cannot start an overlapping
        // toggle.
        newGameButton.interactable = false;

        if(difficultySelectionVisible)
        {
            // Closing: the entries are disabled first, the picker fades out over
            // difficultySelectionDeltaDuration, and then the grid shrinks along the curve while
            // the other groups fade back in.
            foreach(var difficulty in difficultySelections)
            {
                difficulty.SetInteractable(false);
            }

            Vector2 startSize = difficultySelectionNode.cellSize;
            Vector2 endSize = new Vector2(difficultySelectionNode.cellSize.x, 0f);

            float t = 0f;

            while(t < 1f)
            {
                difficultySelectionNodeCanvasGroup.alpha = 1f - t;

                yield return null;

                t += Time.deltaTime / difficultySelectionDeltaDuration;
            }

            newGameButtonText.text = "New Game";

            difficultySelectionNodeCanvasGroup.alpha = 0f;

            AudioHandler.handler.PlayPaperFlickSound(true);

            t = 0f;

            while(t < 1f)
            {
                difficultySelectionNode.cellSize = Vector2.Lerp(startSize, endSize, difficultySelectionVisibleCurve.Evaluate(t));

                // canvas groups
                continueCanvasGroup.alpha = t;
                statsCanvasGroup.alpha = t;
                buttonsCanvasGroup.alpha = t;

                yield return null;

                t += Time.deltaTime / difficultySelectionDisplayDuration;
            }

            // t may overshoot 1, so end values are set outright; the node alpha returns to 1
            // because each entry hides itself, which readies the node for the next opening.
            difficultySelectionNode.cellSize = endSize;

            continueCanvasGroup.alpha = 1f;
            statsCanvasGroup.alpha = 1f;
            buttonsCanvasGroup.alpha = 1f;
            difficultySelectionNodeCanvasGroup.alpha = 1f;

            foreach(var difficulty in difficultySelections)
            {
                difficulty.Hide();
            }
        }
        else
        {
            Vector2 startSize = difficultySelectionNode.cellSize;
            Vector2 endSize = new Vector2(difficultySelectionNode.cellSize.x, difficultySelectionNodeHeight);

            AudioHandler.handler.PlayPaperFlickSound(false);

            float t = 0f;

            while(t < 1f)
            {
                difficultySelectionNode.cellSize = Vector2.Lerp(startSize, endSize, difficultySelectionVisibleCurve.Evaluate(t));

                // canvas groups
                continueCanvasGroup.alpha = 1f - t;
                statsCanvasGroup.alpha = 1f - t;
                buttonsCanvasGroup.alpha = 1f - t;

                yield return null;

                t += Time.deltaTime / difficultySelectionDisplayDuration;
            }

            newGameButtonText.text = "Back";

            difficultySelectionNode.cellSize = endSize;

            continueCanvasGroup.alpha = 0f;
            statsCanvasGroup.alpha = 0f;
            buttonsCanvasGroup.alpha = 0f;

            // Entry i starts fading in after i·difficultySelectionDeltaDuration seconds, so the
            // entries appear one after another.
            for(int i = 0; i < difficultySelections.Length; i++)
            {
                difficultySelections[i].Show(i * difficultySelectionDeltaDuration);
            }

            // Waits until the last entry is shown: 3 entries, a delta of 0.2 and a display of 0.5
            // give 0.6 + 0.5 = 1.1 seconds, past the last fade's end at 0.4 + 0.5 = 0.9.
            yield return new WaitForSeconds(( difficultySelections.Length * difficultySelectionDeltaDuration ) + difficultySelections[0].displayDuration);
        }

        // Flipped only after the animation, so the flag names the finished layout.
        difficultySelectionVisible = !difficultySelectionVisible;
        newGameButton.interactable = true;
    }

    private IEnumerator ShowAnimation(bool show, float fadeTime = 0f)
    {
        // The flick sound's argument is true when hiding.
        AudioHandler.handler.PlayPaperFlickSound(show != true);

        tutorialButton.SetActive(StatisticsController.controller.tutorial.FirstTutorialMessageHasBeenShown());

        // set button delegates to do nothing
        if(!show)
        {
            // Clicks are blocked for the whole fade-out; on show, interaction returns only after
            // the fade-in.
            panel.interactable = false;
        }

        // animation done over time
        float toggleDuration = fadeTime == 0f ? fadeDuration : fadeTime;

        // show or hide
        float offset = show ? 0f : 1f;

        float t = 0f;

        while(t < 1f)
        {
            // An offset of 0 gives alpha t for fading in; an offset of 1 gives 1 - t for fading
            // out.
            panel.alpha = Mathf.Abs(offset - t);

            yield return null;

            t += Time.deltaTime / toggleDuration;
        }

        panel.alpha = 1f - offset;

        // The reset below still runs after deactivation, since it follows in the same step with no
        // yield between.
        gameObject.SetActive(show);

        if(!show)
        {
            // Puts the picker back to closed and restores the groups it faded, so the next show
            // starts from the plain menu.
            statsCanvasGroup.alpha = 1f;
            buttonsCanvasGroup.alpha = 1f;
            newGameButton.interactable = true;
            newGameButtonText.text = "New Game";
            difficultySelectionNode.cellSize = new Vector2(difficultySelectionNode.cellSize.x, 0f);
            difficultySelectionNodeCanvasGroup.alpha = 1f;
            
            foreach(var difficulty in difficultySelections)
            {
                difficulty.Hide();
            }

            difficultySelectionVisible = false;
        }
        else
        {
            panel.interactable = true;

            GameController.controller.GameDoneResetting();
        }
    }

    private IEnumerator FirstShowAnimation()
    {   
        // The pan rises by a quarter of the canvas height: a canvas 1080 high with a logo 200 high
        // goes from -440 to -170.
        float startY = -(CanvasController.controller.canvasRect.height / 2f ) + ( logoRect.rect.height / 2f );
        float endY = -(CanvasController.controller.canvasRect.height / 4f ) + ( logoRect.rect.height / 2f );

        panel.interactable = false;

        tutorialButton.SetActive(StatisticsController.controller.tutorial.FirstTutorialMessageHasBeenShown());

        float t = 0f;

		while(t < 1f)
		{
			mainRect.anchoredPosition = new Vector2(
                mainRect.anchoredPosition.x,
                Mathf.Lerp(startY, endY, panAnimationCurve.Evaluate(t))
            );

            // The black cover fades on the same t as the pan.
            blackBackground.alpha = 1f - t;

			yield return null;

			t += Time.deltaTime / panDuration;
		}

        mainRect.anchoredPosition = new Vector2(
            mainRect.anchoredPosition.x,
            endY
        );

		blackBackground.alpha = 0f;

        AudioHandler.handler.PlayPaperFlickSound(false);

        t = 0f;

		while(t < 1f)
		{
			contentCanvasGroup.alpha = t;

			yield return null;

			t += Time.deltaTime / fadeDuration;
		}

        contentCanvasGroup.alpha = 1f;

        // update pivot, and pivots\
        Vector2 size = mainRect.rect.size;
        // Moving the pivot to the centre while shifting localPosition by the pivot change times
        // the size keeps the rect in place: pivot (0.5, 0) on an 800×600 rect gives a shift of (0,
        // -300), and subtracting it moves the pivot point up by 300.
        Vector2 deltaPivot = mainRect.pivot - new Vector2(0.5f, 0.5f);
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);

        mainRect.pivot = new Vector2(0.5f, 0.5f);

        mainRect.localPosition -= deltaPosition;

        panel.interactable = true;

        Destroy(blackBackground.gameObject);
    }

    private void ToggleStatistics()
    {
        // Opens the statistics panel and hides the menu in 0.1 seconds instead of fadeDuration.
        MenuController.controller.ShowStatisticsPanel(Vector3.zero, false, 0f, false, false);
        StartCoroutine(ShowAnimation(false, 0.1f));
    }

    private void ShowCredits()
    {
        Show(false, false);

        // Credits go under the menu's parent as a sibling, so deactivating the menu does not hide
        // them.
        Instantiate(creditsPrefab, transform.parent);
    }
}
