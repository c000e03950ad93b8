/*
 * Shows the day number and, at night, lets the player end the night. Show starts a slow partial
 * fill of the day image, and a click on the change button replaces that fill with a full one. Only
 * one fill coroutine is kept in imageFillAnimation, and Hide stops it. When the full fill
 * finishes, the night image is hidden and all panels are closed. During the day, the image is full
 * and the button is disabled.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class ObservatoryPanel : Panel
{
    [Header("UI Elements")]
    public TextMeshProUGUI dayNumber;

    [Header("Buttons")]
    public Button changeButton;

    [Header("Animation Variables")]
    public Image nightTimeOfDayImage;
    public Image dayTimeOfDayImage;
    public float imageIdleChangeDuration;
    public float imageChangeDuration;
    public float idleFillPercent;

    private Coroutine imageFillAnimation;

    public override void Start()
    {
        base.Start();
        changeButton.onClick.AddListener(ChangeButtonClick);
        gameObject.SetActive(false);
    }

    public override void Show(Vector3 worldPosition)
    {
        dayNumber.text = GameController.controller.GetDayNumber().ToString();

        base.Show(worldPosition);

        if(GameController.controller.GetTime() == TimeOfDay.Night)
        {
            nightTimeOfDayImage.gameObject.SetActive(true);
            // The fill is reset to 0 so each night showing animates from empty.
            dayTimeOfDayImage.fillAmount = 0;
            // At night the day image fills up to idleFillPercent as a teaser; Hide and the change
            // button stop it.
            imageFillAnimation = StartCoroutine(ChangeImage(idleFillPercent, imageIdleChangeDuration, false));

            changeButton.interactable = true;
        }
        else
        {
            dayTimeOfDayImage.fillAmount = 1;
            changeButton.interactable = false;
        }
    }

    public override void Hide()
    {
        if (imageFillAnimation != null)
        {
            StopCoroutine(imageFillAnimation);
            imageFillAnimation = null;
        }

        base.Hide();
    }

    private void ChangeButtonClick()
    {
        changeButton.interactable = false;
        // The button is disabled before the time changes so repeated clicks cannot trigger it
        // again.
        GameController.controller.ChangeTime(true);
        if (imageFillAnimation != null)
        {
            StopCoroutine(imageFillAnimation);
        }
        imageFillAnimation = StartCoroutine(ChangeImage(1, imageChangeDuration, true));
    }

    /// <summary>
    /// Each frame advances t by deltaTime / duration, so a 2 s duration at 60 fps takes about 120
    /// frames, blending from the fill at start toward endFillPercent.
    /// </summary>
    private IEnumerator ChangeImage(float endFillPercent, float duration, bool hideOnFinish)
    {
        float currentFill = dayTimeOfDayImage.fillAmount;

        for (float t = 0; t < 1; t += Time.deltaTime / duration)
        {
            dayTimeOfDayImage.fillAmount = Mathf.Lerp(currentFill, endFillPercent, t);
            yield return null;
        }
        if (hideOnFinish)
        {
            nightTimeOfDayImage.gameObject.SetActive(false);
            MenuController.controller.HidePanels();
        }

        // The loop exits before t reaches 1, so the exact end value is set here.
        dayTimeOfDayImage.fillAmount = endFillPercent;
    }
}
