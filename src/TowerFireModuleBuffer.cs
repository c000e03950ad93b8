/*
 * Buffs either the damage or the range of damaging towers inside its detector radius, depending on
 * buffType. The strength is a base effect plus a per-settler bonus, sent through SetBuffEffect to
 * each buffed tower. That happens whenever the strength changes and when a tower is newly
 * detected, and zero is sent when a tower leaves or the buffer is destroyed.
 */
using UnityEngine;

public class TowerFireModuleBuffer : BuildingEffect
{
    public TowerDetector detector;
    public TowerBuffType buffType;

    public float baseEffect;
    public float effectPercentIncreasePerSettler;

    /// <summary>
    /// The current total effect, which is also what a newly detected tower receives.
    /// </summary>
    public float currentEffect;
    private float settlerExtraEffect;
    // Start is called before the first frame update
    void Start()
    {
        UpdateCurrentEffect();
        detector.towerDetected += TowerDetected;
    }

    void OnDestroy()
    {
        if (!GameController.controller.isQuitting)
        {
            UpdateBuffedTowers(0f);
        }
    }

    private void TowerDetected(Building tower, bool detected)
    {
        // The detected building's effect must be a Damager, since SetBuffEffect is called on it
        // directly.
        Damager damager = tower.buildingEffect as Damager;
        UpdateBuffedTower(damager, detected ? currentEffect : 0f);
    }


    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetBuildingEffectInformation(GetEffectImage(), AddEffectStrings(currentEffect), detector.GetRangeAsText(), SettlerImpactAsString(), PerkType.EffectPerk);
    }
    public override void Select(bool select)
    {
        detector.Select(select);
    }
    public override void SetSettlerCount(int count)
    {
        // Example: base 0.2, 0.1 per settler and 2 settlers give 0.04 extra and a current effect
        // of 0.24.
        settlerExtraEffect = count * effectPercentIncreasePerSettler * baseEffect;
        UpdateCurrentEffect();
    }
    public override float GetRange()
    {
        return detector.radius;
    }

    public override Sprite GetEffectImage()
    {
        return buffType.ToSprite();
    }
    public override float GetEffect()
    {
        return baseEffect;
    }
    public override string GetEffectAsText()
    {
        return AddEffectStrings(baseEffect);
    }

    public override void LevelUp(Perk perk)
    {
        if (perk.type == PerkType.EffectPerk)
        {
            // An effect perk changes only the base, and buffed towers get the new value on the
            // next settler change.
            baseEffect += perk.effect;
        }
        else if (perk.type == PerkType.RangePerk)
        {
            // Range perks add a flat radius, unlike SettlerHandlerBuffer, which scales its perk by
            // the original radius.
            detector.IncreaseRadius(perk.effect);
        }
    }

    private void UpdateCurrentEffect()
    {
        currentEffect = baseEffect + settlerExtraEffect;
        UpdateBuffedTowers(currentEffect);
    }

    private void UpdateBuffedTowers(float newEffect)
    {
        foreach (Building building in detector.GetBuffedTowers())
        {
            Damager damager = building.buildingEffect as Damager;
            UpdateBuffedTower(damager, newEffect);
        }
    }

    private void UpdateBuffedTower(Damager buffedTower, float newEffect)
    {
        buffedTower.SetBuffEffect(buffType, newEffect);
    }

    private string AddEffectStrings(float effect)
    {
        if (buffType == TowerBuffType.Damage)
        {
            // Damage buffs show as a percentage, so 0.24 becomes "24.00%"; range buffs show in
            // meters through the shared multiplier.
            return (effect * 100f).ToString("F2") + "%";
        }
        else
        {
            return (effect * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
        }
    }

    private string SettlerImpactAsString()
    {
        string s = AddEffectStrings(settlerExtraEffect);
        if (settlerExtraEffect > 0f)
        {
            s = "+" + s;
        }
        return s;
    }
}
