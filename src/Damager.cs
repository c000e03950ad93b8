/*
 * Abstract tower effect that combines base damage, the settler count, a percentage buff and an
 * additional buff into the damage stored in damageStats. The currentDamage setter copies every
 * value into damageStats.damage, so anything that reads the stats sees the combined figure. Perks
 * and buffs also change range, fire rate, slow and flying detection through the shared
 * MonsterDetector. When a buff changes, a panel that is still open is refreshed.
 */
using UnityEngine;

public abstract class Damager : BuildingEffect
{
    public DamageStats damageStats;

    public MonsterDetector detector;

    public LocationBasedAudioClipSetup damageSound;

    public float fireRate;
    public float damagePercentIncreasePerSettler;
    public float baseDamage;

    /// <summary>
    /// Damage added per settler, recomputed from baseDamage by damage perks and by
    /// SetAdditionalBaseDamageBuff.
    /// </summary>
    protected float perSettlerDamage;
    private float _currentDamage;

    protected float settlerExtraDamage;

    protected float baseDamageBuffPercentage;

    protected float additionalBaseDamageBuff;

    protected BuildingPanel panel;

    public float currentDamage
    {
        get => _currentDamage;
        set
        {
            _currentDamage = value;
            damageStats.damage = _currentDamage;
        }
    }
    protected virtual void Awake()
    {
        // Awake takes the inspector damage as the base, so damageStats must hold the unbuffed
        // value at that point.
        baseDamage = damageStats.damage;
        currentDamage = baseDamage;
        // Example: damage 10 with 0.1 per settler gives 1 extra damage per settler.
        perSettlerDamage = damagePercentIncreasePerSettler * damageStats.damage;

    }


    public override int TowerType()
    {
        return 1;
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetBuildingEffectInformation(damageStats, detector.detectFlying, fireRate, detector.GetRangeAsText(), settlerExtraDamage);
        // Kept so that SetBuffEffect can redraw the panel while it is open; Select(false) forgets
        // it.
        panel = buildingPanel;
    }

    public override void Select(bool select)
    {
        detector.ShowRange(select, TowerRangeType.DamageRange, false, 0f);
        if (!select)
        {
            panel = null;
        }
    }
    public override void SetSettlerCount(int count)
    {
        settlerExtraDamage = count * perSettlerDamage;
        UpdateCurrentDamage();
    }

    public override float GetRange()
    {
        return detector.range;
    }


    public override Sprite GetEffectImage()
    {
        return PrefabController.controller.iconSword;
    }
    public override float GetEffect()
    {
        return damageStats.damage;
    }
    public override string GetEffectAsText()
    {
        return damageStats.damage.ToString();
    }

    public float GetBaseDamage()
    {
        return baseDamage + baseDamage * baseDamageBuffPercentage;
    }

    public float GetPerSettlerDamage()
    {
        return perSettlerDamage;
    }
    public void SetBuffEffect(TowerBuffType buffType, float effect)
    {
        switch (buffType)
        {
            case TowerBuffType.Damage:
                baseDamageBuffPercentage = effect;
                UpdateCurrentDamage();
                break;
            case TowerBuffType.Range:
                detector.IncreaseRange(true, effect);
                break;
        }
        // If the panel is still showing this tower, it is refreshed and the range is redrawn.
        if (panel != null)
        {
            ShowInformation(panel);
            Select(true);
        }
    }

    public override void LevelUp(Perk perk)
    {
        switch (perk.type)
        {
            case PerkType.DamagePerk:
                // A damage perk raises the base but does not call UpdateCurrentDamage, so the new
                // base shows only after the next settler or buff change.
                baseDamage += perk.effect;
                perSettlerDamage = baseDamage * damagePercentIncreasePerSettler;
                break;
            case PerkType.RangePerk:
                detector.IncreaseRange(false, perk.effect);
                break;
            case PerkType.ReloadTimePerk:
                // fireRate is the wait in seconds between shots, so a reload perk shortens it.
                fireRate -= perk.effect;
                break;
            case PerkType.FlyingPerk:
                detector.detectFlying = true;
                break;
            case PerkType.SlowPerk:
                damageStats.slowImpact += perk.effect;
                break;
        }
    }

    public virtual void UpdateCurrentDamage()
    {
        // Example: base 10, 2 settlers at 1 each, a 20% buff and 5 additional gives 10 + 2 + 2 + 5
        // = 19.
        currentDamage = baseDamage + settlerExtraDamage + (baseDamage * baseDamageBuffPercentage) + additionalBaseDamageBuff;
    }

    public void SetAdditionalBaseDamageBuff(float damageBuffPercent)
    {
        // Stores a flat amount, the percent times the base, and folds it into the per-settler
        // rate; current damage is not recomputed here.
        additionalBaseDamageBuff = damageBuffPercent * baseDamage;
        perSettlerDamage = damagePercentIncreasePerSettler * (baseDamage + additionalBaseDamageBuff);
    }
}
