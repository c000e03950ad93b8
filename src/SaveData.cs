/*
 * Top-level saved object: a version number plus statistics, playthrough and settings sections,
 * each null until assigned.
 */
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public int version;
    public StatisticsData statisticsData;
    public PlaythroughData playthroughData;
    public SettingsData settingsData;

    public SaveData(int versionNumber)
    {
        version = versionNumber;
    }
}
