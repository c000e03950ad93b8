/*
 * Builds a rich-text credits list from serialized sound attribution data, fades it in and scrolls
 * it from startScrollPosition to endScrollPosition. Start assembles the text in order: first the
 * per-author sound lists, then each sample collection, then the notes. Each collection nests its
 * licenses and samples through their own FormatAsRichTextString methods. The panel closes when the
 * close button is clicked or when scrolling passes nine tenths of its duration, and the closing
 * flag makes the hide start once. Hiding fades the text before the background, then destroys the
 * object and calls GameController to show the main menu.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class CreditedSoundSampleCollection
{
    public string title;
    public string sourceLink;
    public SoundSamplesPerLicense[] samplesPerLicenses;

    public string FormatAsRichTextString()
    {
        // Collection header whose title links to sourceLink. Each license block follows on its own
        // line.
        string baseText = $"<u><size=130%>Sounds from <color=#AAAAAA><b><link='{sourceLink}'>{title}</link></b></color>:</size></u>";
        
        string licenseText = string.Empty;
        foreach (var license in samplesPerLicenses)
        {
            licenseText += license.FormatAsRichTextString() + "\n";
        }
        return baseText + "\n\n" + licenseText;
    }
}

[System.Serializable]
public class SoundSamplesPerLicense
{
    public string title;
    public string licenseLink;
    public SoundSample[] samples;

    public string FormatAsRichTextString()
    {
        // License header whose title links to licenseLink, followed by each sample separated by
        // blank lines.
        string baseText = $"<u><size=120%>Under <color=#AAAAAA><b><link='{licenseLink}'>{title}</link></b></color> license:</size></u>";

        string soundsText = string.Empty;
        foreach (var sound in samples)
        {
            soundsText += sound.FormatAsRichTextString() + "\n\n";
        }
        return baseText + "\n\n" + soundsText;
    }
}

[System.Serializable]
public class SoundSample
{
    public string title;
    public string authorName;
    public string authorLink;
    public string soundName;
    public string soundLink;

    public string FormatAsRichTextString()
    {
        // Sound name linked to soundLink, with the author linked to authorLink on the next line.
        return $"<size=110%><b><link='{soundLink}'>{soundName}</link></b></size> \nby <color=#AAAAAA><b><link='{authorLink}'>{authorName}</link></b></color>";
    }
}

[System.Serializable]
public class SoundByAuthor
{
    /// <summary>
    /// Credits an author with plain sound names and no per-sound links.
    /// </summary>
    public string authorName;
    public string authorLink;
    public string[] soundNames;
}

public class CreditsDisplayer : MonoBehaviour
{
    [Header("Scroll Variables")]
    public ScrollRect creditsScroller;
    public Vector2 startScrollPosition;
    public Vector2 endScrollPosition;

    [Header("Animation Variables")]
    public float scrollDuration;
    public float hideDuration;

    [Header("Credits Setup")]
    public Button closeButton;
    public CanvasGroup creditsCanvasGroup;
    public CanvasGroup creditTextCanvasGroup;
    public TextMeshProUGUI creditsText;
    public SoundByAuthor[] soundAuthorCredits;
    public CreditedSoundSampleCollection[] soundCredits;

    [Header("End Notes")]
    public string notes;
    public string website;

    private bool closing;

    #region Unity Functions
    void Start()
    {
        //build sound credits text from the variable
        var creditsString = string.Empty;

        foreach (var soundAuthor in soundAuthorCredits)
        {
            creditsString += $"\n<u><size=130%>Sounds by <color=#AAAAAA><b><link='{soundAuthor.authorLink}'>{soundAuthor.authorName}</link></b></color>:</size></u>\n\n";

            foreach (var sound in soundAuthor.soundNames)
            {
                creditsString += $"<b>{sound}</b>\n";
            }
            creditsString += "\n";
        }

        foreach (var sampleCollection in soundCredits)
        {
            creditsString += sampleCollection.FormatAsRichTextString() + "\n\n";
        }

        creditsString += $"<size=90%>{notes}\n{website}</size>";
        creditsText.text = creditsString;

        // The scroll position is set before the coroutines start, so the first frame shows the
        // start.
        creditsScroller.normalizedPosition = startScrollPosition;

        closeButton.onClick.AddListener(CloseButtonClick);
        StartCoroutine(ShowRoutine());
        StartCoroutine(ScrollCredits());
    }

    #endregion

    #region Button Events
    private void CloseButtonClick()
    {
        // The flag is shared with ScrollCredits, so a second click, or a click after the automatic
        // hide, starts no second hide.
        if (!closing)
        {
            StartCoroutine(HideRoutine());
            closing = true;
        }
        
    }
    #endregion
    #region Animations
    private IEnumerator ScrollCredits()
    {
        for (float t = 0; t < 1; t += Time.deltaTime / scrollDuration)
        {
            creditsScroller.normalizedPosition = Vector2.Lerp(startScrollPosition, endScrollPosition, t);
            yield return null;

            // The check comes after the yield, so the hide starts at about 90% of scrollDuration
            // and overlaps the last tenth of the scroll.
            if (!closing && t > 0.9f)
            {
                closing = true;
                StartCoroutine(HideRoutine());
            }
        }
        creditsScroller.normalizedPosition = endScrollPosition;
    }

    private IEnumerator ShowRoutine()
    {
        // The fade-in reuses hideDuration as its length.
        for (float t=0; t < 1; t+=Time.deltaTime / hideDuration)
        {
            creditsCanvasGroup.alpha = t;
            yield return null;
        }
        creditsCanvasGroup.alpha = 1;
    }

    private IEnumerator HideRoutine()
    {
        // t runs up to 1.5. The text alpha 1 - t reaches 0 at t = 1, while the panel alpha 1.5 - t
        // stays at 1 or above until t = 0.5. With hideDuration 1, the text is gone after 1 s and
        // the panel after 1.5 s.
        for (float t = 0; t < 1.5f; t += Time.deltaTime / hideDuration)
        {
            creditTextCanvasGroup.alpha = 1-t;
            creditsCanvasGroup.alpha = 1.5f-t;
            yield return null;
        }
        creditTextCanvasGroup.alpha = 0;
        creditsCanvasGroup.alpha = 0;
        // Destroy takes effect at the end of the frame, so the menu call after it still runs.
        Destroy(gameObject);
        GameController.controller.ShowMainMenu(false);
    }
    #endregion
}
