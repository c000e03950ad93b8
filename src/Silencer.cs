/*
 * Silences monsters inside a detector's range at strength silencingPower and plays a particle
 * effect while any are inside. Each detection event silences an entering monster or unsilences a
 * leaving one at the current power; on destroy, unless the game is quitting or resetting, every
 * monster still in range is unsilenced. The range grows with settlers and range perks, and the
 * particle sizes follow the ratio of the current range to the range captured in Awake. The first
 * monster to enter turns the effect on; EndSilenceParticleEffectChecker polls once per effect
 * duration and, when the range is empty, starts DeactivateParticleEffect, which a new arrival
 * cancels.
 */
using System.Collections;
using UnityEngine;

public class Silencer : BuildingEffect
{
    public MonsterDetector detector;
    public int silencingPower;
    public float rangePercentageIncreasePerSettler;
    public ParticleSystem silencingEffect;
    public ParticleSystem subSilencingEffect;
    private float rangeIncreasePerSettler;
    private float currentRangeIncrease;
    public float originalEffectStartSize;
    public float originalSubEffectStartRadius;
    private float originalDetectorRange;
    private Coroutine silenceEffectDeactivationChecker;
    private Coroutine silenceEffectEndRoutine;

    public virtual void Awake()
    {
        originalDetectorRange = detector.range;
        detector.monsterDetected += ReactToMonsterDetection;
        // The per-settler increase is fixed from the starting range, e.g. 0.1 of a range of 8
        // gives 0.8 per settler.
        rangeIncreasePerSettler = rangePercentageIncreasePerSettler * detector.range;
        silencingEffect.Stop();
    }

    private void OnDestroy()
    {
        if (!GameController.controller.IsQuittingOrResetting())
            foreach (var monster in detector.MonstersInRange())
                monster.Silence(false, silencingPower);
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetBuildingEffectInformation(PrefabController.controller.iconSilence, silencingPower.ToString(),
            detector.GetRangeAsText(), SettlerImpactAsString(), PerkType.RangePerk);
    }

    public override void Select(bool select)
    {
        detector.ShowRange(select, TowerRangeType.SilencerRange, false, 0.0f);
    }

    public override void SetSettlerCount(int count)
    {
        // The total is count times the per-settler increase, e.g. 3 settlers at 0.8 give 2.4.
        currentRangeIncrease = count * rangeIncreasePerSettler;
        detector.IncreaseRange(true, currentRangeIncrease);
        UpdateSilenceEffectScale();
    }

    public override float GetRange()
    {
        return detector.range;
    }

    public override Sprite GetEffectImage()
    {
        return PrefabController.controller.iconSilence;
    }

    public override float GetEffect()
    {
        return silencingPower;
    }

    public override string GetEffectAsText()
    {
        return GetEffect().ToString();
    }

    public override void LevelUp(Perk perk)
    {
        if (perk.type == PerkType.RangePerk)
        {
            detector.IncreaseRange(false, perk.effect);
            UpdateSilenceEffectScale();
        }
        else
        {
            if (perk.type == PerkType.EffectPerk)
            {
                // Monsters in range have the old power removed before the new power is applied, so
                // each keeps exactly the current strength.
                var oldSilencingPower = silencingPower;
                silencingPower += (int) perk.effect;
                UpdateMonstersInRangeSilenceStatus(oldSilencingPower);
            }
        }
    }

    private void ReactToMonsterDetection(Monster monster, bool entered)
    {
        detector.ClearNullMonsters();
        // After null entries are cleared, a count of 1 on entry means the range was empty, so only
        // the first arrival restarts the effect.
        if (entered && detector.NumberOfMonstersInRange() == 1)
        {
            silencingEffect.gameObject.SetActive(true);
            silencingEffect.Play();
            if (silenceEffectEndRoutine != null)
            {
                StopCoroutine(silenceEffectEndRoutine);
                silenceEffectEndRoutine = null;
            }

            // At most one checker runs at a time.
            if (silenceEffectDeactivationChecker == null)
                silenceEffectDeactivationChecker = StartCoroutine(EndSilenceParticleEffectChecker());
        }

        monster.Silence(entered, silencingPower);
    }

    private string SettlerImpactAsString()
    {
        // The value is scaled for display with two decimals and prefixed with + only when
        // positive, so zero shows as 0.00.
        var text = (currentRangeIncrease * PrefabController.controller.rangeAsTextMultiplier).ToString("F2");
        if (currentRangeIncrease > 0) text = "+" + text;

        return text;
    }

    private void UpdateSilenceEffectScale()
    {
        // e.g. a range grown from 8 to 10 scales the effect by 1.25.
        var rateOfChange = detector.range / originalDetectorRange;
        var silenceEffectMainModule = silencingEffect.main;
        silenceEffectMainModule.startSize = rateOfChange * originalEffectStartSize;
        var silenceSubEffectShapeModule = subSilencingEffect.shape;
        silenceSubEffectShapeModule.radius = rateOfChange * originalSubEffectStartRadius;
    }

    private void UpdateMonstersInRangeSilenceStatus(int oldSilencingPower)
    {
        detector.ClearNullMonsters();
        foreach (var monster in detector.MonstersInRange())
        {
            monster.Silence(false, oldSilencingPower);
            monster.Silence(true, silencingPower);
        }
    }

    private IEnumerator EndSilenceParticleEffectChecker()
    {
        var monstersInRange = true;
        while (monstersInRange)
        {
            yield return new WaitForSeconds(silencingEffect.main.duration);
            detector.ClearNullMonsters();
            monstersInRange = detector.NumberOfMonstersInRange() > 0;
        }

        // The checker reference is cleared after the end routine starts, so the next arrival can
        // start a new checker.
        silenceEffectEndRoutine = StartCoroutine(DeactivateParticleEffect());
        silenceEffectDeactivationChecker = null;
    }

    private IEnumerator DeactivateParticleEffect()
    {
        silencingEffect.Stop();
        // The particles get one duration to fade before the object is deactivated.
        yield return new WaitForSeconds(silencingEffect.main.duration);
        silencingEffect.gameObject.SetActive(false);
    }
}
