/*
 * Turns a perk type into a display title and icon, and formats a perk's effect as text.
 * PerkTypeMethods maps types to labels and PrefabController icons, and Perk uses that icon only
 * when no sprite was given. EffectAsString checks percentageBased first, then rangeEffectPerk, and
 * only then a per-type format, so those two flags override the type.
 */
using UnityEngine;

internal static class PerkTypeMethods
{
    public static string AsString(this PerkType type)
    {
        switch (type)
        {
            case PerkType.DamagePerk:
                return "Damage Increase";
            case PerkType.EffectPerk:
                return "Effect Increase";
            case PerkType.ReloadTimePerk:
                return "Reload Time Decrease";
            case PerkType.RangePerk:
                return "Range Increase";
            case PerkType.SettlerSlotPerk:
                return "Settler Slot";
            case PerkType.ResourceMaxPerk:
                return "Max";
            case PerkType.ResourceBasePerk:
                return "Min Tick";
            case PerkType.SilenceTimePerk:
                return "Silence Time";
            case PerkType.FlyingPerk:
                return "Flying";
            case PerkType.SlowPerk:
                return "Slow";
            default:
                // A type without a case gets an empty title.
                return string.Empty;
        }
    }

    public static Sprite ToSprite(this PerkType type)
    {
        switch (type)
        {
            case PerkType.RangePerk:
                return PrefabController.controller.iconRange;
            case PerkType.SettlerSlotPerk:
                return PrefabController.controller.iconSettler;
            case PerkType.SilenceTimePerk:
                return PrefabController.controller.iconSilence;
            case PerkType.ResourceMaxPerk:
                return PrefabController.controller.iconStorage;
            case PerkType.ReloadTimePerk:
                return PrefabController.controller.iconReloadTime;
            case PerkType.FlyingPerk:
                return PrefabController.controller.iconFlyingPiercing;
            case PerkType.SlowPerk:
                return PrefabController.controller.iconSlow;
            default:
                // Types without a case, such as DamagePerk, EffectPerk and ResourceBasePerk, fall
                // back to the sword icon.
                return PrefabController.controller.iconSword;
        }
    }
}

[System.Serializable]
public class Perk
{
    public PerkType type;
    public float effect;
    public bool percentageBased;
    public bool rangeEffectPerk;
    /// <summary>
    /// Only the constructor sets it; null means the type's default icon is used.
    /// </summary>
    private Sprite sprite;

    public Perk(PerkType type, float effect, Sprite sprite = null)
    {
        this.type = type;
        this.effect = effect;
        this.sprite = sprite;
    }

    public string GetTitle()
    {
        return type.AsString();
    }

    public Sprite GetSprite()
    {
        return sprite == null ? type.ToSprite() : sprite;
    }

    public int GetEffectAsInt()
    {
        // Truncates toward zero: 2.9 gives 2.
        return (int)effect;
    }

    public string EffectAsString(float multiplier = 1)
    {
        if (percentageBased)
        {
            // An effect of 0.15 shows as "+15%".
            return "+" + (effect * 100) + "%";
        }
        if (rangeEffectPerk)
        {
            // Scaled by the shared display multiplier and shown to two decimals: 1.5 with
            // multiplier 2 gives "+3.00m".
            return "+" + (effect * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
        }

        switch (type)
        {
            case PerkType.SettlerSlotPerk:
            case PerkType.ResourceMaxPerk:
            case PerkType.ResourceBasePerk:
                // Count-like types show a truncated whole number.
                return "+" + GetEffectAsInt();
            case PerkType.RangePerk:
                return "+" + (effect * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
            case PerkType.ReloadTimePerk:
                // Shown as a decrease: 0.5 gives "-0.50s".
                return "-" + effect.ToString("F2") + "s";
            case PerkType.FlyingPerk:
                // Flying carries no number, only the sign.
                return "+";
            case PerkType.DamagePerk:
                // Only this case uses multiplier: an effect of 2 with multiplier 1.5 gives
                // "+3.00".
                return "+" + (multiplier * effect).ToString("F2");
            default:
                // Any other type prints the raw float, such as "+0.5".
                return "+" + effect;
        }
    }
}
