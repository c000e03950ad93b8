/*
 * Maps each tower buff type to a label and an icon, with a fallback for any other value.
 */
using UnityEngine;

internal static class TowerBuffTypeMethods
{
    /// <summary>
    /// Because this extension is named ToString, it is reached only through static call syntax; an
    /// instance call binds to the enum's own ToString.
    /// </summary>
    public static string ToString(this TowerBuffType towerBuffType)
    {
        switch (towerBuffType)
        {
            case TowerBuffType.Damage:
                return "Damage";
            case TowerBuffType.Range:
                return "Range";
            default:
                return "Error";
        }
    }
    public static Sprite ToSprite(this TowerBuffType towerBuffType)
    {
        switch (towerBuffType)
        {
            case TowerBuffType.Damage:
                return PrefabController.controller.iconDamageBuffer;
            case TowerBuffType.Range:
                return PrefabController.controller.iconRangeBuffer;
            default:
                return PrefabController.controller.iconSettler;
        }
    }
}
