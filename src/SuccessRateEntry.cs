/*
 * Shows one row of the day reports list: a day label plus a star image and a difficulty icon for
 * each difficulty, with each slot indexed by the difficulty's integer value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SuccessRateEntry : MonoBehaviour {

    [Header("Day")]
    public TextMeshProUGUI dayText;

    [Header("Stars")]
    public Image[] successRateImages;
    public Image[] difficultyImages;

    public void SetDayInformation(int dayNumber) {
        dayText.text = dayNumber.ToString();
    }

    public void SetInformation(Difficulty difficulty, int successRate) {
        // Only this difficulty's slot changes. The success rate indexes iconStars directly, and
        // both images are tinted white.
        successRateImages[(int)difficulty].sprite = PrefabController.controller.iconStars[successRate];
        successRateImages[(int)difficulty].color = Color.white;
        difficultyImages[(int)difficulty].sprite = difficulty.ToSprite();
        difficultyImages[(int)difficulty].color = Color.white;
    }

    public void SetInformation(int dayNumber, int[] successRate) {
        SetDayInformation(dayNumber);
        for (int i = 0; i < successRate.Length; i++) {
            // Negative rates are skipped, leaving that difficulty's images as the prefab set them.
            if (successRate[i] >= 0) {
                successRateImages[i].sprite = PrefabController.controller.iconStars[successRate[i]];
                successRateImages[i].color = Color.white;
                difficultyImages[i].sprite = ((Difficulty)i).ToSprite();
                difficultyImages[i].color = Color.white;
            }
        }
    }

}
