/*
 * Keeps one persistent PrefabController instance that holds inspector-assigned prefabs, effects,
 * sprites, colors, materials and a mesh, plus a few static constants, so other code can reach
 * shared assets through PrefabController.controller. Its only behavior is the singleton setup in
 * Awake, which keeps the first instance across scene loads and destroys later copies. PathLands
 * wraps a GameObject array so that an array of PathLands can be stored as nested lists in the
 * inspector.
 */
using System;
using UnityEngine;

/// <summary>
/// A wrapper class is needed because Unity cannot serialize a jagged array directly.
/// </summary>
[System.Serializable]
public class PathLands
{
    public GameObject[] lands;
}

public class PrefabController : MonoBehaviour
{
    public static PrefabController controller; //used for singleton pattern.

    /// <summary>
    /// Unity does not serialize static fields, so these values come only from code and not from the
    /// inspector, and they are shared no matter which instance exists.
    /// </summary>
    public static float groundHeight = 7.53f;
    public static int differentMonstersCount = 29;
    public static int differentTowersCount = 16;

    public float rangeAsTextMultiplier;

    public BuildingInformation buildingInformation;

    [Header("Building blocks")]
    public PaperWithImage paperWithImage;
    public PaperWithImage paperWithImageAndText;

    [Header("Prefabs")]
    public Building[] towers;
    public LastDefence lastDefence;
    public GameObject castle;
    public GameObject lighthouse;
    /// <summary>
    /// Each entry holds its own Building array, so one index selects a whole list of buildings.
    /// </summary>
    public BuildingLevels[] buildings;
    public Monster[] monsters;
    public GameObject[] towerFoundations;
    public BuildSpot buildSpot;
    public GameObject[] buildSpotNature;
    public PathLands[] pathLands;
    public GameObject foodStorageBuildingPrefab;
    public GameObject farmHouseBuildingPrefab;

    [Header("Effects")]
    public ParticleSystem fallingBuildingHittingGround;
    public EffectFollower healingEffect;

    [Header("Sprites")]
    public Sprite iconSettler;
    public Sprite iconSettlerEmpty;
    public Sprite iconResourceGold;
    public Sprite iconResourceWood;
    public Sprite iconResourceStone;
    public Sprite iconResourceMetal;
    public Sprite iconResourceMagic;
    public Sprite iconResourceFood;
    public Sprite iconSword;
    public Sprite iconSilence;
    public Sprite iconRange;
    public Sprite iconDamageBuffer;
    public Sprite iconRangeBuffer;
    public Sprite iconSettlerBuffer;
    public Sprite iconFlying;
    public Sprite iconFlyingPiercing;
    public Sprite iconExplosion;
    public Sprite iconHealer;
    public Sprite iconSpeedBuffer;
    public Sprite iconSpawner;
    public Sprite iconTowerDestroyer;
    public Sprite iconDifficultyNormal;
    public Sprite iconDifficultyHard;
    public Sprite iconDifficultyInsane;

    public Sprite[] iconStars;
    public Sprite iconStarBackground;

    public Sprite iconTutorial;
    public Sprite iconTutorialMute;
    public Sprite iconSound;
    public Sprite iconSoundMute;
    public Sprite iconStatistics;
    public Sprite iconDate;
    public Sprite iconBufferMonsterResources;
    public Sprite iconBufferResources;
    public Sprite iconStorage;
    public Sprite iconReloadTime;
    public Sprite iconSlow;
    public Sprite iconXP;
    public Sprite iconLevel;
    public Sprite[] iconBuildingLevels;
    public Sprite iconResourceWoodCircle;
    public Sprite iconResourceStoneCircle;
    public Sprite iconResourceMetalCircle;
    public Sprite iconResourceMagicCircle;
    public Sprite iconTimeOfDaySun;
    public Sprite iconTimeOfDayMoon;

    public Sprite[] papers;

    [Header("Colors")]
    public Color negativeValueColor;
    public Color neutralValueColor;
    public Color positiveValueColor;

    [Header("Materials")]
    public Material landPickSymbol;
    public Material landUnpickSymbol;
    public Material landTurnSymbol;
    public Material landStraightSymbol;
    public Material landEmptySymbol;

    [Header("Models")]
    public Mesh landStartEnd;

    void Awake()
    {
        // The first instance survives scene loads. A copy that comes with a newly loaded scene is
        // destroyed, so references keep pointing at the original's assets.
        if (controller == null) //check if there already is a UIController, if not...
        {
            controller = this; //set this to UIController 
            DontDestroyOnLoad(gameObject);
        }
        else if (controller != null) //if there is an instance already... 
        {
            Destroy(gameObject); //destroy the one attached to this Game Object.
        }
    }
}
