/*
 * Maps each Difficulty value to a display label and an icon sprite from PrefabController,
 * returning "Error" or null for values outside the three handled cases.
 */
using UnityEngine;

static class DifficultyMethods
{
    /// <summary>
    /// Written as difficulty.ToString(), C# binds to the enum's own ToString instead of this
    /// extension, so this label comes only from DifficultyMethods.ToString(difficulty).
    /// </summary>
    public static string ToString(this Difficulty difficulty)
    {
        switch(difficulty)
        {
            case Difficulty.Normal:
                return "Normal";
            case Difficulty.Hard:
                return "Hard";
            case Difficulty.Insane:
                return "Insane";
            default:
                return "Error";
        }
    }

    public static Sprite ToSprite(this Difficulty difficulty)
    {
        switch(difficulty)
        {
            case Difficulty.Normal:
                return PrefabController.controller.iconDifficultyNormal;
            case Difficulty.Hard:
                return PrefabController.controller.iconDifficultyHard;
            case Difficulty.Insane:
                return PrefabController.controller.iconDifficultyInsane;
            default:
                return null;
        }
    }
}
