/*
 * Switches between a sun light and a moon light, and turns rain and sun-flare particle effects on
 * and off. The active light starts as the moon. Cycle hides it, swaps to the other light and shows
 * that one, while SetTimeOfDayInstantly sets both lights directly. Storm simulation pairs rain and
 * forest audio with a light-intensity routine on whichever light is active at the time of the
 * call.
 */
using UnityEngine;

[System.Serializable]
public class RandomLightNoise
{
    public Vector2 intensityVariation;
    public Vector2 lightUpDuration;
    public Vector2 lightDownDuration;

    public Vector2 delayDuration;

    public Vector3 otherAngle;
}

public class DayNightCycle : MonoBehaviour
{
    [Header("Light Variables")]
    public LightController sun;
    public LightController moon;

    [Header("Weather Variables")]
    public RandomLightNoise stormSetup;

    public ParticleSystem rain;
    public ParticleSystem sunFlairs;

    private LightController activeLight;

    void Awake()
    {
        activeLight = moon;
    }

    void Start()
    {
        // This registers in Start, so GameController.controller must already be assigned by then.
        GameController.controller.dayNightCycler = this;
    }

    public void Cycle()
    {
        activeLight.Show(false);
        activeLight = (activeLight == sun) ? moon : sun;
        activeLight.Show(true);
    }

    public void SetTimeOfDay(TimeOfDay timeOfDay)
    {
        bool isDay = (timeOfDay == TimeOfDay.Day);

        // It cycles only when the active light doesn't match the requested time, so repeated calls
        // with the same value do nothing.
        if((isDay && activeLight != sun) || (!isDay && activeLight != moon))
        {
            Cycle();
        }
    }

    public void SetTimeOfDayInstantly(TimeOfDay timeOfDay)
    {
        bool isDay = (timeOfDay == TimeOfDay.Day);

        sun.Set(isDay);
        moon.Set(!isDay);

        activeLight = isDay ? sun : moon;
    }

    public void ChangeActiveLight(LightState newState)
    {
        activeLight.Change(newState, false);
    }

    public void SimulateThunder(bool simulate)
    {
        if (simulate)
        {
            rain.gameObject.SetActive(true);
            AudioHandler.handler.SetForestSoundToRain();
            rain.Play();         
        }
        else
        {
            // Stopping leaves the rain GameObject active, unlike SimulateSunFlairs, which
            // deactivates its object.
            AudioHandler.handler.ChangeForestClipBasedOnTime(true, false);
            rain.Stop();         
        }

        activeLight.StartLightIntensityRoutine(simulate, stormSetup);
    }

    public void SimulateSunFlairs(bool simulate)
    {
        if(simulate)
        {
            sunFlairs.gameObject.SetActive(true);
            sunFlairs.Play();        
        }
        else
        {
            sunFlairs.Stop();
            sunFlairs.gameObject.SetActive(false);
        }
    }
}
