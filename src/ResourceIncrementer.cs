/*
 * A building effect that either produces a resource every night or only raises that resource's
 * storage limit. IsNightlyResourceIncrementer picks the mode, and every instance sets the resource
 * maximum in Start. Nightly incrementers register with the game controller in Start and unregister
 * in OnDestroy; GenerateResources then adds currentIncrementAmount while the building is active.
 * The settler count raises that amount through UpdateCurrentIncrementAmount.
 */
using UnityEngine;

public class ResourceIncrementer : BuildingEffect
{
    public static float resourceIncrementVisualDelay = 1.5f;
    public Resource resourceType;
    public int baseIncrementAmount;
    public int incrementAmountPerSettler;
    public int maxAmount;
    public int currentIncrementAmount;
    private int settlerMultiplier;

    private void Awake()
    {
        // The amount starts at the base value, so it is valid before any settler count arrives.
        currentIncrementAmount = baseIncrementAmount;
    }

    private void Start()
    {
        UpdateMaxAmount();
        if (IsNightlyResourceIncrementer())
        {
            GameController.controller.AddResourceIncrementer(this);
        }
        else
        {
            // A storage-only building reports its maxAmount as achievement progress for its
            // resource type.
            StatisticsController.controller.UpdateAchievementProgress(AchievementType.CurrentResourceRelated, false,
                maxAmount, (int) resourceType);
        }
    }

    private void OnDestroy()
    {
        if (IsNightlyResourceIncrementer()) GameController.controller.RemoveResourceIncrementer(this);
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        // A nightly building also shows the current amount and the settler bonus, e.g. 2 settlers
        // at 3 each show 6.
        if (IsNightlyResourceIncrementer())
            buildingPanel.SetBuildingEffectInformation(resourceType, maxAmount, currentIncrementAmount,
                settlerMultiplier * incrementAmountPerSettler);
        else
            buildingPanel.SetBuildingEffectInformation(resourceType, maxAmount);
    }

    public override void Select(bool select)
    {
    }

    public bool IsNightlyResourceIncrementer()
    {
        // Both amounts must be positive, e.g. base 5 with 0 per settler makes a storage-only
        // building.
        return baseIncrementAmount > 0 && incrementAmountPerSettler > 0;
    }

    public void GenerateResources()
    {
        if (IsNightlyResourceIncrementer() && active) //This is a resource tower
            ResourceController.controller.IncrementResource(resourceType, currentIncrementAmount,
                false, transform.position, resourceIncrementVisualDelay, false);
    }

    public override void SetSettlerCount(int count)
    {
        settlerMultiplier = count;
        UpdateCurrentIncrementAmount();
    }

    public override Sprite GetEffectImage()
    {
        return resourceType.ToSprite();
    }

    public override float GetEffect()
    {
        return baseIncrementAmount;
    }

    public override string GetEffectAsText()
    {
        return baseIncrementAmount.ToString();
    }

    private void UpdateCurrentIncrementAmount()
    {
        // For example, base 5 with 2 settlers at 3 each gives 11 per night.
        currentIncrementAmount = baseIncrementAmount + settlerMultiplier * incrementAmountPerSettler;
    }

    private void UpdateMaxAmount()
    {
        ResourceController.controller.SetResourceMax(new ResourceAmount(resourceType, maxAmount));
    }
}
