/*
 * Tracks monsters inside a sphere trigger whose radius follows the range field, optionally
 * ignoring flying monsters. It reports each entry and exit through monsterDetected. Range can be
 * widened temporarily, measured from the base range, or permanently, which raises the base as
 * well; ResetRange drops any temporary extra. Targeting picks the living monster that is furthest
 * along its path. Range display uses pooled tower range indicators 0 and 1.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class MonsterDetector : MonoBehaviour
{
    public delegate void ChangeEvent(Monster monster, bool entered);
    public event ChangeEvent monsterDetected;

    public float range;
    public bool detectFlying;

    /// <summary>
    /// Captured from range in Awake and raised only by permanent range increases.
    /// </summary>
    private float baseRange;
    private List<Monster> inRangeMonsters;
    private SphereCollider sphereCollider;
    private bool rangeBeingShown;

    private void Awake()
    {
        baseRange = range;
        sphereCollider = GetComponent<SphereCollider>();
        sphereCollider.radius = baseRange;

        inRangeMonsters = new List<Monster>();
    }

    private void OnTriggerEnter(Collider other)
    {
        Monster monster = other.GetComponent<Monster>();

        if (monster != null)
        {
            // Flying monsters are added only when detectFlying is set. Monsters that are skipped
            // never enter the list, so their exit finds no index and raises no event.
            if (detectFlying || !monster.IsFlying())
            {
                inRangeMonsters.Add(monster);
                monsterDetected(monster, true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Destroyed monsters are purged first so the search below never reads gameObject from a
        // destroyed component.
        inRangeMonsters.RemoveAll(monster => monster == null);

        int index = inRangeMonsters.FindIndex(monster => monster.gameObject == other.gameObject);

        if (index >= 0)
        {
            Monster monster = inRangeMonsters[index];

            inRangeMonsters.RemoveAt(index);

            monsterDetected(monster, false);
        }
    }

    public string GetRangeAsText()
    {
        // For example, a range of 4 with a multiplier of 1.5 gives "6.00m".
        return (range * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
    }

    public int NumberOfMonstersInRange()
    {
        // This count does not purge destroyed monsters first, unlike MonstersInRange.
        return inRangeMonsters.Count;
    }

    public bool NoMonstersInRange()
    {
        return NumberOfMonstersInRange() <= 0;
    }

    public List<Monster> MonstersInRange()
    {
        ClearNullMonsters();
        // Returns the internal list itself, so callers that modify it change the detector's
        // tracking.
        return inRangeMonsters;
    }
    public void ClearNullMonsters()
    {
        inRangeMonsters.RemoveAll(monster => monster == null);
    }
    public void RemoveMonsterFromDetection(Monster monster)
    {
        inRangeMonsters.Remove(monster);
    }
    public virtual bool IsReady()
    {
        return true;
    }

    public virtual float GetTimeUntilReady()
    {
        return 0.0f;
    }

    /// <summary>
    /// A temporary increase replaces any earlier temporary extra rather than stacking: with base 3,
    /// temporary 1 and then temporary 2 give range 5. A permanent increase raises both values, so a
    /// current temporary extra is kept.
    /// </summary>
    public void IncreaseRange(bool temporarily, float extraRange)
    {
        if (temporarily)
        {
            range = baseRange + extraRange;
        }
        else
        {
            baseRange += extraRange;
            range += extraRange;
        }

        sphereCollider.radius = range;

        // Whack-a-mole to force an collider update
        sphereCollider.transform.Rotate(Vector3.right);

        if (rangeBeingShown)
        {
            // The indicator uses the collider's world-space bounds, so the transform's scale is
            // reflected in the displayed size.
            AssetPoolHandler.handler.GetTowerRange(0).SetRange(sphereCollider.bounds.extents.x);
        }
    }

    public void ResetRange()
    {
        range = baseRange;
        sphereCollider.radius = range;
    }

    public void ShowRange(bool show, TowerRangeType rangeType, bool hasExplosiveRange = false, float explosiveRange = 0.0f)
    {
        rangeBeingShown = show;

        TowerRange towerRange = AssetPoolHandler.handler.GetTowerRange(0);
        TowerRange explosiveTowerRange = AssetPoolHandler.handler.GetTowerRange(1);

        if (show)
        {
            towerRange.Activate(rangeType, sphereCollider.bounds.extents.x, transform.position);

            if (hasExplosiveRange)
            {
                explosiveTowerRange.Activate(TowerRangeType.ExplosiveProjectileRange, sphereCollider.bounds.extents.x + explosiveRange, transform.position);
            }
        }
        else
        {
            towerRange.Hide();
            explosiveTowerRange.Hide();
        }
    }

    public virtual Monster GetPrioritizedMonster()
    {
        Monster prioritizedMonster = null;

        inRangeMonsters.RemoveAll(monster => monster == null || monster.IsDead());

        // The running best starts at 0 and the comparison is strict. A monster at 0% completion is
        // therefore never chosen, ties keep the earlier monster, and an empty list returns null.
        float monsterPathCompletion = 0.0f;

        foreach (Monster monster in inRangeMonsters)
        {
            float currentMonsterPathCompletion = monster.GetPathPercentageCompleted();

            if (currentMonsterPathCompletion > monsterPathCompletion)
            {
                monsterPathCompletion = currentMonsterPathCompletion;
                prioritizedMonster = monster;
            }
        }

        return prioritizedMonster;
    }
}
