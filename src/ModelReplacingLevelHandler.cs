/*
 * Upgrades a building by spawning a separate upgrade Building prefab under the same parent at a
 * fixed price. The new building inherits from the current one. Start builds the preview perks by
 * comparing this building's components with the upgrade prefab's. The base increment difference is
 * added only for nightly resource incrementers, the maximum amount difference always, and the
 * settler slot difference whenever a SettlerHandler is present. Start therefore needs a
 * ResourceIncrementer on both buildings whenever upgrade is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelReplacingLevelHandler : LevelHandler
{
    public Building upgrade;
    public ResourceAmount[] price;
    public List<Perk> nextLevelPerks;

    public bool purchasedByDefault;
    public bool extraUpgrades;

    public int levelRequirementMultiplier = 5;

    private void Start()
    {
        if (upgrade != null)
        {
            ResourceIncrementer currentResourceIncrementer = GetComponent<ResourceIncrementer>();
            ResourceIncrementer upgradeResourceIncrementer = upgrade.GetComponent<ResourceIncrementer>();

            if (currentResourceIncrementer.IsNightlyResourceIncrementer())
            {
                // Perk values are the difference between the two prefabs. For example, an upgrade
                // base increment of 5 against a current 3 gives a base perk of 2.
                float basePerkValue = upgradeResourceIncrementer.baseIncrementAmount - currentResourceIncrementer.baseIncrementAmount;
                Sprite resourceSprite = ResourceMethods.ToSprite(currentResourceIncrementer.resourceType);
                Perk nextLevelBasePerk = new Perk(PerkType.ResourceBasePerk, basePerkValue, resourceSprite);

                // Derived perks are appended after any perks already set on the list.
                nextLevelPerks.Add(nextLevelBasePerk);
            }

            float maxPerkValue = upgradeResourceIncrementer.maxAmount - currentResourceIncrementer.maxAmount;
            Perk nextLevelMaxPerk = new Perk(PerkType.ResourceMaxPerk, maxPerkValue);

            nextLevelPerks.Add(nextLevelMaxPerk);

            SettlerHandler settlerHandler = GetComponent<SettlerHandler>();

            if (settlerHandler != null)
            {
                SettlerHandler upgradeSettlerHandler = upgrade.GetComponent<SettlerHandler>();

                float settlerPerkValue = upgradeSettlerHandler.maxNumberOfSettlers - settlerHandler.maxNumberOfSettlers;
                Perk nextLevelSettlerPerk = new Perk(PerkType.SettlerSlotPerk, settlerPerkValue);

                nextLevelPerks.Add(nextLevelSettlerPerk);
            }
        }
    }

    /// <summary>
    /// Buildings that are purchased by default never count as bought today.
    /// </summary>
    public override bool PurchasedToday()
    {
        return base.PurchasedToday() && !purchasedByDefault;
    }

    public override ResourceAmount[] GetPrice()
    {
        return price;
    }

    public override List<Perk> GetPerks()
    {
        return nextLevelPerks;
    }

    public override bool IsUpgradeAffordable()
    {
        return ResourceController.controller.AreResourcesAvailable(price);
    }
    /// <summary>
    /// The requirement scales with level: level 2 with the default multiplier 5 needs game level
    /// 10.
    /// </summary>
    public override int GetLevelRequirementForUpgrade()
    {
        return level * levelRequirementMultiplier;
    }

    public override bool IsUpgradeable()
    {
        return upgrade != null;
    }

    public override bool CanBeDestroyed()
    {
        return false;
    }

    public override bool Upgrade(Building building)
    {
        if (IsUpgradeable() && IsUpgradeAffordable())
        {
            ResourceController.controller.RemoveResources(price, visualResourceDiffPosition);

            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // shared parent rather than its world values.
            Building newBuilding = Instantiate(upgrade, transform.parent, false).GetComponent<Building>();
            newBuilding.InheritFromBuilding(building);

            return true;
        }

        return false;
    }

    public override Sprite GetLevelSprite()
    {
        // Without extra upgrades the sprite index is offset by 4, so level 1 uses index 4; with
        // extra upgrades level 1 uses index 0.
        int initialIndex = extraUpgrades ? level - 1 : 4 + level - 1;

        return PrefabController.controller.iconBuildingLevels[initialIndex];
    }
}
