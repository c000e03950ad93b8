/*
 * Offers to clear nature from a build spot, always for a gold price, in exchange for the resource
 * that spot's nature yields. Both amounts grow linearly with the day number. Show computes the
 * price and gain and caches them with the spot's position. Clicking the button first runs the menu
 * controller's removal and then exchanges the cached amounts, so the player is charged exactly
 * what was displayed.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class NatureRemovalPanel : Panel
{
    [Header("Buttons")]
    public Button removeNatureButton;

    [Header("Information")]
    public TextMeshProUGUI title;
    public Image titleImage;
    public TextImagePair priceTextImagePair;
    public TextImagePair gainTextImagePair;

    [Header("Calculation Variables")]
    public int startPrice;
    public int startGain;
    public float priceMultiplierPerDay;
    public float gainMultiplierPerDay;

    private Vector3 selectedBuildSpotPosition;
    /// <summary>
    /// Cached by Show and read on purchase, so the charge matches the text even if the day changes
    /// while the panel is open.
    /// </summary>
    private ResourceAmount currentPrice;
    private ResourceAmount currentGain;

    public override void Start()
    {
        base.Start();

        removeNatureButton.onClick.AddListener(MenuController.controller.ExecuteNatureRemoval);
        // Runtime listeners run in the order they were added, so the menu controller's removal
        // runs before the resource exchange.
        removeNatureButton.onClick.AddListener(PurchaseNatureRemoval);

        gameObject.SetActive(false);
    }

    public void Show(BuildSpot buildspot)
    {
        gameObject.SetActive(true);

        selectedBuildSpotPosition = buildspot.transform.position;

        currentPrice = CalculateRemoveNaturePrice();
        currentGain = CalculateRemoveNatureGain(buildspot.GetNatureTypeAsResource());

        title.text = currentGain.resourceType.ToString();
        titleImage.sprite = currentGain.resourceType.ToCircleSprite();
        priceTextImagePair.SetText(currentPrice.amount.ToString());
        gainTextImagePair.SetTextAndImage(currentGain.amount.ToString(), currentGain.resourceType.ToSprite());

        bool resourcesAvailableForPurchase = ResourceController.controller.IsResourceAvailable(currentPrice);
        priceTextImagePair.SetTextColor(resourcesAvailableForPurchase);
        // The button is clickable only if the gold price is affordable, and the price text colour
        // follows the same check.
        removeNatureButton.interactable = resourcesAvailableForPurchase;
    }

    public override void Hide()
    {
        // Disabled on hide so a click cannot go through while the panel is closing.
        removeNatureButton.interactable = false;
        base.Hide();
    }

    private void PurchaseNatureRemoval()
    {
        ResourceController.controller.ExchangeResources(currentPrice, currentGain, selectedBuildSpotPosition);
    }

    private ResourceAmount CalculateRemoveNaturePrice()
    {
        // The result is truncated to an int: a multiplier of 0.1 on day 5 with a start price of 20
        // gives (0.5 + 1) × 20 = 30 gold.
        int resourceAmount = (int)((priceMultiplierPerDay * GameController.controller.GetDayNumber() + 1) * startPrice);
        return new ResourceAmount(Resource.Gold, resourceAmount);
    }

    private ResourceAmount CalculateRemoveNatureGain(Resource resourceType)
    {
        // Computed like the price but from the gain settings; the resource type comes from the
        // spot's nature.
        int resourceAmount = (int)((gainMultiplierPerDay * GameController.controller.GetDayNumber() + 1) * startGain);
        return new ResourceAmount(resourceType, resourceAmount);
    }
} 
