using UnityEngine;

/// <summary>
/// Serializable so that states can be edited in the inspector.
/// </summary>
[System.Serializable]
public class LightState
{
    // Angle of the light
    public Vector3 angle;
    // Color of the light
    public Color color;
    // Duration this light takes to go from its previous state to this one
    public float duration;
    // Intensity of the light
    public float intensity;

    public LightState(Vector3 angle, Color color, float duration, float intensity)
    {
        this.angle = angle;
        this.color = color;
        this.duration = duration;
        this.intensity = intensity;
    }

    /// <summary>
    /// Copies every value from another state but uses a new angle, so a change can keep the current
    /// rotation.
    /// </summary>
    public LightState(LightState otherState, Vector3 angle)
    {
        this.angle = angle;
        color = otherState.color;
        duration = otherState.duration;
        intensity = otherState.intensity;
    }
}
public class LightController : MonoBehaviour
{
    public Light lightComponent;
    // Start, middle and end state of the light
    public LightState start;
    public LightState middle;
    public LightState end;

    // Routine if the light is changing
    private Coroutine routine;
    // Routine for lightning
    private Coroutine lightningRoutine;

    /// <summary>
    /// Snaps to a state with no animation: middle when shown, end when hidden, and the object is
    /// disabled when hidden. A running transition is stopped first.
    /// </summary>
    public void Set(bool show)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        gameObject.SetActive(show);
        LightState state = show ? middle : end;
        transform.eulerAngles = state.angle;
        lightComponent.color = state.color;
        lightComponent.intensity = state.intensity;
    }

    // Change light from start, middle and end states
    public void Show(bool show)
    {
        // Enabled first, since a coroutine cannot be started on an inactive object.
        gameObject.SetActive(true);

        LightState state = show ? start : middle;
        LightState other = show ? middle : end;

        if (routine != null)
        {
            StopCoroutine(routine);
            // An interrupted transition continues from the light's current values, so the light
            // does not jump back to start or middle.
            state = new LightState(transform.eulerAngles, lightComponent.color, start.duration, lightComponent.intensity);
        }
        // A hide transition disables the object at its end.
        routine = StartCoroutine(Change(state, other, !show));
    }

    // Change the lighting
    public void Change(LightState newState, bool changeRotation)
    {
        gameObject.SetActive(true);
        Vector3 targetRotation = changeRotation ? newState.angle : transform.eulerAngles;
        // A zero duration is fine here, because the coroutine divides only by the target's
        // duration.
        LightState start = new LightState(transform.eulerAngles, lightComponent.color, 0f, lightComponent.intensity);
        LightState end = new LightState(newState, targetRotation);
        // A running transition is stopped, so only this one writes the light.
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = StartCoroutine(Change(start, end, false));
    }

    // Start the lightning routine
    public void StartLightIntensityRoutine(bool start, RandomLightNoise setup)
    {
        if (lightningRoutine != null)
        {
            StopCoroutine(lightningRoutine);
            lightningRoutine = null;

            // End on middle lighting
            if (!start)
            {
                // Stopping the lightning returns the light to the middle state, because the loop
                // may have ended partway with an odd intensity and angle.
                transform.eulerAngles = middle.angle;
                lightComponent.color = middle.color;
                lightComponent.intensity = middle.intensity;
            }
        }

        if (start)
        {
            lightningRoutine = StartCoroutine(ChangeLightIntensityRandomRoutine(setup));
        }
    }

    // Change lighting between two lighting states
    private System.Collections.IEnumerator Change(LightState first, LightState second, bool hide)
    {

        // A duration of zero makes t infinite after one frame, so the change happens at once.
        for (float t = 0f; t < 1f; t += Time.deltaTime / second.duration)
        {
            transform.eulerAngles = Vector3.Lerp(first.angle, second.angle, t);
            lightComponent.color = Color.Lerp(first.color, second.color, t);
            lightComponent.intensity = Mathf.Lerp(first.intensity, second.intensity, t);
            yield return null;
        }
        transform.eulerAngles = second.angle;
        lightComponent.color = second.color;
        lightComponent.intensity = second.intensity;

        if (hide)
        {
            gameObject.SetActive(false);
        }

        // Cleared so that Show knows no transition is running and starts from a stored state.
        routine = null;
    }

    // Set up routine for lightning
    private System.Collections.IEnumerator ChangeLightIntensityRandomRoutine(RandomLightNoise setup)
    {
        // The values at the start become the resting level that every flash returns to.
        float startIntensity = lightComponent.intensity;
        Vector3 startAngle = transform.eulerAngles;

        while (true)
        {

            // Choose angles for the lightning
            Vector3 newAngle = Vector3.Lerp(startAngle, setup.otherAngle, Random.Range(0, 1f));
            transform.eulerAngles = newAngle;

            float lightUpDuration = Random.Range(setup.lightUpDuration.x, setup.lightUpDuration.y);
            float endIntensity = Random.Range(setup.intensityVariation.x, setup.intensityVariation.y);

            // Lightning lighting up
            for (float t = 0f; t < 1f; t += Time.deltaTime / lightUpDuration)
            {
                lightComponent.intensity = Mathf.Lerp(startIntensity, endIntensity, t);
                yield return null;
            }

            // Sound of thunder
            AudioHandler.handler.PlayThunderSound(endIntensity / setup.intensityVariation.y);

            // Lightning lighting down
            float currentIntensity = lightComponent.intensity;
            float lightDownDuration = Random.Range(setup.lightDownDuration.x, setup.lightDownDuration.y);

            for (float t = 0f; t < 1f; t += Time.deltaTime / lightDownDuration)
            {
                lightComponent.intensity = Mathf.Lerp(endIntensity, startIntensity, t);
                transform.eulerAngles = Vector3.Lerp(newAngle, startAngle, t);
                yield return null;
            }
            // Snaps back exactly so that small errors do not build up over many flashes.
            lightComponent.intensity = startIntensity;
            transform.eulerAngles = startAngle;

            // Delay between lightning
            yield return new WaitForSeconds(Random.Range(setup.delayDuration.x, setup.delayDuration.y));
        }
    }
}
