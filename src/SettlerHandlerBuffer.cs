/*
 * Gives settler buildings detected within its radius extra settler slots, and widens that radius
 * for each settler assigned. A building gets the slot bonus when detected and has it cleared to
 * zero when it leaves. Effect perks and destruction push a new value to every building the
 * detector currently buffs.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class SettlerHandlerBuffer : BuildingEffect
{
    public int settlerSlotIncrease;
    public TowerDetector detector;
    public float radiusPercentIncreasePerSettler;
    private float radiusIncreasePerSettler;
    private float currentSettlerRadiusIncrease;

    void Awake()
    {
        // Example: radius 4 with 0.05 per settler gives 0.2 extra radius per settler. Because this
        // is read in Awake, it uses the radius from before any perk.
        radiusIncreasePerSettler = detector.radius * radiusPercentIncreasePerSettler;
    }

    void Start()
    {
        detector.towerDetected += TowerDetected;
    }

    void OnDestroy()
    {
        // Except during a quit, destroying the buffer removes the bonus from all buffed buildings.
        if (!GameController.controller.isQuitting)
        {
            UpdateBuffedSettlerHandlers(0);
        }
    }

    private void TowerDetected(Building tower, bool detected)
    {
        // Detected towers are expected to have a settler handler.
        tower.settlerHandler.SetExtraSettlerSlots(detected ? settlerSlotIncrease : 0);
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        buildingPanel.SetBuildingEffectInformation(GetEffectImage(), settlerSlotIncrease.ToString(), detector.GetRangeAsText(), SettlerImpactAsString(), PerkType.RangePerk);

    }
    public override void Select(bool select)
    {
        detector.Select(select);
    }

    public override void SetSettlerCount(int count)
    {
        currentSettlerRadiusIncrease = count * radiusIncreasePerSettler;
        // The settler radius goes through a temporary increase, separate from the permanent perk
        // increase.
        detector.IncreaseRadiusTemporary(currentSettlerRadiusIncrease);
    }

    public override float GetRange()
    {
        return detector.radius;
    }

    public override Sprite GetEffectImage()
    {
        return PrefabController.controller.iconSettlerBuffer;
    }
    public override float GetEffect()
    {
        return settlerSlotIncrease;
    }
    public override string GetEffectAsText()
    {
        return GetEffect().ToString();
    }

    public override void LevelUp(Perk perk)
    {
        if (perk.type == PerkType.EffectPerk)
        {
            settlerSlotIncrease += perk.GetEffectAsInt();
            UpdateBuffedSettlerHandlers(settlerSlotIncrease);
        }
        else if (perk.type == PerkType.RangePerk)
        {
            // Range perks scale with the original radius, so 0.1 on a radius of 4 adds 0.4.
            detector.IncreaseRadius(perk.effect * detector.originalRadius);
        }
    }

    private void UpdateBuffedSettlerHandlers(int settlerSlotIncreaseCount)
    {
        foreach (Building building in detector.GetBuffedTowers())
        {
            building.settlerHandler.SetExtraSettlerSlots(settlerSlotIncreaseCount);
        }
    }

    private string SettlerImpactAsString()
    {
        string s = (currentSettlerRadiusIncrease * PrefabController.controller.rangeAsTextMultiplier).ToString("F2");
        if (currentSettlerRadiusIncrease > 0f)
        {
            s = "+" + s;
        }
        return s;
    }
}
