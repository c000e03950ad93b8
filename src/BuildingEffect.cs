/*
 * Abstract base for a building's effect. Subclasses supply panel information, selection, the
 * settler response and effect display, while the active flag, level-up, tower type and range
 * default to plain or no-op behaviour.
 */
using UnityEngine;

public abstract class BuildingEffect : MonoBehaviour
{
    public bool active;

    public abstract void ShowInformation(BuildingPanel buildingPanel);
    public abstract void Select(bool select);
    public abstract void SetSettlerCount(int count);

    public abstract Sprite GetEffectImage();
    public abstract float GetEffect();
    public abstract string GetEffectAsText();


    public virtual void LevelUp(Perk perk)
    {
        return;
    }

    public virtual void InitialActivate()
    {
        SetActive(true);
    }

    public virtual void SetActive(bool active)
    {
        this.active = active;
    }
    public virtual int TowerType()
    {
        return 0;
    }
    public virtual float GetRange()
    {
        return 0f;
    }

    public string GetRangeAsText()
    {
        // Example: a range of 2 with a multiplier of 1.5 shows "3.00m".
        return (GetRange() * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
    }
}
