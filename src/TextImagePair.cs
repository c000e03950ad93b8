/*
 * Pairs a TextMeshPro label with an Image, setting either from strings, numbers or sprites. Every
 * text setter that goes through SetText first activates the text's GameObject, so a label hidden
 * with ShowText(false) reappears. SetTextAndColor writes the text and colour without activating
 * it. Floats use the floatFormation format string in SetText(float) and in the plus-sign
 * overloads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextImagePair : MonoBehaviour
{
    public TextMeshProUGUI textElement;
    public Image imageElement;

    /// <summary>
    /// Numeric format string for floats; an empty string gives the default format.
    /// </summary>
    public string floatFormation;

    public void SetText(string text)
    {
        ShowText(true);
        textElement.text = text;
    }

    public void SetText(float text)
    {
        ShowText(true);
        textElement.text = text.ToString(floatFormation);
    }

    public void SetTextAndColor(int text, Color color)
    {
        textElement.text = text.ToString();
        textElement.color = color;
    }

    public void ShowText(bool show)
    {
        textElement.gameObject.SetActive(show);
    }

    public void SetImage(Sprite image)
    {
        imageElement.sprite = image;
    }

    public void SetTextColor(bool white)
    {
        // true selects the neutral colour and false the negative one.
        textElement.color = white ? PrefabController.controller.neutralValueColor : PrefabController.controller.negativeValueColor;
    }

    public Sprite GetImage()
    {
        return imageElement.sprite;
    }

    public void SetTextAndImage(string text, Sprite image)
    {
        SetText(text);
        SetImage(image);
    }

    public void SetTextAndImage(int text, Sprite image)
    {
        SetText(text.ToString());
        SetImage(image);
    }

    public void SetTextAndImage(float text, Sprite image)
    {
        // Converts with the default format, not floatFormation, because it calls the string
        // overload.
        SetText(text.ToString());
        SetImage(image);
    }

    public void SetTextImageAndColor(int text, Sprite image, Color color)
    {
        SetTextAndColor(text, color);
        SetImage(image);
    }

    /// <summary>
    /// Only positive values get a "+". Negative values keep their own minus sign, and zero shows
    /// "0".
    /// </summary>
    public void SetTextWithPlusSign(int text)
    {
        SetText(text > 0 ? "+" + text.ToString() : text.ToString());
    }

    public void SetTextWithPlusSign(float text)
    {
        SetText(text > 0 ? "+" + text.ToString(floatFormation) : text.ToString(floatFormation));
    }

    public void SetTextAndImageWithPlusSign(int text, Sprite image)
    {
        SetTextWithPlusSign(text);
        SetImage(image);
    }

    public void SetTextAndImageWithPlusSign(float text, Sprite image)
    {
        SetTextWithPlusSign(text);
        SetImage(image);
    }

    /// <summary>
    /// Toggles the whole pair, unlike ShowText, which toggles only the text.
    /// </summary>
    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
