/*
 * Lists the three kinds of building the game distinguishes.
 */
using UnityEngine;

public enum BuildingType { BaseBuilding, Tower, Structure }
