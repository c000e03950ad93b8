/*
 * Holds a monster's configuration and routes damage, healing, speed and buff calls to its
 * ResourceHandler and Walker. Awake subscribes Save to the controller's save trigger, and
 * OnDestroy unsubscribes it. Start attaches an effect panel when a MonsterEffect is present. When
 * a still-active monster is destroyed outside a quit or reset, it pays out resources and
 * experience scaled by its best worth multiplier and records kill progress. Load restores a saved
 * monster's resources, path position and effect cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MonsterSpecification
{
    public bool flying;
    public bool exploding;
    public bool healing;

    public bool HasSpecifications()
    {
        return flying || exploding || healing;
    }
}

public class Monster : MonoBehaviour
{
    [Header("General Information")]
    public string title;
    public int monsterNumber;

    [Header("UI Information")]
    public Sprite monsterCircleIcon;
    public Sprite monsterCircleIconBorderless;
    public Sprite monsterCircleIconBlack;
    public bool hideInStatisticsPanel;

    [Header("Misc")]
    public int experienceWorth;
    public float spawnTime;
    public Transform hitPoint;
    public List<ResourceAmount> resourceWorth = new List<ResourceAmount>();
    public bool active;
    public MonsterSpecification specifications;
    
    public ResourceHandler resourceHandler;
    public Walker walker;
    public MonsterSound soundType;
    public MonsterEffect monsterEffect;

    /// <summary>
    /// Holds one entry per active multiplier source. The payout uses only the largest entry, and
    /// never less than 1.
    /// </summary>
    private List<float> resourceWorthMultipliers;   

    private void Awake()
    {
        active = true;
        resourceWorthMultipliers = new List<float>();
        GameController.controller.saveTrigger += Save;
    }

    private void Start()
    {
        if (CanBeSilenced())
        {
            monsterEffect.SetEffectRepresentator(resourceHandler.AddMonsterEffectRepresentator());
        }

        if(soundType != MonsterSound.none)
        {
            AudioHandler.handler.PlayMonsterSound(soundType, 1);
        }
        
    }

    private void OnDestroy()
    {
        bool gameIsQuittingOrResetting = GameController.controller.IsQuittingOrResetting();

        //If this monster is not destroyed by escaping the level, give resources to player
        if (!gameIsQuittingOrResetting)
        {
            // The active flag gates the payout: a monster removed with active false yields no
            // resources, experience or kill progress.
            if (active)
            {
                // The largest entry is taken rather than a product of entries. With entries 1.5
                // and 2 the multiplier is 2, and entries below 1 are ignored because the start
                // value is 1.
                float worthMultiplier = 1;
                foreach (float multi in resourceWorthMultipliers)
                {
                    if (multi > worthMultiplier)
                    {
                        worthMultiplier = multi;
                    }
                }

                for (int i = 0; i < resourceWorth.Count; i++)
                {
                    // Amounts are rewritten in place, so 7 becomes 14 at multiplier 2, and this
                    // scaled list is what AddResources receives.
                    resourceWorth[i].amount = Mathf.RoundToInt(worthMultiplier * resourceWorth[i].amount);
                }

                //Attempt to update achievement about monster effects killed
                if (monsterEffect != null)
                {
                    // The last argument identifies the kill category: the effect type's integer
                    // here, 1 for flying monsters and 0 for every kill.
                    StatisticsController.controller.UpdateAchievementProgress(
                    AchievementType.MonsterKill, true, 1, monsterEffect.GetTypeAsInt());
                }

                //Attempt to update achievement about flying monsters killed
                if(IsFlying())
                {
                    StatisticsController.controller.UpdateAchievementProgress(
                    AchievementType.MonsterKill, true, 1, 1);
                }

                int xpWorth = Mathf.RoundToInt(worthMultiplier * experienceWorth);
                GameController.controller.AddXP(xpWorth);

                //Update achievement about all monsters killed
                StatisticsController.controller.UpdateAchievementProgress(
                    AchievementType.MonsterKill, true, 1, 0);

                VisualResourceDiff diff = ResourceController.controller.AddResources(resourceWorth, gameObject.transform.position, false);
                diff.SetXPGain(xpWorth);
            }

            //Stop making monster dying sound
            if (soundType != MonsterSound.none)
            {
                // This runs on every destruction outside quit or reset, including for inactive
                // monsters.
                AudioHandler.handler.PlayMonsterSound(soundType, -1);
            }
        }

        // These two calls run even when quitting or resetting, so the monster count and the save
        // trigger subscription are always released.
        GameController.controller.DecreaseMonsterCountByOne(this);
        GameController.controller.saveTrigger -= Save;

    }

    /// <summary>
    /// With a buff amount of 0.5, held resources of 150 are stored as 150 / 1.5 = 100.
    /// </summary>
    public void Save()
    {
        // The effect cooldown is saved as the representator's timer scale, a 0 to 1 fraction. The
        // resources are saved unbuffed, as the buffers in range buff them again after a continue.
        MonsterData mData = new MonsterData(monsterNumber, resourceHandler.GetMonsterResources() * (1 / (1 + resourceHandler.GetBuffAmount())), walker.GetCurrentPathPoint(),
            walker.GetPathPercentageCompleted(), GetEffectCooldown(), transform.position, transform.eulerAngles);
        GameController.controller.AddMonsterData(mData);
    }

    public void Load(Path[] pathPoints, float pathDistance, MonsterData monsterData)
    {
        resourceHandler.Load(monsterData.monsterResources);
        walker.Load(pathPoints, pathDistance, monsterData.pathCompletePercentage, monsterData.currentPathPoint, monsterData.GetPosition(), monsterData.GetRotation());

        // The saved cooldown fraction goes into cdStartTimer, which the effect's cooldown loop
        // reads as its starting point.
        if (CanBeSilenced())
        {
            monsterEffect.SetCooldownStartTimer(monsterData.effectCooldown);
        }
    }

    public int MonsterKillWorth()
    {
        // Without an effect a kill counts as 1, while an effect reports its own value.
        if(monsterEffect == null)
        {
            return 1;
        }

        return monsterEffect.MonsterKillWorth();
    }

    public Vector3 GetHitPoint()
    {
        return hitPoint.position;
    }

    public float GetLife()
    {
        return resourceHandler.GetLife();
    }

    public float GetMaxLife()
    {
        return resourceHandler.maxResources.life;
    }

    public float GetCurrentLifePercentage()
    {
        return resourceHandler.GetLifePercentageLeft();
    }

    public float GetPathPercentageCompleted()
    {
        return walker.GetPathPercentageCompleted();
    }

    public bool IsDead()
    {
        return resourceHandler.resources.IsDeplete();
    }

    public bool IsFlying()
    {
        return specifications.flying;
    }

    public bool HasArmor()
    {
        return resourceHandler.maxResources.armor > 0;
    }

    public bool HasShield()
    {
        return resourceHandler.maxResources.shield > 0;
    }

    public void SetResourceWorthMultiplier(bool add, float multiplier)
    {
        if(add)
        {
            // Remove drops only the first equal entry, so each removal must pass the same value
            // that was added.
            resourceWorthMultipliers.Add(multiplier);
        }
        else
        {
            resourceWorthMultipliers.Remove(multiplier);
        }
    }

    public void SetSpawn(Path[] path, float pathDistance)
    {
        walker.SetPath(path, pathDistance);
    }

    public void BuffResources(bool add, float effect)
    {
        resourceHandler.BuffResources(add, effect);
    }

    public void TakeDamage(DamageStats damageStats)
    {
        resourceHandler.TakeDamage(damageStats);
    }

    public void AlterSpeed(bool speedUp, bool add, float speedImpact)
    {
        walker.AlterSpeed(speedUp, add, speedImpact);
    }

    public void Heal(float healAmount)
    {
        resourceHandler.Heal(healAmount);
    }

    public bool CanBeSilenced()
    {
        return monsterEffect != null;
    }

    public float GetEffectCooldown()
    {
        if (CanBeSilenced())
        {
            return monsterEffect.GetEffectCooldown();
        }

        return 0;
    }

    public void Silence(bool silence, int silencingPower)
    {
        if (CanBeSilenced())
        {
            // A silencer works only when its power is at least the effect's power, so a
            // silencingPower of 1 cannot silence an effect of power 2.
            if (monsterEffect.effectPower <= silencingPower)
            {
                monsterEffect.Silence(silence);
            }
        }
    }

    public void Activate()
    {
        walker.StartWalking();
    }
}
