using UnityEngine;

[System.Serializable]
public class AudioClipSetup
{
    // Audio Clip
    public AudioClip clip;

    // Volume
    public float volume;

    // Pitch Variation
    public Vector2 pitchVariation = Vector2.one;

    // End of Class
}

[System.Serializable]
public class MultipleAudioClipSetup
{
    public AudioClipSetup[] clips;

    public AudioClipSetup GetRandomClip()
    {
        // The int overload of Random.Range excludes the upper bound, so any clip can be picked; an
        // empty array throws.
        return clips[Random.Range(0, clips.Length)];
    }

    // End of Class
}

[System.Serializable]
public class RepeatWhilePlayingClipSetup
{
    // Audio Clip
    public AudioClip clip;

    // Volume
    public float volume;

    // Is Playing
    public bool playing;

    // Pitch Variation
    public Vector2 pitchVariation = Vector2.one;

    // End of Class
}

[System.Serializable]
public class ThresholdedAudioClipSetup
{
    public AudioClipSetup setup;
    public float threshold;
    /// <summary>
    /// Meant to be compared with threshold by the caller; it holds no logic itself.
    /// </summary>
    public float counter;

    // End of Class
}

[System.Serializable]
public class SituationalAudioClipSetup
{
    // Audio Clip
    public AudioClip clip;

    // Volume
    public float volume;

    // Distance
    public float distance;

    // Pitch Distance Variations
    public Vector2 negativePitchVariation = Vector2.one;
    public Vector2 neutralPitchVariation = Vector2.one;
    /// <summary>
    /// Pitch ranges default to (1,1), meaning no pitch change until set in the inspector.
    /// </summary>
    public Vector2 positivePitchVariation = Vector2.one;

    // End of Class
}

[System.Serializable]
public class LocationBasedAudioClipSetup
{
    // Audio Clip
    public AudioClip clip;

    // Volume
    public float volume;

    // Distance
    public float distance;

    // Reference Point
    public float referencePoint;

    // Pitch Variation
    public Vector2 pitchVariation = Vector2.one;

    // End of Class
}

[System.Serializable]
public class StateBasedAudioClipSetup : LocationBasedAudioClipSetup
{
    // Transition
    public AudioClip clip2;
    /// <summary>
    /// Extends the location-based setup with a second clip and a transition time between the two.
    /// </summary>
    public float transitionTime;

    // End of Class
}

[System.Serializable]
public class IncrementalPitchAudioClip
{
    // Audio Clip
    public AudioClip clip;

    // Volume
    public float volume;

    // Pitch Step
    public float pitchStep;

    // Max Pitch
    public float maxPitch;

    // End of Class
}

[System.Serializable]
public class RepeatAudioClip
{
    public AudioSource currentSource;
    public LocationBasedAudioClipSetup clipSetup;
    public int counter;
    public Coroutine updateRoutine;
    /// <summary>
    /// Defaults to 1 so repeat timing is unscaled unless set.
    /// </summary>
    public float repeatTimeMultiplier = 1f;

    // End of Class
}

[System.Serializable]
public class MultipleAudioSourceSetup
{
    /// <summary>
    /// Count sets how many sources are created; index cycles through them.
    /// </summary>
    public int count;
    public AudioSource[] instances;
    public int index;

    // End of Class
}
