using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class LastDefencePanel : Panel
{
    [Header("Life Related Variables")]
    public Image lifeImage;
    public TextMeshProUGUI lifeText;

    [Header("Price Related Variables")]
    public TextImagePair restoreLifeAmountTextImagePair;
    public TextImagePair[] restoreLifePrices;
    public TextImagePair extendLifeAmountTextImagePair;
    public TextImagePair[] extendMaxLifePrices;

    [Header("Buttons")]
    public Button restoreHpButton;
    public Button extendHpButton;

    private MonsterResourceRepresentation subPanel;

    /// <summary>
    /// base.Start registers the close button before the panel deactivates itself, so the listener
    /// is in place for later showings.
    /// </summary>
    public override void Start()
    {
        base.Start();

        gameObject.SetActive(false);
    }

    public void SetSubPanel(MonsterResourceRepresentation subPanel)
    {
        this.subPanel = subPanel;
    }

    public void SetAmounts(float restoreLifeAmount, float extendLifeAmount)
    {
        restoreLifeAmountTextImagePair.SetTextWithPlusSign(restoreLifeAmount);
        extendLifeAmountTextImagePair.SetTextWithPlusSign(extendLifeAmount);
    }

    /// <summary>
    /// One loop index covers both price lists, so hpPrice, hpMaxPrice and extendMaxLifePrices each
    /// need at least restoreLifePrices.Length entries.
    /// </summary>
    public void SetPrices(ResourceAmount[] hpPrice, ResourceAmount[] hpMaxPrice, bool hpRestoreAvailability)
    {
        bool[] restoreAvailability = ResourceController.controller.CheckResourceAvailability(hpPrice);
        bool[] extendAvailability = ResourceController.controller.CheckResourceAvailability(hpMaxPrice);

        bool restoreAffordable = true;
        bool extendAffordable = true;

        for (int i = 0; i < restoreLifePrices.Length; i++)
        {
            restoreLifePrices[i].SetText(hpPrice[i].amount);
            restoreLifePrices[i].SetTextColor(restoreAvailability[i]);

            extendMaxLifePrices[i].SetText(hpMaxPrice[i].amount);
            extendMaxLifePrices[i].SetTextColor(extendAvailability[i]);

            restoreAffordable = restoreAffordable && restoreAvailability[i];
            extendAffordable = extendAffordable && extendAvailability[i];
        }

        // Restoring needs both affordable costs and the caller's flag; extending needs only the
        // costs.
        restoreHpButton.interactable = restoreAffordable && hpRestoreAvailability;
        extendHpButton.interactable = extendAffordable;
    }

    public void ShowSubPanel(bool show)
    {
        subPanel.gameObject.SetActive(show);
    }

    public override void Show(Vector3 worldPosition)
    {
        base.Show(worldPosition);

        subPanel.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        if (subPanel != null)
        {
            subPanel.gameObject.SetActive(true);
            subPanel.UpdateLifePercentage(lifeImage.fillAmount);
        }

        base.Hide();
    }

    public bool IsActive()
    {
        return !subPanel.gameObject.activeSelf;
    }

    public void UpdateInformation(int currentLife, int maxLife, float lifePercentageLeft)
    {
        lifeImage.fillAmount = lifePercentageLeft;
        lifeText.text = currentLife + "/" + maxLife;

        // 15/100 life gives 0.15, which is below 0.2, so the text turns negative. Only an exact 1
        // gives the positive colour, and anything in between is neutral.
        if (lifePercentageLeft < 0.2f)
        {
            lifeText.color = PrefabController.controller.negativeValueColor;
        }
        else if (lifePercentageLeft == 1)
        {
            lifeText.color = PrefabController.controller.positiveValueColor;
        }
        else
        {
            lifeText.color = PrefabController.controller.neutralValueColor;
        }
    }
}
