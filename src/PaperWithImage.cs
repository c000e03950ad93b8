/*
 * Sets the sprite and TextMeshPro text of a UI element, including an int overload and a mode that
 * shows a signed, coloured difference. SetText skips the write when no text component is assigned,
 * while SetTextAsDiff and SetTextScale use the component directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PaperWithImage : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI text;

    #region Public Functions
    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void SetImageAndText(Sprite sprite, string text)
    {
        SetImage(sprite);
        SetText(text);
    }

    public void SetText(string text)
    {
        if (this.text != null)
        {
            this.text.text = text;
        }
    }

    public void SetImageAndText(Sprite sprite, int text)
    {
        SetImageAndText(sprite, text.ToString());
    }

    /// <summary>
    /// Example: -3 shows "-3" in the negative colour, 5 shows "+5" in the positive colour, and 0
    /// shows "0" in white.
    /// </summary>
    public void SetTextAsDiff(int diff)
    {
        if (diff < 0)
        {
            this.text.text = diff.ToString();
            this.text.color = PrefabController.controller.negativeValueColor;
        }
        else if (diff > 0)
        {
            this.text.text = "+" + diff.ToString();
            this.text.color = PrefabController.controller.positiveValueColor;
        }
        else
        {
            this.text.text = diff.ToString();
            this.text.color = Color.white;
        }
    }

    public void SetTextScale(Vector3 newScale)
    {
        text.transform.localScale = newScale;
    }
    #endregion
}
