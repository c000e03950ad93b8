/*
 * Extension helpers for TimeOfDay: a label, a sun or moon icon from PrefabController, and
 * Increment, which flips Day to Night and Night to Day.
 */
using UnityEngine;

static class TimeOfDayMethods
{
    /// <summary>
    /// The enum's own ToString is chosen over this extension for time.ToString(), so call
    /// TimeOfDayMethods.ToString(time) to get this label.
    /// </summary>
    public static string ToString(this TimeOfDay time)
    {
        switch(time)
        {
            case TimeOfDay.Day:
                return "Day";
            case TimeOfDay.Night:
                return "Night";
            default:
                return "Error";
        }
    }

    public static TimeOfDay Increment(this TimeOfDay time)
    { 
        switch(time)
        {
            case TimeOfDay.Day:
                return TimeOfDay.Night;
            case TimeOfDay.Night:
                return TimeOfDay.Day;
            default:
                // Any unhandled value advances to Day.
                return TimeOfDay.Day;
        }    
    }

    public static Sprite ToSprite(this TimeOfDay time)
    {
        switch(time)
        {
            case TimeOfDay.Day:
                return PrefabController.controller.iconTimeOfDaySun;
            case TimeOfDay.Night:
                return PrefabController.controller.iconTimeOfDayMoon;
            default:
                return null;
        }
    }
}
