/*
 * Enumerates the categories an achievement can belong to.
 */
using UnityEngine;

public enum AchievementType { GameCompletion, DaySuccessRate, TowerBuilding, LastDefence, CurrentResourceRelated, MonsterKill, NatureRemoval, Level, SurvivorPlaythroughForever }
