/*
 * Runs a placed building's lifecycle: it registers for game-wide time and save events, loads saved
 * level and settler counts, upgrades, fills selection and information panels, replaces an older
 * building, and is destroyed with one of three animations. Most work goes to an optional level
 * handler, an optional settler handler and a building effect, and the active flag gates selection,
 * saving and destruction. Towers add to the built-tower statistic in Awake, and Load and
 * resource-returning destruction subtract from it. Activation places a floating information panel
 * and records a center point that the implosion and sinking animations use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Building : MonoBehaviour
{
    [Header("Instantiation related variables")]

    public BuildingEffect buildingEffect;
    /// <summary>
    /// This may be null. GetInitialLevelRequirement, ShowInformation, UpdatePriceInformation,
    /// CanBeDestroyed and ActivateBuilding check for null, while GetLevel, Save and Upgrade use it
    /// directly. DestroyBuilding destroys this component.
    /// </summary>
    public LevelHandler levelHandler;
    /// <summary>
    /// Null marks a building without settlers, and IsSettlerBuilding tests exactly that.
    /// </summary>
    public SettlerHandler settlerHandler;


    [Header("Building related variables")]
    public string title;
    public BuildingType type;
    public int buildingNumber;
    public Sprite buildingCircleImage;
    public Sprite buildingCircleImageBlack;
    public string description;
    /// <summary>
    /// Added to the type's base height when ActivateBuilding places the information panel.
    /// </summary>
    public float informationOffset;


    [Header("Audio Variables")]
    public AudioClipSetup selectionAudio;

    /// <summary>
    /// World heights for the information panel: towers use towerInformationHeight and all other
    /// types use baseInformationHeight, shared by every building.
    /// </summary>
    public static float towerInformationHeight = 9.83f;
    public static float baseInformationHeight = 11f;

    private BuildingInformation information;
    /// <summary>
    /// Towers stay false until ActivateBuilding runs, while other types are set true in Awake;
    /// replacement by an upgrade and destruction clear it.
    /// </summary>
    private bool active;
    /// <summary>
    /// The midpoint between the building and its information panel, set in ActivateBuilding and
    /// zero until then.
    /// </summary>
    private Vector3 centerPoint;

    void Awake()
    {
        // OnDestroy removes both subscriptions, except that the time-change handler is left in
        // place while the game is quitting.
        GameController.controller.timeChange += TriggerTimeChange;
        GameController.controller.saveTrigger += Save;

        if (type == BuildingType.Tower)
        {
            // Towers count as built here; Load and resource-returning destruction subtract one
            // again.
            StatisticsController.controller.ChangeTowerBuiltStat(buildingNumber, 1);
        }
        else
        {
            active = true;
        }

        if (IsSettlerBuilding())
        {
            // Gives the settler handler this building's effect, which exposes SetSettlerCount.
            settlerHandler.SetSettlerAffectedComponent(buildingEffect);
        }

    }

    private void Start()
    {
        // Start runs after Awake, so a Faller on this object is told which building to activate.
        Faller faller = GetComponent<Faller>();
        if (faller != null)
        {
            faller.activateBuilding = this;
        }
    }

    void OnDestroy()
    {
        // While quitting, the information panel is not destroyed and only the save subscription is
        // removed.
        if (!GameController.controller.isQuitting)
        {
            if (information != null)
            {
                Destroy(information.gameObject);
            }
            GameController.controller.timeChange -= TriggerTimeChange;
        }
        GameController.controller.saveTrigger -= Save;
    }

    public void Save()
    {
        // Only active base buildings are written here (towers are saved with their build spots), so
        // a building replaced by an upgrade is left out of the save.
        if (active && type == BuildingType.BaseBuilding)
        {
            GameController.controller.AddBuildingData(buildingNumber, levelHandler.level, GetCurrentNumberOfSettlers(), levelHandler.GetDayOfPurchase(), transform.localPosition);
        }
    }

    public void Load(int level, int settlerCount, int dayOfPurchase, bool upgradedToday)
    {
        Faller faller = GetComponent<Faller>();
        if (faller != null)
        {
            // Loaded buildings are placed without the fall.
            faller.skipFall = true;
        }

        // Offsets the +1 that Awake adds for towers.
        StatisticsController.controller.ChangeTowerBuiltStat(buildingNumber, -1);
        levelHandler.SetUpgradeLevel(this, level, dayOfPurchase, upgradedToday);
        if (IsSettlerBuilding())
        {
            settlerHandler.SetSettlerCount(settlerCount, false);
        }
    }
    /// <summary>
    /// An overload without level data that restores only settlers and the purchase day.
    /// </summary>
    public void Load(int settlerCount, int dayOfPurchase)
    {
        if (IsSettlerBuilding())
        {
            settlerHandler.SetSettlerCount(settlerCount, false);
        }
        levelHandler.SetDayOfPurchase(dayOfPurchase);
    }

    public void TriggerTimeChange(bool day, bool lastDay)
    {
        // When day is true, settler buildings are deselected. Otherwise, buildings bought today go
        // into the daily note, and unless it is the last day their settlers are reset to zero.
        if (day)
        {
            if (IsSettlerBuilding())
            {
                settlerHandler.Select(false);
            }
        }
        else
        {
            if (levelHandler.PurchasedToday())
            {
                GameController.controller.AddPurchasedBuildingToDailyNote(this);
            }

            if (IsSettlerBuilding() && !lastDay)
            {
                settlerHandler.SetSettlerCount(0, false);
                settlerHandler.Select(false);
            }
        }
    }

    public void Upgrade()
    {
        // A successful upgrade that leaves a level that cannot be destroyed deactivates this
        // building and removes its panel. Any other outcome, including a failed upgrade, only
        // deselects the effect, and at max level it also triggers the tower-building achievement.
        bool success = levelHandler.Upgrade(this);
        if (success && !levelHandler.CanBeDestroyed())
        {
            SetActive(false);
            if (information != null)
            {
                Destroy(information.gameObject);
            }
        }
        else
        {
            buildingEffect.Select(false);
            if (!levelHandler.IsUpgradeable())
            {
                StatisticsController.controller.TriggerAchievement(AchievementType.TowerBuilding, buildingEffect.TowerType());
            }

        }
    }

    public int GetInitialLevelRequirement()
    {
        // A building without a level handler has a requirement of 0.
        if (levelHandler != null)
        {
            return levelHandler.GetInitialLevelRequirement();
        }
        return 0;
    }

    public void Select(bool select)
    {
        // Full selection needs settlers and an active building, whereas LightSelect only
        // highlights the effect.
        if (IsSettlerBuilding() && active)
        {
            settlerHandler.Select(select);
            buildingEffect.Select(select);
        }
    }
    public void LightSelect(bool select)
    {
        if (HasEffect())
        {
            buildingEffect.Select(select);
        }
    }

    public bool IsSelectable()
    {
        return active;
    }

    public void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.ClearAllButtons();
        buildingPanel.SetBuildingInformation(title);
        // The level-up button always goes to Upgrade. The destroy button is wired only for
        // destroyable buildings, and always with resources returned.
        buildingPanel.levelUpButton.onClick.AddListener(Upgrade);
        if (HasEffect())
        {
            buildingEffect.ShowInformation(buildingPanel);
        }

        if (levelHandler != null)
        {
            levelHandler.SetLevelInformation(buildingPanel);
        }

        if (IsSettlerBuilding())
        {
            settlerHandler.SetSettlerInformation(buildingPanel);
        }

        if (CanBeDestroyed())
        {
            buildingPanel.destroyButton.onClick.AddListener(() => DestroyBuilding(true));
        }
    }
    public void UpdatePriceInformation(BuildingPanel buildingPanel)
    {
        // Prices refresh only once the level requirement is met.
        if (levelHandler != null && levelHandler.IsLevelRequirementMet())
        {
            levelHandler.UpdatePriceInformation(buildingPanel);
        }
    }

    public void InheritFromBuilding(Building building)
    {
        // Settler slots and the settler count carry over only when both the old and the new
        // building have settlers.
        if (IsSettlerBuilding() && building.IsSettlerBuilding())
        {
            settlerHandler.SetExtraSettlerSlots(building.GetSettlerHandler().GetExtraSettlerSlots());
            settlerHandler.SetSettlerCount(building.GetSettlerHandler().GetCurrentNumberOfSettlers(), false);
        }

        // With a Faller, the old building is handed to it, the fall delay is set to zero, and
        // activation goes through its activateBuilding. Without one, this building activates at
        // once and the old one is destroyed now.
        Faller faller = GetComponent<Faller>();
        if (faller != null)
        {
            faller.replacedObject = building.gameObject;
            faller.SetFallDelayToZero();
            faller.activateBuilding = this;
        }
        else
        {
            // Passing false makes activation spawn the level-up text.
            ActivateBuilding(false);
            Destroy(building.gameObject);
        }
    }

    public void ReplaceObject(BuildSpot buildSpot)
    {
        buildSpot.SetTower(this);
    }

    public int GetLevel()
    {
        return levelHandler.level;
    }
    public Sprite GetLevelImage()
    {
        return levelHandler.GetLevelSprite();
    }
    public bool IsMaxLevel()
    {
        return !levelHandler.IsUpgradeable();
    }
    public bool HasEffect()
    {
        return buildingEffect != null;
    }
    public bool CanBeDestroyed()
    {
        return levelHandler != null && levelHandler.CanBeDestroyed();
    }
    public void DestroyBuilding(bool returnResources, bool destroyByLastBoss = false)
    {
        // Only an active, destroyable building is removed, and SetActive(false) below turns any
        // repeated call into a no-op.
        if (CanBeDestroyed() && active)
        {
            // The flags choose the animation. Returning resources gives an implosion and lowers
            // the built count, destruction by the last boss gives the sinking animation, and any
            // other case gives an explosion.
            levelHandler.SetActive(returnResources);
            if (returnResources)
            {
                StatisticsController.controller.ChangeTowerBuiltStat(buildingNumber, -1);
                StartCoroutine(RunImplosionAnimation());
            }
            else if (destroyByLastBoss)
            {
                StartCoroutine(RunDisappearAnimation());
            }
            else
            {
                StartCoroutine(RunDestructionAnimation());
            }

            // Only the level handler component is destroyed here; the game object goes when the
            // started animation finishes.
            Destroy(levelHandler);
            buildingEffect.Select(false);
            MenuController.controller.HideBuildingPanelForBuilding(this);

            SetActive(false);
            if (IsSettlerBuilding())
            {
                settlerHandler.SetSettlerCount(0, true);
            }
            if (information != null)
            {
                information.Show(false);
            }
            if (HasEffect())
            {
                buildingEffect.SetActive(false);
            }
            // A parent transform is required here, and when that parent is a BuildSpot it is told
            // its tower is gone.
            BuildSpot buildSpot = transform.parent.GetComponent<BuildSpot>();
            if (buildSpot != null)
            {
                buildSpot.RemoveTower();
            }
        }
    }

    public bool IsSettlerBuilding()
    {
        return settlerHandler != null;
    }

    /// <summary>
    /// A building without a settler handler has no settlers.
    /// </summary>
    public int GetCurrentNumberOfSettlers()
    {
        return IsSettlerBuilding() ? settlerHandler.GetCurrentNumberOfSettlers() : 0;
    }

    public BuildingEffect GetBuildingEffect()
    {
        return buildingEffect;
    }

    public SettlerHandler GetSettlerHandler()
    {
        return settlerHandler;
    }

    public void ActivateBuilding(bool initialActivate)
    {
        // Example: a tower with informationOffset 0.5 gets its panel at height 9.83 + 0.5 = 10.33,
        // at the building's x and z.
        Vector3 visualPosition = new Vector3(transform.position.x, (type == BuildingType.Tower ? towerInformationHeight : baseInformationHeight) + informationOffset, transform.position.z);
        if (levelHandler != null)
        {
            levelHandler.SetVisualResourceDiffPosition(visualPosition);
            if (!initialActivate)
            {
                // The level-up text is skipped on the first activation and shown when this
                // building activates as a replacement.
                levelHandler.SpawnLevelUpText();
            }
        }
        if (IsSettlerBuilding())
        {
            // Only settler buildings get an information panel, placed on the world-space canvas at
            // visualPosition.
            BuildingInformation buildingInformation = Instantiate(PrefabController.controller.buildingInformation);
            CanvasController.controller.AddBuildingInformationToCanvasWorldCenter(buildingInformation.gameObject, visualPosition);
            information = buildingInformation;

            settlerHandler.InstantiateInformation(buildingInformation);
        }
        // Example: a building at y 0 with its panel at y 10.33 gives a centerPoint at y 5.165 with
        // the same x and z.
        centerPoint = 0.5f * transform.position + 0.5f * visualPosition;

        buildingEffect.InitialActivate();
        SetActive(true);
    }

    /// <summary>
    /// Keeps the building's flag and its effect's flag in step.
    /// </summary>
    private void SetActive(bool active)
    {
        this.active = active;
        buildingEffect.SetActive(active);
    }

    private IEnumerator RunImplosionAnimation()
    {
        AssetPoolHandler.handler.SpawnParticleSystem(ParticleSystemAssetType.Implosion, centerPoint);

        // The implosion lasts as long as the particle system's start lifetime.
        float scaleDuration = AssetPoolHandler.handler.GetParticleSystemStartLifetime(ParticleSystemAssetType.Implosion);

        Vector3 startScale = transform.localScale;
        Vector3 startPosition = transform.position;

        CameraShaker.controller.InstantiateZoom();

        // t grows by deltaTime / duration each frame, so a 2 s lifetime takes about 2 s. The last
        // frame may stop just short of t = 1 before the object is destroyed.
        for (float t = 0f; t < 1f; t += Time.deltaTime / scaleDuration)
        {
            transform.localScale = Vector3.Lerp(startScale, Vector3.zero, t);
            transform.position = Vector3.Lerp(startPosition, centerPoint, t);
            yield return null;
        }

        Destroy(gameObject);
    }
    private IEnumerator RunDestructionAnimation()
    {
        // The explosion spawns half a unit above the building's pivot, at 1.25 scale.
        Vector3 explosionPosition = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
        AssetPoolHandler.handler.SpawnParticleSystem(ParticleSystemAssetType.Explosion, 0, explosionPosition, 1.25f * Vector3.one);
        AudioHandler.handler.PlayBuildingDestructionSound(transform.position);

        yield return new WaitForSeconds(0.1f);

        Destroy(gameObject);
    }

    private IEnumerator RunDisappearAnimation()
    {
        AudioHandler.handler.PlayLastBossDestructionSound(transform.position);
        Vector3 startPosition = transform.position;
        // Sinks by the height of centerPoint.
        Vector3 endPosition = new Vector3(transform.position.x, transform.position.y - centerPoint.y, transform.position.z);

        // The building waits one second, then sinks over one second.
        yield return new WaitForSeconds(1f);

        float duration = 1f;
        for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
        {
            transform.position = Vector3.Lerp(startPosition, endPosition, t);
            yield return null;
        }

        Destroy(gameObject);
    }
}
