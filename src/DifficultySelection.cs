/*
 * One entry of the difficulty picker: Setup fills in the icon, name and multiplier text and hooks
 * the button to start a new game with that difficulty. The entry stays invisible and disabled
 * until Show fades it in after a delay and then enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DifficultySelection : MonoBehaviour
{
    [Header("Components")]
    public Image difficultyImage;
    public TextMeshProUGUI difficultyTitle;
    public TextImagePair difficultyDescription;
    public Button button;

    [Header("Animation Variables")]
    public CanvasGroup canvasGroup;
    public float displayDuration;

    // -----
    // Setup
    // ------

    public void Setup(Difficulty difficulty)
    {
        difficultyImage.sprite = difficulty.ToSprite();
        difficultyTitle.text = difficulty.ToString();
        difficultyDescription.SetText(GameController.controller.GetDifficultyMultiplier(difficulty) + " x");
        canvasGroup.alpha = 0;

        // listener
        button.onClick.AddListener(() => { GameController.controller.NewGame(difficulty); } );

        // Setup adds one more listener on every call and leaves the button off until ShowRoutine
        // ends.
        SetInteractable(false);
    }

    public void SetInteractable(bool interactable)
    {
        button.interactable = interactable;
    }

    public void Hide()
    {
        canvasGroup.alpha = 0;
    }

    public void Show(float delay)
    {
        StartCoroutine(ShowRoutine(delay));
    }

    private IEnumerator ShowRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        AudioHandler.handler.PlayPaperFlickSound(false);

		float t = 0f;

		while(t < 1f)
		{
			canvasGroup.alpha = t;

			yield return null;

			t += Time.deltaTime / displayDuration;
		}

        canvasGroup.alpha = 1f;

        // The button turns on only once the entry is fully visible.
        SetInteractable(true);
    }
}
