/*
 * Raises the resource worth of monsters inside its detector range by a multiplier made of a base
 * effect plus a per-settler bonus. Entering monsters get the current multiplier and leaving ones
 * have it removed. When the settler count changes, every monster in range has the old value
 * removed and the new one applied, so entry and exit stay balanced.
 */
using UnityEngine;

public class ResourceGainBuffer : BuildingEffect
{
    public float baseEffect;
    public float percentageEffectIncreasePerSettler;

    public MonsterDetector detector;

    private float currentEffect;
    private float settlerExtraEffect;

    void Start()
    {
        detector.monsterDetected += ReactToMonsterDetection;
        currentEffect = GetNewCurrentEffect();
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetBuildingEffectInformation(GetEffectImage(), AddEffectStrings(currentEffect), detector.GetRangeAsText(), SettlerImpactAsString(), PerkType.EffectPerk);
    }

    public override void LevelUp(Perk perk)
    {
        if (perk.type == PerkType.RangePerk)
        {
            detector.IncreaseRange(false, perk.effect);
        }
        else if (perk.type == PerkType.EffectPerk)
        {
            // An effect perk changes only the base, and currentEffect is recomputed on the next
            // settler change.
            baseEffect += perk.effect;
        }
    }

    public override void Select(bool select)
    {
        detector.ShowRange(select, TowerRangeType.BufferRange, false, 0f);
    }
    public override void SetSettlerCount(int count)
    {
        // Example: base 1.2, 0.1 per settler and 3 settlers give 3 × 0.12 = 0.36 extra and a
        // multiplier of 1.56.
        settlerExtraEffect = count * (baseEffect * percentageEffectIncreasePerSettler);
        float newEffect = GetNewCurrentEffect();
        foreach (Monster monster in detector.MonstersInRange())
        {
            monster.SetResourceWorthMultiplier(false, currentEffect);
            monster.SetResourceWorthMultiplier(true, newEffect);
        }
        currentEffect = newEffect;
    }

    public override float GetRange()
    {
        return detector.range;
    }


    public override Sprite GetEffectImage()
    {
        return PrefabController.controller.iconBufferResources;
    }
    public override float GetEffect()
    {
        return baseEffect;
    }
    public override string GetEffectAsText()
    {
        return AddEffectStrings(GetEffect());
    }

    private float GetNewCurrentEffect()
    {
        return baseEffect + settlerExtraEffect;
    }

    private void ReactToMonsterDetection(Monster monster, bool entered)
    {
        monster.SetResourceWorthMultiplier(entered, currentEffect);
    }

    private string AddEffectStrings(float effect)
    {
        // Shows the multiplier as a gain, so 1.25 becomes "25%".
        return ((effect - 1) * 100f).ToString("F0") + "%";
    }

    private string SettlerImpactAsString()
    {
        // The settler part shows as a percentage, so 0.36 becomes "+36%".
        string s = (settlerExtraEffect * 100f).ToString("F0") + "%";
        if (settlerExtraEffect > 0f)
        {
            s = "+" + s;
        }
        return s;
    }
}
