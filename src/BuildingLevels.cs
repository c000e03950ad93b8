/*
 * Serializable wrapper that lets Unity store nested Building arrays in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class BuildingLevels
{
    public Building[] levels;
}
