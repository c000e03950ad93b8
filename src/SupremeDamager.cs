/*
 * Wraps another Damager and raises its base damage by a percentage for each empty build spot that
 * the buildspot detector finds. Most calls are passed to the wrapped damager. InitialActivate
 * scans the build spots and subscribes BuildspotChange before activating the damager, and
 * BuildspotChange sets the buff and then sends the stored settler count again.
 */
using UnityEngine;

[RequireComponent(typeof(BuildspotDetector))]
public class SupremeDamager : BuildingEffect
{
    public BuildspotDetector buildspotDetector;
    public Damager damager;
    public float damagePercentageBoostPerBuildspot;
    private int currentSettlerCount;

    public override void InitialActivate()
    {
        buildspotDetector.InitialScan();
        buildspotDetector.buildspotChangeEvent += BuildspotChange;
        damager.InitialActivate();
        base.InitialActivate();
    }

    public override void LevelUp(Perk perk)
    {
        damager.LevelUp(perk);
        // After a perk, the build-spot buff and the settler count are applied again.
        BuildspotChange(buildspotDetector.GetNumberOfEmptyBuildspots());
    }

    public override int TowerType()
    {
        return 2;
    }

    public override float GetRange()
    {
        return damager.GetRange();
    }

    public override void ShowInformation(BuildingPanel buildingPanel)
    {
        // The panel shows the same product used as the buff, e.g. 3 empty spots at 0.1 each give
        // 0.3.
        buildingPanel.AddDamagePerkMultiplier(buildspotDetector.GetNumberOfEmptyBuildspots() *
                                              damagePercentageBoostPerBuildspot);
        damager.ShowInformation(buildingPanel);
    }

    public override void Select(bool select)
    {
        damager.Select(select);
        buildspotDetector.Select(select);
    }

    public override void SetSettlerCount(int count)
    {
        currentSettlerCount = count;
        damager.SetSettlerCount(currentSettlerCount);
    }

    public override Sprite GetEffectImage()
    {
        return damager.GetEffectImage();
    }

    public override float GetEffect()
    {
        return damager.GetEffect();
    }

    public override string GetEffectAsText()
    {
        return damager.GetEffectAsText();
    }

    private void BuildspotChange(int emptyBuildspotCount)
    {
        // The buff is set before the stored settler count is sent again.
        damager.SetAdditionalBaseDamageBuff(emptyBuildspotCount * damagePercentageBoostPerBuildspot);
        damager.SetSettlerCount(currentSettlerCount);
    }
}
