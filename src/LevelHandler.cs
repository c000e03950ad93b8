/*
 * Provides the shared level logic for buildings: the current level, the day of purchase and an
 * active flag. It fills a BuildingPanel with the level sprite, the upgrade requirement, the price
 * and the perks, all taken from abstract members that each subclass defines. Awake adjusts the
 * serialized level and records the current day number as the purchase day.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class LevelHandler : MonoBehaviour
{
    public int level;
    protected bool active;
    protected int dayOfPurchase;

    protected Vector3 visualResourceDiffPosition;

    protected virtual void Awake()
    {
        // A serialized level of 0 becomes 1, and any other value n becomes n + 1, so 2 becomes 3.
        if (level == 0)
        {
            level = 1;
        }
        else
        {
            level += 1;
        }

        active = true;
        dayOfPurchase = GameController.controller.GetDayNumber();
    }

    public void SetVisualResourceDiffPosition(Vector3 visualResourceDiffPosition)
    {
        this.visualResourceDiffPosition = visualResourceDiffPosition;
    }

    public void SetActive(bool active)
    {
        this.active = active;
    }

    public int GetDayOfPurchase()
    {
        return dayOfPurchase;
    }
    public void SetDayOfPurchase(int dayOfPurchase)
    {
        this.dayOfPurchase = dayOfPurchase;
    }
    public abstract ResourceAmount[] GetPrice();

    public abstract List<Perk> GetPerks();

    public abstract bool IsUpgradeAffordable();

    public abstract int GetLevelRequirementForUpgrade();

    public abstract bool IsUpgradeable();

    public abstract bool CanBeDestroyed();

    /// <summary>
    /// Counts as bought today only when the recorded day equals the controller's current day
    /// number.
    /// </summary>
    public virtual bool PurchasedToday()
    {
        return dayOfPurchase == GameController.controller.GetDayNumber();
    }
    public virtual bool UpgradedToday()
    {
        return false;
    }
    public abstract bool Upgrade(Building building);

    public virtual void SetUpgradeLevel(Building building, int level, int dayOfPurchase, bool upgradedToday)
    {
        this.dayOfPurchase = dayOfPurchase;
    }
    /// <summary>
    /// Price and perks are shown only once the game's current level reaches the requirement.
    /// Otherwise the requirement is flagged as unmet, and buildings that cannot upgrade have their
    /// upgrade properties hidden.
    /// </summary>
    public virtual void SetLevelInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetLevel(GetLevelSprite());

        if (IsUpgradeable())
        {
            bool levelRequirementMet = IsLevelRequirementMet();
            buildingPanel.SetUpgradeLevelRequirementInformation(!levelRequirementMet, GetLevelRequirementForUpgrade());

            if (levelRequirementMet)
            {
                buildingPanel.SetUpgradePrice(GetPrice());
                buildingPanel.SetUpgradePerks(GetPerks());
            }
        }
        else
        {
            buildingPanel.HideUpgradeProperties();
        }
    }

    /// <summary>
    /// Returns false for any building that cannot be upgraded, whatever the game level.
    /// </summary>
    public bool IsLevelRequirementMet()
    {
        if (IsUpgradeable())
        {
            return GameController.controller.GetCurrentLevel() >= GetLevelRequirementForUpgrade();
        }

        return false;
    }

    public virtual int GetInitialLevelRequirement()
    {
        return 0;
    }

    public void UpdatePriceInformation(BuildingPanel buildingPanel)
    {
        if (IsUpgradeable())
        {
            buildingPanel.SetUpgradePrice(GetPrice());
        }
    }

    /// <summary>
    /// The floating level text appears only for levels above 1.
    /// </summary>
    public void SpawnLevelUpText()
    {
        if (level > 1)
        {
            AssetPoolHandler.handler.visualLevelText.ShowLevelText(GetLevelSprite(), transform.position);
        }
    }

    public abstract Sprite GetLevelSprite();
}
