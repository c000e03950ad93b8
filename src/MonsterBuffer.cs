/*
 * Applies a speed or resource buff to its parent monster and to every monster its detector
 * reports, and takes the buff back when silenced or destroyed. Newly detected monsters are buffed
 * through the detector's event. Silencing is tracked as a count, and only a change between zero
 * and nonzero silence removes or reapplies the buff on every monster in range.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SphereCollider))]
public class MonsterBuffer : MonsterEffect
{
    public MonsterDetector monsterDetector;
    public MonsterBufferType buffType;
    public float effect;

    private Monster selfMonster;

    private void Start()
    {
        monsterDetector.monsterDetected += BuffMonster;
        selfMonster = transform.parent.GetComponent<Monster>();
        // The carrier monster is buffed too, and BuffAllMonstersInRange handles it separately from
        // the detector list.
        BuffMonster(selfMonster, true);
    }

    private void OnDestroy()
    {
        // On destroy, the buff is taken back from everything in range, unless a silence already
        // took it back. This is skipped on quit or reset.
        if(!GameController.controller.IsQuittingOrResetting() && !IsSilenced())
        {
            BuffAllMonstersInRange(false);
        }   
    }

    public override void Silence(bool silence)
    {
        int silenceAmountBeforeChange = silenced;

        base.Silence(silence);

        // With two overlapping silences, the first removes the buff. Releasing one leaves the
        // count at 1 and changes nothing, and releasing the second reapplies the buff.
        if (silenceAmountBeforeChange == 0 && silenced > 0)
        {
            BuffAllMonstersInRange(false);
        }
        else if(silenceAmountBeforeChange > 0 && silenced == 0)
        {
            BuffAllMonstersInRange(true);
        }
    }

    public override string GetDescription()
    {
        return GetType().ToString();
    }

    public override float GetEffect()
    {
        return effect;
    }

    public override MonsterEffectType GetMonsterType()
    {
        return MonsterEffectType.Buffer;
    }

    public override Sprite ToSprite()
    {
        return buffType == MonsterBufferType.MonsterSpeedBuff ? PrefabController.controller.iconSpeedBuffer : PrefabController.controller.iconBufferMonsterResources;
    }

    private void BuffMonster(Monster monster, bool add)
    {
        // Monsters detected while silenced get nothing here. They are covered by the reapply when
        // the silence ends.
        if (!IsSilenced())
        {
            if (buffType == MonsterBufferType.MonsterSpeedBuff)
            {
                monster.AlterSpeed(true, add, effect);
            }
            else
            {
                monster.BuffResources(add, effect);
            }
        }
    }

    private void BuffAllMonstersInRange(bool buff)
    {
        // Destroyed monsters are dropped before iterating, so no buff call reaches them.
        monsterDetector.ClearNullMonsters();

        if (buffType == MonsterBufferType.MonsterSpeedBuff)
        {
            selfMonster.AlterSpeed(true, buff, effect);
            foreach (Monster monster in monsterDetector.MonstersInRange())
            {
                monster.AlterSpeed(true, buff, effect);
            }
        }
        else
        {
            selfMonster.BuffResources(buff, effect);
            foreach (Monster monster in monsterDetector.MonstersInRange())
            {
                monster.BuffResources(buff, effect);
            }
        }
    }
}
