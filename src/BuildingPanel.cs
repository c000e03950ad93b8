/*
 * Fills a building information panel through a callback. ShowForBuilding resets the damage perk
 * multiplier and hands the panel to the building, which calls back into whichever setters apply:
 * title, level, upgrade lock or price, perks, settlers, sell returns, and one
 * SetBuildingEffectInformation overload for a resource, damage or support building. Setters only
 * switch on the sections they fill. Hide undoes that by turning those sections off and stripping,
 * disabling and hiding every button, so each showing starts from the same base state. Listeners
 * added during a showing last until the next Hide.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class BuildingPanel : Panel
{
    [Header("Banner Colors")]
    public Color damagerColor;
    public Color supportColor;
    public Color resourceColor;
    public Color textDiffColor;

    [Header("Generic building information variables")]
    public Image[] banner;
    public TextMeshProUGUI titleText;
    public Image levelImage;

    [Header("Level up information variables")]
    public GameObject upgradeRequirementNode;
    public TextImagePair upgradeRequirementTextImagePair;
    public GameObject upgradeNode;
    public TextImagePair[] visualPrices;
    public TextImagePair[] visualPerks;

    [Header("Settler information variables")]
    public GameObject settlerNode;
    public Image[] settlerIcons;
    public TextImagePair visualSettlerImpact;

    [Header("Resource information variables")]
    public GameObject resourceInformationPanel;
    public TextImagePair visualMaxAmount;
    public GameObject tickAmountNode;
    public TextImagePair visualTickAmount;

    [Header("Tower attack information variables")]
    public GameObject towerAttackInformationPanel;
    public GameObject damageNode;
    public TextImagePair visualDamage;
    public GameObject effectNode;
    public TextImagePair visualEffect;
    public GameObject frequencyNode;
    public TextImagePair visualFrequency;
    public TextImagePair visualRange;
    public GameObject dpsNode;
    public TextImagePair visualDps;
    public GameObject armorPiercingIcon;
    public GameObject shieldPiercingIcon;
    public GameObject flyingIcon;
    public GameObject overTimeIcon;
    public GameObject AoEIcon;

    [Header("Sell information variables")]
    public GameObject sellInformationPanel;
    public GameObject sellDisabledImage;
    public GameObject returnOfInvestmentNode;
    public TextImagePair[] visualSellReturns;

    [Header("Buttons")]
    public Button levelUpButton;
    public Button addSettlerButton;
    public Button removeSettlerButton;
    public Button destroyButton;

    /// <summary>
    /// Starts at 1 for each showing and grows through AddDamagePerkMultiplier; perk texts are
    /// formatted with it, so additions must come before SetUpgradePerks.
    /// </summary>
    private float supremeDamagePerkMultiplier;

    private void Awake()
    {
        Hide();
    }

    /// <summary>
    /// The settler sound listeners are added on every showing and are removed again by
    /// ClearAllButtons during Hide.
    /// </summary>
    public void ShowForBuilding(Building building)
    {
        supremeDamagePerkMultiplier = 1;

        building.ShowInformation(this);

        addSettlerButton.onClick.AddListener(() => AudioHandler.handler.PlayAddSettlerSound(true));
        removeSettlerButton.onClick.AddListener(() => AudioHandler.handler.PlayAddSettlerSound(false));
    }

    public override void Hide()
    {
        ClearAllButtons();

        sellInformationPanel.SetActive(false);
        settlerNode.SetActive(false);
        towerAttackInformationPanel.SetActive(false);
        tickAmountNode.SetActive(false);
        effectNode.SetActive(false);
        resourceInformationPanel.SetActive(false);
        damageNode.SetActive(false);
        dpsNode.SetActive(false);
        frequencyNode.SetActive(false);
        // The upgrade section is turned back on as the default, while the other optional sections
        // start hidden.
        upgradeNode.SetActive(true);

        base.Hide();
    }

    /// <summary>
    /// All listeners are removed, so any callback attached to these buttons for a building is
    /// dropped on Hide.
    /// </summary>
    public void ClearAllButtons()
    {
        levelUpButton.onClick.RemoveAllListeners();
        levelUpButton.interactable = false;
        levelUpButton.gameObject.SetActive(false);

        addSettlerButton.onClick.RemoveAllListeners();
        addSettlerButton.interactable = false;
        addSettlerButton.gameObject.SetActive(false);

        removeSettlerButton.onClick.RemoveAllListeners();
        removeSettlerButton.interactable = false;
        removeSettlerButton.gameObject.SetActive(false);

        destroyButton.onClick.RemoveAllListeners();
        destroyButton.interactable = false;
        destroyButton.gameObject.SetActive(false);
    }

    public void SetBuildingInformation(string title)
    {
        titleText.text = title;
    }

    /// <summary>
    /// The button is made visible but clickable only when unlocked; while locked, the requirement
    /// row shows the level needed.
    /// </summary>
    public void SetUpgradeLevelRequirementInformation(bool locked, int levelRequirement)
    {
        upgradeNode.SetActive(!locked);
        upgradeRequirementNode.SetActive(locked);

        levelUpButton.gameObject.SetActive(true);
        levelUpButton.interactable = !locked;

        upgradeRequirementTextImagePair.SetText(levelRequirement);
    }

    public void AddDamagePerkMultiplier(float extraPerkDamage)
    {
        // Additions stack: two calls with 0.5 and 0.25 give a multiplier of 1.75.
        supremeDamagePerkMultiplier += extraPerkDamage;
    }

    /// <summary>
    /// Effect perks borrow the sprite currently on visualEffect, so they take the icon set by an
    /// earlier effect setter in the same showing. At most visualPerks.Length perks fit.
    /// </summary>
    public void SetUpgradePerks(List<Perk> perks)
    {
        for (int i = 0; i < perks.Count; i++)
        {
            Perk perk = perks[i];
            visualPerks[i].Show(true);
            Sprite perkTypeImage = perk.type == PerkType.EffectPerk ? visualEffect.GetImage() : perk.GetSprite();
            visualPerks[i].SetTextAndImage(perk.EffectAsString(supremeDamagePerkMultiplier), perkTypeImage);
        }

        for (int i = perks.Count; i < visualPerks.Length; i++)
        {
            visualPerks[i].Show(false);
        }
    }

    public void SetLevel(Sprite levelIcon)
    {
        levelImage.sprite = levelIcon;
    }

    /// <summary>
    /// price must not be longer than visualPrices; unused price slots are hidden.
    /// </summary>
    public void SetUpgradePrice(ResourceAmount[] price)
    {
        upgradeNode.SetActive(true);

        bool[] texthighlight = ResourceController.controller.CheckResourceAvailability(price);
        bool higlightButton = true;

        for (int i = 0; i < price.Length; i++)
        {
            visualPrices[i].Show(true);
            visualPrices[i].SetTextAndImage(price[i].amount, price[i].resourceType.ToSprite());
            // Each cost turns its own text colour according to whether that one resource is
            // available.
            visualPrices[i].SetTextColor(texthighlight[i]);

            higlightButton = higlightButton && texthighlight[i];
        }

        for (int i = price.Length; i < visualPrices.Length; i++)
        {
            visualPrices[i].Show(false);
        }

        // The button is enabled only if the whole price can be paid. The HidePanels listener
        // closes the panels when the button is clicked.
        levelUpButton.interactable = ResourceController.controller.AreResourcesAvailable(price);
        levelUpButton.onClick.AddListener(MenuController.controller.HidePanels);
    }

    public void HideUpgradeProperties()
    {
        upgradeNode.SetActive(false);
        upgradeRequirementNode.SetActive(false);
    }

    /// <summary>
    /// Selling is offered only outside the night: at night the button stays visible but disabled,
    /// and the return figures are replaced by the disabled image.
    /// </summary>
    public void SetSellReturnInformation(List<ResourceAmount> returns)
    {
        sellInformationPanel.SetActive(true);
        destroyButton.gameObject.SetActive(true);

        if (GameController.controller.GetTime() == TimeOfDay.Night)
        {
            returnOfInvestmentNode.SetActive(false);
            sellDisabledImage.SetActive(true);
            destroyButton.interactable = false;
        }
        else
        {
            returnOfInvestmentNode.SetActive(true);
            sellDisabledImage.SetActive(false);
            destroyButton.interactable = true;
            destroyButton.onClick.AddListener(MenuController.controller.HidePanels);

            // All return slots are hidden first, so only resources present in returns appear.
            for (int i = 0; i < visualSellReturns.Length; i++)
            {
                visualSellReturns[i].Show(false);
            }

            for (int i = 0; i < returns.Count; i++)
            {
                // Slots are indexed by the resource enum value, so visualSellReturns must be
                // ordered like that enum. A resource whose value is 2 always uses slot 2.
                visualSellReturns[(int)returns[i].resourceType].Show(true);
                visualSellReturns[(int)returns[i].resourceType].SetText(returns[i].amount.ToString());
            }
        }
    }

    public void SetSettlerInformation(int currentNumberOfSettlers, int maxNumberOfSettlers, bool addSettlerAvailable, bool removeSettlerAvailable)
    {
        settlerNode.SetActive(true);

        addSettlerButton.gameObject.SetActive(true);
        addSettlerButton.interactable = addSettlerAvailable;

        removeSettlerButton.gameObject.SetActive(true);
        removeSettlerButton.interactable = removeSettlerAvailable;

        // With 2 current settlers, a maximum of 3 and 5 icons, icons 0 and 1 are filled, icon 2 is
        // empty, and icons 3 and 4 are hidden.
        for (int i = 0; i < settlerIcons.Length; i++)
        {
            bool showSettler = i < maxNumberOfSettlers;
            settlerIcons[i].gameObject.SetActive(showSettler);

            Sprite iconSprite = i < currentNumberOfSettlers ? PrefabController.controller.iconSettler : PrefabController.controller.iconSettlerEmpty;
            settlerIcons[i].sprite = iconSprite;
        }

        // The panel is repositioned after the content changes size so it stays inside the canvas.
        UpdateWorldPosition();
    }

    /// <summary>
    /// This resource overload also shows the per-tick row and the settler bonus; the two-argument
    /// overload below shows only the storage maximum.
    /// </summary>
    public void SetBuildingEffectInformation(Resource resourceType, int maxAmount, int currentAmount, int settlerAmount)
    {
        ChangeBannerColor(resourceColor);
        resourceInformationPanel.SetActive(true);
        tickAmountNode.SetActive(true);

        visualTickAmount.SetTextAndImage(currentAmount, resourceType.ToSprite());
        visualMaxAmount.SetTextAndImage(maxAmount, resourceType.ToSprite());
        visualSettlerImpact.SetTextAndImageWithPlusSign(settlerAmount, resourceType.ToSprite());
    }

    public void SetBuildingEffectInformation(Resource resourceType, int maxAmount)
    {
        ChangeBannerColor(resourceColor);
        resourceInformationPanel.SetActive(true);

        visualMaxAmount.SetTextAndImage(maxAmount, resourceType.ToSprite());
        UpdateWorldPosition();
    }

    public void SetBuildingEffectInformation(DamageStats damageStats, bool flying, float frequency, string range, float settlerExtraDamage)
    {
        ChangeBannerColor(damagerColor);
        towerAttackInformationPanel.SetActive(true);

        damageNode.SetActive(true);
        visualDamage.SetText(damageStats.damage);

        frequencyNode.SetActive(true);
        visualFrequency.SetText(frequency + "s");
        visualRange.SetText(range);

        dpsNode.SetActive(true);
        // DPS is damage divided by frequency, which is shown in seconds: 10 damage every 2s
        // displays 5.
        visualDps.SetText(damageStats.damage / frequency);

        armorPiercingIcon.SetActive(damageStats.armorPiercing);
        shieldPiercingIcon.SetActive(damageStats.shieldPiercing);
        flyingIcon.SetActive(flying);

        // The effect row appears only for a slow effect; otherwise it stays hidden from the last
        // Hide.
        if (damageStats.slowImpact > 0)
        {
            effectNode.SetActive(true);
            visualEffect.SetTextAndImage(damageStats.GetSlowImpactAsText(), PrefabController.controller.iconSlow);
        }

        overTimeIcon.SetActive(damageStats.overTime);
        AoEIcon.SetActive(damageStats.aoe);

        visualSettlerImpact.SetTextAndImageWithPlusSign(settlerExtraDamage, PrefabController.controller.iconSword);
    }

    public void SetBuildingEffectInformation(Sprite effectImage, string effect, string range, string settlerImpact, PerkType settlerImpactType)
    {
        ChangeBannerColor(supportColor);
        towerAttackInformationPanel.SetActive(true);
        effectNode.SetActive(true);

        visualEffect.SetTextAndImage(effect, effectImage);
        visualRange.SetText(range);

        // Effect-type settler impacts reuse the building's effect image; any other type uses its
        // own sprite.
        Sprite settlerImpactImage = settlerImpactType == PerkType.EffectPerk ? effectImage : settlerImpactType.ToSprite();
        visualSettlerImpact.SetTextAndImage(settlerImpact, settlerImpactImage);
    }

    private void ChangeBannerColor(Color color)
    {
        for (int i = 0; i < banner.Length; i++)
        {
            banner[i].color = color;
        }

        // Unity subtracts colours component by component, alpha included, so the title becomes a
        // shifted version of the banner colour.
        titleText.color = color - textDiffColor;
    }
}
