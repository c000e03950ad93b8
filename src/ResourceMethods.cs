/*
 * Maps each Resource value to a display name, a standard icon and a circle icon from
 * PrefabController, returning "Error" or null for unhandled values. It also gives a fixed count of
 * incremental resources.
 */
using UnityEngine;

static class ResourceMethods
{
    /// <summary>
    /// Written as resource.ToString(), C# binds to the enum's own ToString instead of this
    /// extension, so this mapping is reached only through ResourceMethods.ToString(resource).
    /// </summary>
    public static string ToString(this Resource resource)
    {
        switch(resource)
        {
            case Resource.Gold:
                return "Gold";
            case Resource.Wood:
                return "Wood";
            case Resource.Stone:
                return "Stone";
            case Resource.Metal:
                return "Metal";
            case Resource.Magic:
                return "Magic";
            case Resource.Food:
                return "Food";
            default:
                return "Error";
        }
    }

    public static Sprite ToSprite(this Resource resource)
    {
        switch(resource)
        {
            case Resource.Gold:
                return PrefabController.controller.iconResourceGold;
            case Resource.Wood:
                return PrefabController.controller.iconResourceWood;
            case Resource.Stone:
                return PrefabController.controller.iconResourceStone;
            case Resource.Metal:
                return PrefabController.controller.iconResourceMetal;
            case Resource.Magic:
                return PrefabController.controller.iconResourceMagic;
            case Resource.Food:
                return PrefabController.controller.iconResourceFood;
            default:
                return null;
        }
    }
    /// <summary>
    /// Gold and Food have no circle variant here and reuse the same icons that ToSprite returns.
    /// </summary>
    public static Sprite ToCircleSprite(this Resource resource)
    {
        switch (resource)
        {
            case Resource.Gold:
                return PrefabController.controller.iconResourceGold;
            case Resource.Wood:
                return PrefabController.controller.iconResourceWoodCircle;
            case Resource.Stone:
                return PrefabController.controller.iconResourceStoneCircle;
            case Resource.Metal:
                return PrefabController.controller.iconResourceMetalCircle;
            case Resource.Magic:
                return PrefabController.controller.iconResourceMagicCircle;
            case Resource.Food:
                return PrefabController.controller.iconResourceFood;
            default:
                return null;
        }
    }

    /// <summary>
    /// This is a constant, and nothing here ties it to the Resource enum, so it doesn't change when
    /// resources are added.
    /// </summary>
    public static int NumberOfIncrementalResources()
    {
        return 5;
    }
}
