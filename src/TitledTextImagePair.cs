/*
 * Adds a title label to TextImagePair, which can be set alone or together with the text and image.
 */
using UnityEngine;
using TMPro;

public class TitledTextImagePair : TextImagePair
{
    public TextMeshProUGUI titleElement;

    public void SetTitle(string title)
    {
        titleElement.text = title;
    }

    public void SetTitleTextAndImage(string title, string text, Sprite image)
    {
        SetTitle(title);
        SetTextAndImage(text, image);
    }
}
