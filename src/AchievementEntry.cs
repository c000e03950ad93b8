/*
 * Drives one achievement row in a list: SetInformation fills the static text and the locked image
 * once, and either UpdateInformation overload later refreshes the row as progress changes. Both
 * paths end in UpdateProgressBar while the goal is unmet, or in UpdateCompletion, which swaps in
 * the completed image and destroys the progress bar node. The completed sprite and the
 * hide-the-numbers flag are cached in fields, so SetInformation must run before the int overload
 * or UpdateCompletion can show the right image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntry : MonoBehaviour
{
    public Image image;
    public GameObject progressNode;
    public Image progressBar;
    public TextMeshProUGUI progressText;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    /// <summary>
    /// Held until completion so UpdateCompletion can swap it in; it is null until SetInformation
    /// runs.
    /// </summary>
    private Sprite completionSprite;
    private bool hideCompletionValue;

    /// <summary>
    /// The locked image is set first, so an unfinished entry stays on it even when
    /// setColorBackground is false and UpdateInformation changes nothing.
    /// </summary>
    public void SetInformation(Achievement achievement, bool setColorBackground)
    {
        completionSprite = achievement.image;
        image.sprite = achievement.imageBlack;
        title.text = achievement.title;
        description.text = achievement.description.Replace("NEWLINE", "\n");
        UpdateInformation(achievement, setColorBackground);
        hideCompletionValue = achievement.hideCompletionValue;
    }

    /// <summary>
    /// An achievement that is neither completed nor allowed a colour background is left as it is.
    /// </summary>
    public void UpdateInformation(Achievement achievement, bool setColorBackground)
    {
        hideCompletionValue = achievement.hideCompletionValue;
        if (achievement.completed)
        {
            UpdateCompletion();
        }
        else if (setColorBackground)
        {
            image.sprite = achievement.imageBlack;
            if (achievement.HasProgress())
            {
                UpdateProgressBar(achievement.value, achievement.valueForCompletion);
            }
            else if (progressNode != null)
            {
                Destroy(progressNode);
            }
        }
    }

    /// <summary>
    /// A completionValue of zero or less, or a value at or past the goal, counts as complete. For
    /// example (3, 10) shows a 0.3 fill with "3/10", while (10, 10) or (4, 0) completes the entry.
    /// </summary>
    public void UpdateInformation(int value, int completionValue)
    {
        if (completionValue > 0 && value < completionValue)
        {
            UpdateProgressBar(value, completionValue);
        }
        else
        {
            UpdateCompletion();
        }
    }

    public void UpdateCompletion()
    {
        image.sprite = completionSprite;
        image.color = Color.white;
        if (progressNode != null)
        {
            Destroy(progressNode);
        }
    }

    public void UpdateProgressBar(int value, int completionValue)
    {
        // The cast to float keeps the division from truncating to 0: value 3 and goal 10 give a
        // fill of 0.3.
        progressBar.fillAmount = ((float)value / completionValue);
        if (hideCompletionValue)
        {
            progressText.text = "?";
        }
        else
        {
            progressText.text = value + "/" + completionValue;
        }
    }
}
