/*
 * Runs a defensive structure that kills monsters entering its trigger, and sells health restores
 * and maximum-health increases through a shared LastDefencePanel. SetPanel must run before Start,
 * because Start wires the panel buttons immediately and sets the starting laser state. After that,
 * the GameController timeChange event drives ToggleLasers, which switches the particle lasers one
 * after another with a delay. Damage taken and blocked-monster counts accumulate for other code to
 * read. Load restores life values and damage taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastDefence : MonoBehaviour
{
    public ResourceHandler resource;
    public float hpRestoreAmount;
    public float hpIncreaseAmount;
    public ResourceAmount[] hpPrice;
    public ResourceAmount[] hpMaxPrice;
    public ParticleSystem[] lasers;
    public float laserToggleDelay;
    private LastDefencePanel panel;

    private float damageTaken;
    private int blockedMonsters;

    void Start()
    {
        // The panel is shared, so a previous wall's listeners are removed first. Restoring heals
        // up to the current maximum, while extending raises the maximum; each button charges its
        // own price array.
        panel.restoreHpButton.onClick.RemoveAllListeners();
        panel.extendHpButton.onClick.RemoveAllListeners();
        panel.restoreHpButton.onClick.AddListener(delegate { ExecutePurchase(true, hpPrice, hpRestoreAmount); });
        panel.extendHpButton.onClick.AddListener(delegate { ExecutePurchase(false, hpMaxPrice, hpIncreaseAmount); });

        panel.SetSubPanel(resource.GetRepresentator());
        panel.SetAmounts(hpRestoreAmount, hpIncreaseAmount);

        bool laserSoundActive = true;
        // Lasers run only by day while game data is active, so outside that case they are
        // stopped at start and the laser sound begins in the off state.
        if (GameController.controller.GetTime() != TimeOfDay.Day || !GameController.controller.IsDataActive())
        {
            panel.ShowSubPanel(GameController.controller.IsDataActive());
            foreach (ParticleSystem laser in lasers)
            {
                laser.Stop();
            }

            laserSoundActive = false;
        }

        AudioHandler.handler.PlayLastDefenceLaserSound(laserSoundActive, transform.position);
        GameController.controller.timeChange += ToggleLasers;
    }

    private void OnTriggerEnter(Collider other)
    {
        Monster monster = other.gameObject.GetComponent<Monster>();

        if (monster != null)
        {
            AudioHandler.handler.PlayLastDefenceMonsterKillSound(transform.position);

            blockedMonsters += 1;

            // Damage is the smaller of the two lives. For example, a monster with 30 life against
            // a defence with 12 deals 12: the defence drops to 0 and the monster keeps 18 but is
            // marked inactive.
            float damage = Mathf.Min(monster.resourceHandler.GetLife(), resource.GetLife());
            damageTaken += damage;

            monster.active = false;
            monster.resourceHandler.RemoveLife(damage);

            // While the resource representator is hidden, life is reduced without refreshing its
            // UI.
            if (resource.ResourceRepresentatorIsVisible())
            {
                resource.RemoveLife(damage);
            }
            else
            {
                resource.RemoveLifeWithoutUpdatingUI(damage);
            }

            UpdatePanel();
        }
    }

    private void OnDestroy()
    {
        // During a quit or reset, the sounds, the destroyed flag and the panel hiding are skipped,
        // but the timeChange unsubscription below always runs.
        if (!GameController.controller.IsQuittingOrResetting())
        {
            AudioHandler.handler.PlayBuildingDestructionSound(transform.position);
            AudioHandler.handler.PlayLastDefenceLaserSound(false, transform.position);
            GameController.controller.SetLastDefenceDestroyedFlag(true);

            if (panel.IsActive())
            {
                MenuController.controller.HidePanels();
            }
        }

        GameController.controller.timeChange -= ToggleLasers;
    }

    public void SetPanel(LastDefencePanel panel)
    {
        this.panel = panel;
    }

    public void ShowSubPanel(bool show)
    {
        panel.ShowSubPanel(show);
    }

    public void Load(MonsterResourceAmount resources, MonsterResourceAmount maxResources, float damageTaken)
    {
        resource.Load(resources, maxResources);
        this.damageTaken = damageTaken;
    }

    public float GetCurrentLife()
    {
        return resource.GetLife();
    }

    public float GetMaxLife()
    {
        return resource.GetMaxLife();
    }

    public float GetDamageTaken()
    {
        return damageTaken;
    }

    public int GetBlockedMonsterCount()
    {
        return blockedMonsters;
    }

    public void ResetBlockedMonsterCount()
    {
        blockedMonsters = 0;
    }

    public void UpdatePanel()
    {
        // Current life is rounded while the maximum is truncated by the int cast. The last
        // SetPrices argument is true only while life differs from the maximum.
        panel.UpdateInformation(Mathf.RoundToInt(resource.GetLife()), (int)resource.GetMaxLife(), resource.GetLifePercentageLeft());
        panel.SetPrices(hpPrice, hpMaxPrice, resource.GetLife() != resource.GetMaxLife());
        panel.SetAmounts(hpRestoreAmount, hpIncreaseAmount);
    }
    public void UpdatePricePanel()
    {
        panel.SetPrices(hpPrice, hpMaxPrice, resource.GetLife() != resource.GetMaxLife());
    }
    /// <summary>
    /// Nothing is charged or changed unless the whole price is available. Restore heals by
    /// hpAmount, and the other branch raises maximum life by hpAmount.
    /// </summary>
    public void ExecutePurchase(bool restore, ResourceAmount[] price, float hpAmount)
    {
        if (ResourceController.controller.AreResourcesAvailable(price))
        {
            ResourceController.controller.RemoveResources(price);

            AudioHandler.handler.PlayResourceChangeSound(SituationalAudioType.negative, transform.position);
            if (restore)
            {
                if (resource.ResourceRepresentatorIsVisible())
                {
                    resource.Heal(hpAmount);
                }
                else
                {
                    resource.HealWithoutUpdatingUI(hpAmount);
                }
            }
            else
            {
                resource.IncreaseMaxLife(hpAmount);
            }

            UpdatePanel();
        }
    }

    public void ToggleLasers(bool show, bool lastDay)
    {
        // Lasers and their sound change only while game data is active and lastDay is false.
        if (GameController.controller.IsDataActive() && !lastDay)
        {
            StartCoroutine(ToggleLasersCoroutine(show));

            AudioHandler.handler.PlayLastDefenceLaserSound(show, transform.position);
        }
    }

    private IEnumerator ToggleLasersCoroutine(bool show)
    {
        // Each laser switches one delay after the previous one. With three lasers and a 0.5 second
        // delay, they switch at 0, 0.5 and 1.0 seconds.
        for (int i = 0; i < lasers.Length; i++)
        {
            if (show)
            {
                lasers[i].Play();
            }
            else
            {
                lasers[i].Stop();
            }

            yield return new WaitForSeconds(laserToggleDelay);
        }
    }
}
