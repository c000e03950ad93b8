/// <summary>
/// Saved mute flags for tutorial and sound, both false by default.
/// </summary>
[System.Serializable]
public class SettingsData
{
    public bool tutorialMuted;
    public bool soundMuted;
}
