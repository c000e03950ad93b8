/*
 * Holds one achievement's display data, completion target and current value. HasProgress is true
 * only when definitionValue, which defaults to -1, is zero or more.
 */
using UnityEngine;

[System.Serializable]
public class Achievement
{
    public string title;
    public string id;
    public int number;
    public Sprite image;
    public Sprite imageBlack;
    public string description;
    public bool hideCompletionValue;
    public AchievementType type;
    public int valueForCompletion;
    public bool exactValueForCompletion;
    public int definitionValue = -1;
    public bool completed;

    public int value;

    public bool HasProgress()
    {
        return definitionValue >= 0;
    }

    public float GetProgression()
    {
        // The cast comes before the division so the fraction is kept: value 3 of 4 gives 0.75.
        return (float)value / valueForCompletion;
    }
}
