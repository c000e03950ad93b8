/*
 * Heals the most damaged monster inside this object's trigger on a repeating cooldown. Trigger
 * enter and exit events keep a list of the monsters in range. The Heal coroutine, started in
 * Start, fills the effect timer and casts a heal each time the timer completes. Each heal picks
 * the monster with the lowest health fraction below full. One healing effect instance is created
 * in Start, moved to each target and destroyed along with this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Healer : MonsterEffect
{
    public float healingAmount;
    public float healingCooldownTime;

    private List<Monster> monstersInRange;
    private EffectFollower healingEffectFollower;

    private void Awake()
    {
        monstersInRange = new List<Monster>();
    }

    private void Start()
    {
        healingEffectFollower = Instantiate(PrefabController.controller.healingEffect);
        StartCoroutine(Heal());
    }

    private void OnDestroy()
    {
        if (!GameController.controller.isQuitting)
        {
            StopAllCoroutines();
            healingEffectFollower.Destroy();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Monster monster = other.GetComponent<Monster>();
        if (monster != null)
        {
            monstersInRange.Add(monster);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Monster monster = other.GetComponent<Monster>();
        if (monster != null)
        {
            monstersInRange.Remove(monster);
        }
    }

    public override string GetDescription()
    {
        return "Heals one damaged monster for " + healingAmount + " every " + healingCooldownTime + "s";
    }

    public override float GetEffect()
    {
        return 0;
    }

    public override MonsterEffectType GetMonsterType()
    {
        return MonsterEffectType.Healer;
    }

    private IEnumerator Heal()
    {
        while (true)
        {
            //Be healing when we have reached full cd;
            //Cd time will be set to 0 at certain events, for example a save.
            float t = cdStartTimer;
            // t is the 0 to 1 fraction of the cooldown. Starting from cdStartTimer lets a loaded
            // save resume mid-cooldown: 0.5 with a healingCooldownTime of 4 leaves about 2 s
            // before the first heal.
            while (t < 1)
            {
                effectRepresentator.UpdateEffectTimer(t);
                yield return null;
                t += Time.deltaTime / healingCooldownTime;
            }

            // Only the first cycle resumes from the loaded value, and every later cycle runs the
            // full cooldown.
            cdStartTimer = 0;

            // Destroyed monsters that never fired OnTriggerExit compare equal to null, and they
            // are pruned here before a target is chosen.
            ClearDeadMonstersInRange();
            CastHeal();
        }
    }

    private void ClearDeadMonstersInRange()
    {
        monstersInRange.RemoveAll(monster => monster == null);
    }

    private void CastHeal()
    {
        if (!IsSilenced() && monstersInRange.Count > 0)
        {
            Monster mostDamagedMonster = GetMostDamagedMonsterInRange();

            if (mostDamagedMonster != null)
            {
                AudioHandler.handler.PlayMonsterHealSound(mostDamagedMonster.transform.position);

                healingEffectFollower.PlayAndFollowTarget(mostDamagedMonster.gameObject);
                mostDamagedMonster.Heal(healingAmount);
            }
        }
    }

    private Monster GetMostDamagedMonsterInRange()
    {
        Monster mostDamagedMonster = null;

        float lowestHealthPercentage = float.MaxValue;
        foreach (Monster monster in monstersInRange)
        {
            float monsterHealthPercentage = monster.GetCurrentLifePercentage();

            // Full-health monsters (fraction exactly 1) are skipped. With fractions 0.4, 0.7 and
            // 1, the 0.4 monster wins. If every monster is at full health, the result is null and
            // no heal is cast.
            if (monsterHealthPercentage < lowestHealthPercentage && monsterHealthPercentage != 1)
            {
                lowestHealthPercentage = monsterHealthPercentage;
                mostDamagedMonster = monster;
            }
        }

        return mostDamagedMonster;
    }
}
