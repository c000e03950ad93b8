/*
 * Pre-instantiates reusable objects so that effects, projectiles, floating resource texts, monster
 * resource icons and selection markers are not created during play. The first instance becomes the
 * static handler and survives scene loads. Start builds every pool from the inspector definitions,
 * so callers must not ask for anything before it runs. Particle effects and UI texts are
 * fixed-size rings whose index advances on each request, reusing the oldest entry once the ring
 * wraps. Projectile pools start empty and grow or shrink in steps through
 * ChangeProjectilePoolSize, while marker pools are read at an index the caller chooses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector entry for one particle effect pool, keyed by type: Start makes count copies of prefab,
/// and index then walks over them at runtime.
/// </summary>
[System.Serializable]
public class ParticleSystemAsset
{
    public string title;
    public ParticleSystemAssetType type;
    public ParticleEffect prefab;
    /// <summary>
    /// Ring size; it must be at least one, because both spawn methods take the index modulo this
    /// value.
    /// </summary>
    public int count;

    // Controller variables
    public int index;
    /// <summary>
    /// Start builds it with exactly count entries, each inactive until its first spawn.
    /// </summary>
    public ParticleEffect[] instances;
}

/// <summary>
/// Inspector entry for one projectile pool: the list starts empty, and each grow call adds up to
/// extenderMultiplier entries, never past maxCount.
/// </summary>
[System.Serializable]
public class ProjectileAsset
{
    public string title;
    public ProjectileType type;
    public Projectile prefab;
    /// <summary>
    /// Equals grow calls minus shrink calls; it sets the size a shrink trims down to, not the size
    /// a grow reaches.
    /// </summary>
    public int extenderCount;
    public int extenderMultiplier;
    public int maxCount;

    // Controller variables
    public int index;
    /// <summary>
    /// GetNextProjectile advances the index before reading, so with three entries it returns 1, 2,
    /// 0; an empty list makes its modulo divide by zero, so the pool must be grown first.
    /// </summary>
    public List<Projectile> instances;
}

public class AssetPoolHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; other objects reach the pools through this static field.
    /// </summary>
    public static AssetPoolHandler handler;

    // Particle Systems
    [Header("Particle Effects")]
    public ParticleSystemAsset[] particleSystemAssetDefinitions;
    /// <summary>
    /// Filled in Start; a duplicate type in the definitions makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<ParticleSystemAssetType, ParticleSystemAsset> particleSystemAssets;

    // Projectile storage
    [Header("Projectiles")]
    public ProjectileAsset[] projectileAssetDefinitions;
    /// <summary>
    /// Filled in Start; a duplicate projectile type in the definitions makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<ProjectileType, ProjectileAsset> projectileAssets;

    // Visual Resource Diff (+50 Gold)
    [Header("UI Elements")]
    public VisualResourceDiff visualResourceDiffPrefab;
    /// <summary>
    /// Ring size for the resource texts; it must be above zero for the modulo in
    /// GetNextVisualResourceDiff.
    /// </summary>
    public int visualResourceDiffCount;
    private int visualResourceDiffIndex;
    private VisualResourceDiff[] visualResourceDiffs;

    // Monster Resource Representation
    public MonsterResourceRepresentation monsterResourceRepresentationPrefab;
    private int monsterResourceRepresentationIndex;
    /// <summary>
    /// Sized in Start from the game controller's largest monster count, not from an inspector
    /// value.
    /// </summary>
    private MonsterResourceRepresentation[] monsterResourceRepresentations;

    // Visual level text
    public VisualLevelText visualLevelTextPrefab;
    /// <summary>
    /// A single shared instance, created in Start and used directly by other code.
    /// </summary>
    [HideInInspector] public VisualLevelText visualLevelText;

    // Selection Markers
    [Header("Selection Markers")]
    public TowerRange towerRangePrefab;
    public int towerRangeCount;
    private TowerRange[] towerRanges;

    public GameObject buildspotAdditionPrefab;
    public int buildspotAdditionCount;
    private GameObject[] buildspotAdditions;

    public GameObject towerBuffMarkerPrefab;
    public int towerBuffMarkerCount;
    private GameObject[] towerBuffMarkers;

    public GameObject buildspotMarkerPrefab;
    /// <summary>
    /// One marker object, shared by every caller.
    /// </summary>
    private GameObject buildspotMarker;

    // Awake
    void Awake()
    {
        // A later copy of this object destroys itself, so only the first instance keeps the pools.
        if (handler == null)
        {
            handler = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start
    void Start()
    {
        // Init particle system assets
        particleSystemAssets = new Dictionary<ParticleSystemAssetType, ParticleSystemAsset>();
        // Each effect is created as a child of this object and deactivated; the spawn methods
        // activate it when its turn comes.
        foreach (ParticleSystemAsset asset in particleSystemAssetDefinitions)
        {
            asset.instances = new ParticleEffect[asset.count];
            for (int i = 0; i < asset.count; i++)
            {
                asset.instances[i] = Instantiate(asset.prefab, transform);
                asset.instances[i].gameObject.SetActive(false);
            }

            particleSystemAssets.Add(asset.type, asset);
        }

        // Init projectile assets
        projectileAssets = new Dictionary<ProjectileType, ProjectileAsset>();
        foreach (ProjectileAsset asset in projectileAssetDefinitions)
        {
            // Projectile pools start empty; instances are only created by
            // ChangeProjectilePoolSize.
            asset.instances = new List<Projectile>();

            projectileAssets.Add(asset.type, asset);
        }

        // Init visual resource diff storage
        visualResourceDiffs = new VisualResourceDiff[visualResourceDiffCount];
        for (int i = 0; i < visualResourceDiffCount; i++)
        {
            // These are instantiated without a parent and are not deactivated here.
            visualResourceDiffs[i] = Instantiate(visualResourceDiffPrefab);
        }

        // Init monster resource representation storage
        int largestMonsterCount = GameController.controller.GetLargestMonsterCount();
        // Relies on GameController.controller existing and answering when this Start runs.
        monsterResourceRepresentations = new MonsterResourceRepresentation[largestMonsterCount];
        for (int i = 0; i < largestMonsterCount; i++)
        {
            monsterResourceRepresentations[i] = Instantiate(monsterResourceRepresentationPrefab);
            // Each icon is placed under the canvas through the canvas controller before it is
            // hidden.
            CanvasController.controller.AddChildToCanvasWorldCenter(monsterResourceRepresentations[i].gameObject, Vector3.zero, false);
            monsterResourceRepresentations[i].gameObject.SetActive(false);
        }

        // Init visual level text
        visualLevelText = Instantiate(visualLevelTextPrefab);

        // Init TowerRanges
        towerRanges = new TowerRange[towerRangeCount];
        for (int i = 0; i < towerRangeCount; i++)
        {
            towerRanges[i] = Instantiate(towerRangePrefab, this.transform);
            // Tower ranges are hidden through their own Hide method instead of SetActive.
            towerRanges[i].Hide();
        }

        // Init buildspot options
        buildspotAdditions = new GameObject[buildspotAdditionCount];
        for (int i = 0; i < buildspotAdditionCount; i++)
        {
            buildspotAdditions[i] = Instantiate(buildspotAdditionPrefab, this.transform);
            buildspotAdditions[i].SetActive(false);
        }

        // Init tower buff markers
        towerBuffMarkers = new GameObject[towerBuffMarkerCount];
        for (int i = 0; i < towerBuffMarkerCount; i++)
        {
            towerBuffMarkers[i] = Instantiate(towerBuffMarkerPrefab, this.transform);
            towerBuffMarkers[i].SetActive(false);
        }

        // Buildspot marker
        buildspotMarker = Instantiate(buildspotMarkerPrefab, this.transform);
        buildspotMarker.SetActive(false);
    }

    // Particle Systems
    public float GetParticleSystemStartLifetime(ParticleSystemAssetType type)
    {
        // Reports the lifetime of the effect that the next SpawnParticleSystem call of this type
        // will play, because index points at it and is not advanced here.
        ParticleSystemAsset particleSystemAsset = particleSystemAssets[type];
        ParticleEffect particleEffect = particleSystemAsset.instances[particleSystemAsset.index];

        return particleEffect.GetStartLifetime();
    }

    /// <summary>
    /// Plays the effect in the ring's current slot, then advances; with count 3 the slots go 0, 1,
    /// 2, 0, so a fourth spawn restarts the first effect even if it is still playing.
    /// </summary>
    public void SpawnParticleSystem(ParticleSystemAssetType type, Vector3 position)
    {
        // Get effect
        ParticleSystemAsset particleSystemAsset = particleSystemAssets[type];
        ParticleEffect particleEffect = particleSystemAsset.instances[particleSystemAsset.index];
        particleEffect.gameObject.SetActive(true);

        // Play effect
        particleEffect.Play(position);

        // Increment index
        particleSystemAsset.index = (particleSystemAsset.index + 1) % particleSystemAsset.count;
    }

    /// <summary>
    /// Same ring walk as the position-only overload, passing color and scale on to the effect's
    /// Play.
    /// </summary>
    public void SpawnParticleSystem(ParticleSystemAssetType type, int color, Vector3 position, Vector3 scale)
    {
        // Get effect
        ParticleSystemAsset particleSystemAsset = particleSystemAssets[type];
        ParticleEffect particleEffect = particleSystemAsset.instances[particleSystemAsset.index];
        particleEffect.gameObject.SetActive(true);

        // Play effect
        particleEffect.Play(color, position, scale);

        // Increment index
        particleSystemAsset.index = (particleSystemAsset.index + 1) % particleSystemAsset.count;
    }

    // Projectile Pooling
    public Projectile GetNextProjectile(ProjectileType type)
    {
        // Get asset
        ProjectileAsset projectileAsset = projectileAssets[type];

        // Get next index
        projectileAsset.index = (projectileAsset.index + 1) % projectileAsset.instances.Count;

        // Return projectile
        return projectileAsset.instances[projectileAsset.index];
    }

    /// <summary>
    /// Grows the pool by up to extenderMultiplier new inactive projectiles, capped at maxCount, or
    /// shrinks it to extenderCount times extenderMultiplier. Example with multiplier 5 and max 12:
    /// three adds give 5, 10 and 12 entries, and a fourth keeps 12 but raises extenderCount to 4.
    /// One remove then allows min(15, 12) = 12 and keeps all of them; a second allows 10 and
    /// destroys two.
    /// </summary>
    public void ChangeProjectilePoolSize(ProjectileType type, bool add)
    {
        // Get asset
        ProjectileAsset projectileAsset = projectileAssets[type];

        // Decide to add the missing of count or to delete them
        if (add)
        {
            // Get old list count
            int oldCount = projectileAsset.instances.Count;

            // Increse counter
            projectileAsset.extenderCount++;

            // Add new elements
            int newCount = Mathf.Min(projectileAsset.maxCount, oldCount + projectileAsset.extenderMultiplier);
            // This is zero once the cap is reached, so the loop adds nothing.
            int increaseCount = newCount - oldCount;
            for (int i = 0; i < increaseCount; i++)
            {
                // New projectiles are children of this object and start inactive.
                Projectile toAdd = Instantiate(projectileAsset.prefab, this.transform);
                toAdd.gameObject.SetActive(false);
                projectileAsset.instances.Add(toAdd);
            }
        }
        else
        {
            // Decrease counter
            projectileAsset.extenderCount--;

            // Remove count elements if the list is oversized
            int maxProjectileCount = Mathf.Min(projectileAsset.extenderCount * projectileAsset.extenderMultiplier, projectileAsset.maxCount);
            // Walks from the end so that RemoveAt does not shift entries still to be visited; when
            // extenderCount falls to zero or below, every instance is removed.
            for (int i = projectileAsset.instances.Count - 1; i >= maxProjectileCount; i--)
            {
                Projectile projectile = projectileAsset.instances[i];
                // The projectile is disabled through its own method before its object is
                // destroyed.
                projectile.Disable();
                Destroy(projectile.gameObject);
                projectileAsset.instances.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns the current slot and then advances, so the first call returns entry 0; with a count
    /// of 4 the calls return 0, 1, 2, 3, 0.
    /// </summary>
    public VisualResourceDiff GetNextVisualResourceDiff()
    {
        // Current index
        int currIndex = visualResourceDiffIndex;

        // Increase index
        visualResourceDiffIndex = (visualResourceDiffIndex + 1) % visualResourceDiffCount;

        // Return VisualResourceDiff
        return visualResourceDiffs[currIndex];
    }

    /// <summary>
    /// Same ring order as GetNextVisualResourceDiff, wrapping at the array length; a largest
    /// monster count of zero makes the modulo divide by zero.
    /// </summary>
    public MonsterResourceRepresentation GetNextMonsterResourceRepresentation()
    {
        // Current index
        int currIndex = monsterResourceRepresentationIndex;

        // Increase index
        monsterResourceRepresentationIndex = (monsterResourceRepresentationIndex + 1) % monsterResourceRepresentations.Length;

        // Return MonsterResourceRepresentation
        return monsterResourceRepresentations[currIndex];
    }

    // Tower range
    public TowerRange GetTowerRange(int index)
    {
        // The caller picks the slot, which must be below towerRangeCount; a given index returns
        // the same instance on every call.
        return towerRanges[index];
    }

    // Buildspot additions
    public GameObject GetBuildspotAdditionMarker(int index)
    {
        // The index must be below buildspotAdditionCount.
        return buildspotAdditions[index];
    }

    // Tower Buff Markers
    public GameObject GetTowerBuffMarker(int index)
    {
        // The index must be below towerBuffMarkerCount.
        return towerBuffMarkers[index];
    }

    /// <summary>
    /// Hides every buff marker in the pool, whether or not it was handed out.
    /// </summary>
    public void InactivateAllTowerBuffMarkers()
    {
        foreach (GameObject marker in towerBuffMarkers)
        {
            marker.SetActive(false);
        }
    }

    // Buildspot Marker
    public GameObject GetBuildspotMarker()
    {
        return buildspotMarker;
    }

    // End of Class
}
