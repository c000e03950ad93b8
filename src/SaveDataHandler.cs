/*
 * Keeps one persistent handler that loads the save file at startup and writes it on request. Awake
 * makes the first instance the shared handler, keeps it across scene loads and loads from the
 * persistent data path; any later instance destroys its own object. The Get methods return the
 * loaded sections or fresh defaults. SetDataAndSave replaces sections and writes the whole
 * SaveData with BinaryFormatter. Load reads through a binder that resolves only primitives,
 * strings, arrays and Lists of allowed types, and types from the save classes' own assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveDataHandler : MonoBehaviour
{
    /// <summary>
    /// Version given to a new SaveData when there is no file or it can't be read.
    /// </summary>
    public static int version;
    /// <summary>
    /// Appended directly to Application.persistentDataPath, so the leading slash is needed.
    /// </summary>
    public static string fileName = "/settlers.dat";
    public static SaveDataHandler handler;
    private string filePath;
    private SaveData saveData;

    private void Awake()
    {
        if (handler != null)
        {
            Destroy(gameObject);
        }
        else
        {
            handler = this;
            DontDestroyOnLoad(gameObject);

            filePath = Application.persistentDataPath + fileName;
            // The Get methods read saveData, which stays null until this Load runs.
            Load();
        }
    }

    public PlaythroughData GetPlaythroughData()
    {
        if (saveData.playthroughData != null)
        {
            return saveData.playthroughData;
        }
        else
        {
            // The default is not stored in saveData; it is kept only once passed to
            // SetDataAndSave.
            return new PlaythroughData(ResourceController.controller.startResourceAmount);
        }
    }

    public StatisticsData GetStatisticsData(int achievementCount, int numberOfDays)
    {
        if (saveData.statisticsData != null)
        {
            return saveData.statisticsData;
        }
        else
        {
            return new StatisticsData(achievementCount, numberOfDays);
        }
    }

    public SettingsData GetSettingsData()
    {
        if (saveData.settingsData != null)
        {
            return saveData.settingsData;
        }
        else
        {
            return new SettingsData();
        }
    }

    public void SetDataAndSave(PlaythroughData playthroughData, StatisticsData statisticsData, SettingsData settingsData)
    {
        // A null playthrough keeps the previous one, while null statistics or settings are stored
        // as given.
        if (playthroughData != null)
        {
            saveData.playthroughData = playthroughData;
        }

        saveData.statisticsData = statisticsData;
        saveData.settingsData = settingsData;

        Save();
    }

    private void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create truncates an existing file, so every save rewrites it whole.
        FileStream stream = File.Create(filePath);

        formatter.Serialize(stream, saveData);
        stream.Close();
    }

    private void Load()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();

        if (File.Exists(filePath))
        {
            using (FileStream stream = File.Open(filePath, FileMode.Open))
            {
                try
                {
                    // A type outside the allowed set makes BindToType throw, which leads into this
                    // catch.
                    saveData = (SaveData)formatter.Deserialize(stream);
                }
                catch (SerializationException)
                {
                    // A corrupt file or a disallowed type starts a new save, which the next save
                    // writes over it.
                    saveData = new SaveData(version);
                }
            }
        }
        else
        {
            saveData = new SaveData(version);
        }
    }

    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Lookup by assembly-qualified name; an unknown name gives null and is rejected.
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                // Arrays are judged by their element type, so int[][] comes down to int and
                // passes.
                return IsAllowed(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                // List<T> is the only generic type admitted, and only if each type argument
                // passes; List<bool[]> passes through bool.
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                {
                    return false;
                }

                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }

                return true;
            }

            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(SaveData).Assembly;
        }
    }
}
