/*
 * Runs the tower shop, which has a circular main menu of tower entries, sub-menus it can
 * cross-fade to, and an information panel with the selected tower's stats and price. Show opens
 * the shop at a world position with the main menu active and nothing selected. Clicking an entry
 * fades the information panel in for a new entry, or out when the same entry is clicked again. The
 * buy button is interactable only for an unlocked tower whose whole price is available.
 * selectedEntry and activeMenu are shared by the coroutines and the purchase handler.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class TowerShop : Panel
{

    [Header("Buttons")]
    public Button buyButton;

    [Header("Level Variables")]
    public string lockedTitleText;
    public GameObject levelRequirementPanel;
    public TextImagePair levelText;

    [Header("Banner Variables")]
    public Image[] banner;
    public Color damagerColor;
    public Color supportColor;
    public Color textDiffColor;

    [Header("Circular Menues")]
    public float informationPanelOffsetMultiplier;
    /// <summary>
    /// Seconds each fade takes; the loops advance t by deltaTime divided by this value.
    /// </summary>
    public float showMenuDuration;
    public CircularPopulater[] towerMenues;
    public CircularPopulater mainMenu;
    /// <summary>
    /// The menu currently visible; ShowMenuRoutine fades it out and replaces it, and Fade reads its
    /// radius.
    /// </summary>
    private CircularPopulater activeMenu;

    [Header("Tower Selection Panels")]
    public CanvasGroup mainPanel;
    public float mainPanelOffsetMultiplier;
    public RectTransform mainPanelRectTransform;

    public GameObject descriptionPanel;


    public GameObject attackPanel;
    public GameObject pricePanel;

    [Header("Tower Information")]
    [Header("General")]
    public TextMeshProUGUI towerName;

    [Header("Description")]
    public TextMeshProUGUI descriptionText;

    [Header("Damage & Effect")]
    public TextImagePair damageText;
    public TextImagePair effectText;
    public TextImagePair fireFrequenceText;
    public TextImagePair rangeText;

    [Header("Specification")]
    public GameObject armorPiercingIcon;
    public GameObject shieldPiercingIcon;
    public GameObject flyingIcon;
    public GameObject overTimeIcon;
    public GameObject aoeIcon;

    [Header("Price")]
    public TextImagePair [] visualPrices;

    [Header("Entries")]
    public TowerShopEntry[] entries;

    /// <summary>
    /// The level the entry icons were last refreshed for, so CheckLevelRequirements redraws them
    /// only when the level changes.
    /// </summary>
    private int previousDisplayLevel;
    /// <summary>
    /// The entry shown in the information panel, or null when the panel is closed; the buy button
    /// purchases this entry's building.
    /// </summary>
    private TowerShopEntry selectedEntry;

    /// <summary>
    /// The running Fade coroutine, stopped before a new one starts so two fades never write the
    /// panel alpha at once.
    /// </summary>
    private Coroutine fadeRoutine;
    


    

    public override void Start()
    {
        base.Start();
        // The listener reads selectedEntry at click time, so it buys whichever entry is selected
        // at that moment.
        buyButton.onClick.AddListener(() => MenuController.controller.ExecuteTowerPurchase(selectedEntry.building));
        Hide();
    }



    public void ShowMenu(CircularPopulater menu)
    {
        StartCoroutine(ShowMenuRoutine(menu));
    }

    IEnumerator ShowMenuRoutine(CircularPopulater menu)
    {
        menu.gameObject.SetActive(true);
        // Shifts the menu by however much it would stick out of the canvas.
        menu.CalculateOffset(CanvasController.controller.GetLengthOutsideCanvas(menu.gameObject, menu.GetWidth(), 0));

        AudioHandler.handler.PlayPaperFlickSound(false);

        float mainPanelStartAlpha = mainPanel.alpha;


        //Done with a timer to ensure that the fade happens in predefined time interval
        float t = 0;
        while (t < 1)
        {
            menu.SetAlpha(t);
            // Subtracting t from the starting alpha means a panel at 0.4 is fully transparent once
            // t reaches 0.4.
            mainPanel.alpha = mainPanelStartAlpha - t;
            activeMenu.SetAlpha(1 - t);
            yield return null;
            t += Time.deltaTime / showMenuDuration;
        }

        menu.SetAlpha(1);
        mainPanel.alpha = 0;
        mainPanel.gameObject.SetActive(false);

        // The information panel is closed, so no entry stays selected in the new menu.
        selectedEntry = null;

        activeMenu.SetAlpha(0);
        activeMenu.Hide();
        activeMenu.gameObject.SetActive(false);
        // activeMenu is swapped only after the loop, because the loop fades the old menu out
        // through it.
        activeMenu = menu;
    }

    public void PopulateWithTowerShopEntry(TowerShopEntry entry)
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }
       
        // Clicking the already selected entry toggles it off: show is false and the selection
        // clears, so Fade hides the panel.
        bool show = entry != selectedEntry;
        selectedEntry = entry;

        if (!show)
        {
            selectedEntry = null;
        }

        fadeRoutine = StartCoroutine(Fade(entry, show));
    }

    public void UpdatePricePanel()
    {
        // Lets the price colours and the buy button follow resource changes while an entry is
        // open; otherwise it does nothing.
        if (selectedEntry != null)
        {
            SetUpPrice(selectedEntry);
        }
    }

    IEnumerator Fade(TowerShopEntry newEntry, bool show)
    {
        if (show)
        {
            bool damagerEntry = newEntry.building.buildingEffect is Damager;
            // A SupremeDamager counts as a damager too, and its inner damager supplies the stats
            // below.
            damagerEntry = damagerEntry || newEntry.building.buildingEffect is SupremeDamager;

            if (damagerEntry)
            {
                ChangeBannerColor(damagerColor);
            }
            else
            {
                ChangeBannerColor(supportColor);
            }

            

            // An unlocked tower shows its full details and price; a locked one shows only the
            // level it needs, with buying disabled.
            if (GameController.controller.GetCurrentLevel() >= newEntry.building.GetInitialLevelRequirement())
            {
                levelRequirementPanel.SetActive(false);
                descriptionPanel.SetActive(true);
                mainPanel.gameObject.SetActive(true);

                attackPanel.SetActive(true);
                pricePanel.SetActive(true);

                towerName.text = newEntry.building.title;

                descriptionText.text = newEntry.building.description;

                if (damagerEntry)
                {
                    damageText.gameObject.SetActive(true);
                    effectText.gameObject.SetActive(false);
                    fireFrequenceText.gameObject.SetActive(true);

                    Damager damager;

                    if (newEntry.building.buildingEffect is Damager)
                    {
                        damager = newEntry.building.buildingEffect as Damager;
                    }
                    else
                    {
                        damager = (newEntry.building.buildingEffect as SupremeDamager).damager;
                    }

                    


                    damageText.SetText(damager.damageStats.damage);

                    fireFrequenceText.SetText(damager.fireRate.ToString() + "s");                   
                    rangeText.SetText(damager.detector.GetRangeAsText());

                    armorPiercingIcon.SetActive(damager.damageStats.armorPiercing);
                    shieldPiercingIcon.SetActive(damager.damageStats.shieldPiercing);
                    flyingIcon.SetActive(damager.detector.detectFlying);                   

                    // The effect line is shown only for slowing towers, as a percentage; for
                    // example, a slowImpact of 0.25 is shown as 25%.
                    if (damager.damageStats.slowImpact > 0)
                    {
                        effectText.gameObject.SetActive(true);
                        effectText.SetTextAndImage((damager.damageStats.slowImpact * 100).ToString() + "%", PrefabController.controller.iconSlow);
                    }

                    overTimeIcon.SetActive(damager.damageStats.overTime);
                    aoeIcon.SetActive(damager.damageStats.aoe);             
                }
                else
                {
                    BuildingEffect buildingEffect = newEntry.building.buildingEffect;

                    damageText.gameObject.SetActive(false);
                    effectText.gameObject.SetActive(true);
                    fireFrequenceText.gameObject.SetActive(false);

                    effectText.SetTextAndImage(buildingEffect.GetEffectAsText(), buildingEffect.GetEffectImage());
                    rangeText.SetText(buildingEffect.GetRangeAsText());

                    // A support tower has none of the damagers' specifications.
                    armorPiercingIcon.SetActive(false);
                    shieldPiercingIcon.SetActive(false);
                    flyingIcon.SetActive(false);
                    overTimeIcon.SetActive(false);
                    aoeIcon.SetActive(false);
                }

                SetUpPrice(newEntry);
            }
            else
            {
                descriptionPanel.SetActive(false);
                levelRequirementPanel.SetActive(true);
                buyButton.interactable = false;

                mainPanel.gameObject.SetActive(true);
                attackPanel.SetActive(false);
                pricePanel.SetActive(false);

                towerName.text = lockedTitleText;

                levelText.SetText(newEntry.building.GetInitialLevelRequirement());
            }

            mainPanel.alpha = 0;
            // Places the panel relative to the active menu's current radius while it is still
            // transparent.
            mainPanel.transform.localPosition = new Vector3(0, informationPanelOffsetMultiplier * activeMenu.GetCurrentRadius());
            // Waits one frame before the rects are measured for the canvas clamp.
            yield return null;
            // The extra argument is derived from how much wider the main panel is than
            // contentRectTransform.
            CanvasController.controller.SetElementInsideCanvas(mainPanelRectTransform.gameObject, contentRectTransform.rect.width, -(mainPanelRectTransform.rect.width - contentRectTransform.rect.width) / 5.5f);

            AudioHandler.handler.PlayPaperFlickSound(false);
           


            float t = 0;
            while (t < 1)
            {
                mainPanel.alpha = t;
                yield return null;
                t += Time.deltaTime / showMenuDuration;
            }
            mainPanel.alpha = 1;
        }
        else
        {
            // Buying is disabled at once, before the fade-out finishes.
            buyButton.interactable = false;
            AudioHandler.handler.PlayPaperFlickSound(true);

            float t = 0;
            while (t < 1)
            {
                mainPanel.alpha = 1-t;
                yield return null;
                t += Time.deltaTime / showMenuDuration;
            }

            mainPanel.alpha = 0;
            mainPanel.gameObject.SetActive(false);
        }
    }

    void SetUpPrice(TowerShopEntry entry, bool show = true)
    {
        // The price comes from the building's LevelHandler, and availability holds one flag per
        // price entry.
        ResourceAmount[] price = entry.building.GetComponent<LevelHandler>().GetPrice();
        bool [] availability = ResourceController.controller.CheckResourceAvailability(price);

        bool buyable = true;

        // Each price slot shows its amount, coloured by its availability; a single false flag
        // makes buyable false, so flags true and false give an unbuyable tower.
        for (int i = 0; i < price.Length; i++)
        {
            visualPrices[i].Show(true);
            visualPrices[i].SetTextAndImage(price[i].amount, price[i].resourceType.ToSprite());
            visualPrices[i].SetTextColor(availability[i]);

            buyable = buyable && availability[i];
        }

        // Hides the unused price slots; price must not have more entries than visualPrices, or the
        // indexing above throws.
        for (int i = price.Length; i < visualPrices.Length; i++)
        {
            visualPrices[i].Show(false);   
        }

        buyButton.interactable = show && buyable;
    }

    void ChangeBannerColor(Color color)
    {
        for (int i = 0; i < banner.Length; i++)
        {
            banner[i].color = color;
        }

        // The title colour is the banner colour minus textDiffColor, channel by channel with alpha
        // included.
        towerName.color = color - textDiffColor;
    }
    void HideSubMenues()
    {
        // Resets every sub-menu to transparent, hidden and inactive, so only the main menu is
        // visible after Show.
        foreach (CircularPopulater menu in towerMenues)
        {
            menu.SetAlpha(0);
            menu.Hide();
            menu.gameObject.SetActive(false);
        }
    }

   

    public override void Show(Vector3 worldPosition)
    {
        gameObject.SetActive(true);
        // The entry icons are refreshed before the shop is displayed, in case the level has
        // changed.
        CheckLevelRequirements();

        HideSubMenues();
        activeMenu = mainMenu;
        mainMenu.gameObject.SetActive(true);
        mainMenu.SetAlpha(1);

        selectedEntry = null;
        mainPanel.gameObject.SetActive(false);

        // Moves the panel to the world point, then offsets the main menu by however much it
        // overflows the canvas.
        CanvasController.controller.UpdateChildCanvasWorldCenterPosition(gameObject, worldPosition);
        mainMenu.CalculateOffset(CanvasController.controller.GetLengthOutsideCanvas(mainMenu.gameObject, mainMenu.GetWidth(), 0));
    }
	
    void CheckLevelRequirements()
    {
        // Only a level change triggers the refresh of each entry.
        if (previousDisplayLevel != GameController.controller.GetCurrentLevel())
        {
            previousDisplayLevel = GameController.controller.GetCurrentLevel();

            foreach (TowerShopEntry entry in entries)
            {
                entry.CheckLevelRequirement();
            }
        }
    }


    public override void Hide()
    {
        buyButton.interactable = false;
        base.Hide();
    }

    
 

    public void Purchase()
    {
        // Requires a selected entry, because selectedEntry.building is read directly.
        MenuController.controller.ExecuteTowerPurchase(selectedEntry.building);
    }

   
}
