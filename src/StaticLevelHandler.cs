/*
 * Levels a building in place up to maxLevel. Each upgrade swaps the foundation prefab, applies
 * that level's perk list and charges a price that grows geometrically. Investment starts as a copy
 * of the base price and accumulates every upgrade payment. When the building is destroyed outside
 * a quit or reset while active, part of the investment is refunded, and that part shrinks by
 * buildingSellDailyValueDropOff for each day since purchase. SetUpgradeLevel replays the perks and
 * investments for a loaded level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UpgradePerks
{
    public List<Perk> perks;
}

public class StaticLevelHandler : LevelHandler
{
    public ResourceAmount[] price;
    public UpgradePerks[] upgradePerks;
    public int[] upgradeLevelRequirements;

    public GameObject foundation;

    public int maxLevel;
    public float perLevelPriceIncrease;

    private ResourceAmount[] investment;
    private bool upgradedToday;

    protected override void Awake()
    {
        base.Awake();

        // Fresh ResourceAmount objects are created so later increments do not alter the configured
        // price entries.
        investment = new ResourceAmount[price.Length];
        for (int i = 0; i < price.Length; i++)
        {
            investment[i] = new ResourceAmount(price[i].resourceType, price[i].amount);
        }
    }

    private void OnDestroy()
    {
        if (!GameController.controller.IsQuittingOrResetting() && active)
        {
            GenerateReturnOfInvestment();
        }
    }

    public override ResourceAmount[] GetPrice()
    {
        if (level == 0)
        {
            return price;
        }
        else
        {
            return CalculatePrice(level);
        }
    }

    public override List<Perk> GetPerks()
    {
        // Perks for upgrading from level n sit at index n - 1, while requirements are indexed by
        // level itself, so both arrays need entries up to the highest level reached.
        return upgradePerks[level - 1].perks;
    }

    public override bool IsUpgradeAffordable()
    {
        return ResourceController.controller.AreResourcesAvailable(CalculatePrice(level));
    }

    public override int GetLevelRequirementForUpgrade()
    {
        return upgradeLevelRequirements[level];
    }

    public override int GetInitialLevelRequirement()
    {
        return upgradeLevelRequirements[0];
    }

    public override bool IsUpgradeable()
    {
        return level < maxLevel;
    }

    public override bool CanBeDestroyed()
    {
        return true;
    }
    public override bool PurchasedToday()
    {
        // Reading this clears the upgrade flag, so a second call reports only whether the purchase
        // day is today.
        bool upgradedTodayBefore = upgradedToday;
        upgradedToday = false;

        return base.PurchasedToday() || upgradedTodayBefore;
    }
    public override bool UpgradedToday()
    {
        return upgradedToday;
    }
    public override void SetUpgradeLevel(Building building, int level, int dayOfPurchase, bool upgradedToday)
    {
        base.SetUpgradeLevel(building, level, dayOfPurchase, upgradedToday);
        this.upgradedToday = upgradedToday;

        // Replaying level 3, for example, applies perk lists 0 and 1 and adds CalculatePrice(1)
        // and CalculatePrice(2) to the investment, mirroring two live upgrades.
        if (this.level != level)
        {
            this.level = level;

            ChangeFoundation(this.level - 1);
            for (int i = 0; i < this.level - 1; i++)
            {
                foreach (Perk perk in upgradePerks[i].perks)
                {
                    AddPerk(perk, building);
                }

                IncrementInvestment(CalculatePrice(i + 1));
            }
        }
    }

    public override bool Upgrade(Building building)
    {
        if (IsUpgradeable() && IsUpgradeAffordable())
        {
            // The price is computed before level is incremented. ChangeFoundation(level) then
            // shows the new level's foundation, matching ChangeFoundation(level - 1) in
            // SetUpgradeLevel after the increment.
            ResourceAmount[] price = CalculatePrice(level);

            ResourceController.controller.RemoveResources(price, visualResourceDiffPosition);
            ChangeFoundation(level);

            IncrementInvestment(price);

            foreach (Perk perk in upgradePerks[level - 1].perks)
            {
                AddPerk(perk, building);
            }

            level += 1;

            upgradedToday = true;

            RunLevelUpAnimation();

            return true;
        }

        return false;
    }

    public override void SetLevelInformation(BuildingPanel buildingPanel)
    {
        base.SetLevelInformation(buildingPanel);

        buildingPanel.SetSellReturnInformation(CalculateReturnOfInvestment());
    }

    private void IncrementInvestment(ResourceAmount[] newInvestment)
    {
        // Entries are matched by position, so each amount array must list the same resources in
        // the same order as price.
        for (int i = 0; i < price.Length; i++)
        {
            investment[i].amount += newInvestment[i].amount;
        }
    }

    public void GenerateReturnOfInvestment()
    {
        ResourceController.controller.AddResources(CalculateReturnOfInvestment(), visualResourceDiffPosition, true);
    }

    public override Sprite GetLevelSprite()
    {
        // With maxLevel 5 the sprite index is offset by 3, so level 1 uses index 4; otherwise
        // level 1 uses index 0.
        int initialIndex = maxLevel == 5 ? maxLevel + level - 2 : level - 1;

        return PrefabController.controller.iconBuildingLevels[initialIndex];
    }

    private void AddPerk(Perk perk, Building building)
    {
        if (perk.type == PerkType.SettlerSlotPerk)
        {
            building.GetSettlerHandler().LevelUp(perk);
        }
        else
        {
            building.GetBuildingEffect().LevelUp(perk);
            building.GetBuildingEffect().SetSettlerCount(building.GetCurrentNumberOfSettlers());
        }
    }

    private List<ResourceAmount> CalculateReturnOfInvestment()
    {
        List<ResourceAmount> returnResources = new List<ResourceAmount>();

        // At night the elapsed time counts one extra day.
        int extraDayAtNight = GameController.controller.GetTime() == TimeOfDay.Night ? 1 : 0;

        // With a drop-off of 0.9, a building bought on day 2 and sold during the day on day 4
        // returns 0.81 of each amount, so 100 invested gives 81 after flooring.
        float currentSalePercentage = Mathf.Pow(GameController.controller.buildingSellDailyValueDropOff, GameController.controller.GetDayNumber() + extraDayAtNight - (dayOfPurchase));

        foreach (ResourceAmount resource in investment)
        {
            returnResources.Add(new ResourceAmount(resource.resourceType, Mathf.FloorToInt(currentSalePercentage * resource.amount)));
        }

        return returnResources;
    }

    private void ChangeFoundation(int foundationLevel)
    {
        // Buildings with maxLevel 5 use the foundation prefabs from offset 4 onward.
        GameObject foundationPrefab = maxLevel == 5 ? PrefabController.controller.towerFoundations[foundationLevel + 4] : PrefabController.controller.towerFoundations[foundationLevel];
        Destroy(foundation);
        foundation = Instantiate(foundationPrefab, transform, false);
    }

    private void RunLevelUpAnimation()
    {
        AssetPoolHandler.handler.SpawnParticleSystem(ParticleSystemAssetType.LevelUpEffect, transform.position);
        AudioHandler.handler.PlayLevelUpTowerSound();

        SpawnLevelUpText();
    }

    private ResourceAmount[] CalculatePrice(int level)
    {
        ResourceAmount[] resources = new ResourceAmount[price.Length];
        for (int i = 0; i < price.Length; i++)
        {
            // The cost of an upgrade from level L is base × (p^L − p^(L−1)), rounded. With base
            // 100 and p 1.5, level 1 costs 150 − 100 = 50 and level 2 costs 225 − 150 = 75.
            float upperAmount = Mathf.Pow(perLevelPriceIncrease, level) * price[i].amount;
            float lowerAmount = Mathf.Pow(perLevelPriceIncrease, level - 1) * price[i].amount;
            int resourceDiff = Mathf.RoundToInt(upperAmount - lowerAmount);

            resources[i] = new ResourceAmount(price[i].resourceType, resourceDiff);
        }

        return resources;
    }
}
