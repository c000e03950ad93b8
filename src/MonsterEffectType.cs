/*
 * Extension methods on MonsterEffectType that give its display name, its icon from the prefab
 * controller, and whether it runs on a cooldown.
 */
using UnityEngine;

static class MonsterEffectTypeMethods
{
    public static string ToString(this MonsterEffectType type)
    {
        switch (type)
        {
            case MonsterEffectType.Explosive:
                return "Explosive";
            case MonsterEffectType.Destroyer:
                return "Destroyer";
            case MonsterEffectType.Healer:
                return "Healer";
            case MonsterEffectType.SubSpawner:
                return "Sub Spawner";
            case MonsterEffectType.Buffer:
                return "Monster Buffer";
            default:
                // Any value not listed above yields this text.
                return "Error";
        }
    }

    public static Sprite ToSprite(this MonsterEffectType type)
    {
        switch (type)
        {
            case MonsterEffectType.Explosive:
                return PrefabController.controller.iconExplosion;
            case MonsterEffectType.Destroyer:
                return PrefabController.controller.iconTowerDestroyer;
            case MonsterEffectType.Healer:
                return PrefabController.controller.iconHealer;
            case MonsterEffectType.SubSpawner:
                return PrefabController.controller.iconSpawner;
            // Buffer and any other unlisted value fall back to the explosion icon. MonsterBuffer
            // overrides ToSprite to choose its own icon by buff kind.
            default:
                return PrefabController.controller.iconExplosion;
        }
    }

    public static bool HasCooldown(this MonsterEffectType type)
    {
        // SetEffectRepresentator uses this result, and false hides the effect's timer panel.
        switch (type)
        {
            case MonsterEffectType.Healer:
            case MonsterEffectType.Destroyer:
                return true;
            default:
                return false;
        }
    }
}
