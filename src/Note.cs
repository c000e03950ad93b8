/*
 * Base class for notes that fade a CanvasGroup in and out and show the last defence's life as text
 * and a fill bar. Show and ShowAnimated activate the object, fade in after showDelay and then
 * enable interaction. Hide blocks input straight away, fades out, and only then calls the
 * subclass's ClearContent and deactivates the object. Subclasses call the UpdateLastDefence
 * methods to animate the life values themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class Note : MonoBehaviour
{
    [Header("Main Components")]
    public Button closeButton;

    [Header("Last Defence Information Variables")]
    public GameObject lastDefenceLifePanel;
    public Image lastDefenceLifeFillImage;
    public TextMeshProUGUI lastDefenceLifeStatus;
    public TextMeshProUGUI lastDefenceLifeDiff;
    public float animationDuration;

    [Header("Show Variables")]
    public float showDelay;
    public float showAnimationDuration;

    /// <summary>
    /// This is cached in Awake, so subclasses that override Awake have to call base.Awake before
    /// any show or hide.
    /// </summary>
    private CanvasGroup canvasGroup;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    protected void Show(bool destroyed, float lastDefenceLife, float lastDefenceMaxLife, bool enableCloseButtonOnShow)
    {
        gameObject.SetActive(true);
        if (destroyed)
        {
            ShowDestroyedText();
        }
        else
        {
            lastDefenceLifePanel.SetActive(true);
            // Both values are truncated, and the fill is their ratio; for example, 99.6 of 150
            // shows "99/150" with a fill of 0.664.
            lastDefenceLifeStatus.text = (int)lastDefenceLife + "/" + (int)lastDefenceMaxLife;
            lastDefenceLifeFillImage.fillAmount = lastDefenceLife / lastDefenceMaxLife;
        }

        StartCoroutine(ToggleVisibilityRoutine(true, enableCloseButtonOnShow));
    }

    protected void Hide()
    {
        // Input is blocked before the fade starts, so the note cannot be clicked while it fades
        // out.
        closeButton.interactable = false;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        StartCoroutine(ToggleVisibilityRoutine(false, false));
    }

    /// <summary>
    /// Unlike Show, this leaves the last defence panel to the caller and can pause the game once
    /// the show delay has passed.
    /// </summary>
    protected void ShowAnimated(bool destroyed, float lastDefenceLife, float lastDefenceMaxLife, float lastDefenceOldLife, bool enableCloseButtonOnShow, bool pause)
    {
        gameObject.SetActive(true);

        StartCoroutine(ToggleVisibilityRoutine(true, enableCloseButtonOnShow, pause));
    }

    private void ShowDestroyedText()
    {
        lastDefenceLifePanel.SetActive(false);
    }

    protected void UpdateLastDefenceVisuals(float lastDefenceCurrentLife, float lastDefenceMaxLife, float diff, bool plusSign = false)
    {
        UpdateLastDefenceText(lastDefenceCurrentLife, lastDefenceMaxLife, diff, plusSign);
        UpdateLastDefenceImageFill(lastDefenceCurrentLife, lastDefenceMaxLife);
    }

    protected void UpdateLastDefenceText(float lastDefenceCurrentLife, float lastDefenceMaxLife, float diff, bool plusSign = false)
    {
        lastDefenceLifeStatus.text = Mathf.RoundToInt(lastDefenceCurrentLife) + "/" + (int)lastDefenceMaxLife;
        // Only positive values get an explicit "+"; negative numbers already carry "-". So a diff
        // of -12 shows "-12", and 12 with plusSign shows "+12".
        lastDefenceLifeDiff.text = plusSign ? "+" + Mathf.RoundToInt(diff) : Mathf.RoundToInt(diff).ToString();
    }

    protected void UpdateLastDefenceImageFill(float lastDefenceCurrentLife, float lastDefenceMaxLife)
    {
        lastDefenceLifeFillImage.fillAmount = lastDefenceCurrentLife / lastDefenceMaxLife;
    }

    /// <summary>
    /// Coroutine that toggles the visiblity of the different note parts.
    /// </summary>
    /// <param name="show">If true, the visibility is oned. False means off.</param>
    /// <param name="enableCloseButtonOnShown">Should the close button be enabled once it is shown?</param>
    /// <returns></returns>
    private System.Collections.IEnumerator ToggleVisibilityRoutine(bool show, bool enableCloseButtonOnShown, bool pause = false)
    {
        // Only showing waits showDelay; hiding starts immediately.
        yield return new WaitForSeconds(show ? showDelay : 0f);

        if (pause)
        {
            GameController.controller.Pause(true);
        }

        AudioHandler.handler.PlayPaperFlickSound(!show);

        // With offset 0, alpha rises from 0 to 1; with offset 1, |1 − progress| makes it fall from
        // 1 to 0.
        float offset = show ? 0f : 1f;

        for (float progress = 0f; progress < 1f; progress += Time.deltaTime / showAnimationDuration)
        {
            canvasGroup.alpha = Mathf.Abs(offset - progress);
            yield return null;
        }

        // Sets the exact end alpha, because the loop stops before progress reaches 1.
        canvasGroup.alpha = Mathf.Abs(1f - offset);

        if (!show)
        {
            // Content is cleared only after the fade-out, so it stays visible while the note
            // fades.
            ClearContent();
            gameObject.SetActive(false);
        }
        else
        {
            closeButton.interactable = enableCloseButtonOnShown;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Clears the content of the notes.
    /// </summary>
    protected abstract void ClearContent();
}
