/*
 * Saves a screenshot when the button is clicked, hiding the button first so it is not in the
 * image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotter : MonoBehaviour
{
    [Header("Setup")]
    public string fileName;
    public int superSize;

    [Header("Buttons")]
    public Button screenshotButton;

    void Start()
    {
        screenshotButton.onClick.AddListener(TakeScreenshot);
    }

    private void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotRoutine());
    }

    IEnumerator TakeScreenshotRoutine()
    {
        screenshotButton.gameObject.SetActive(false);
        // Waits one frame so the hidden button is gone from the rendered frame before capture;
        // superSize multiplies the output resolution.
        yield return null;
        ScreenCapture.CaptureScreenshot(fileName, superSize);
        yield return null;
        screenshotButton.gameObject.SetActive(true);
    }
}
