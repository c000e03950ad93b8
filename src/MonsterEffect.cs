/*
 * Base for monster effects. It counts stacked silences and drives the silence panel and timer on
 * an attached representation. It also keeps a 0 to 1 cooldown start fraction for the subclasses'
 * cooldown loops, while subclasses supply the type, description and effect value.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MonsterEffect : MonoBehaviour
{
    public int effectPower;

    protected MonsterEffectRepresentation effectRepresentator;
    /// <summary>
    /// This is a count rather than a flag, so each silence call needs a matching release, and
    /// releases at zero are ignored.
    /// </summary>
    protected int silenced;
    protected float cdStartTimer;

    public void SetEffectRepresentator(MonsterEffectRepresentation effectRepresentator)
    {
        this.effectRepresentator = effectRepresentator;
        // Only types whose HasCooldown is true, Healer and Destroyer, keep the timer visible.
        bool disableTimer = !GetMonsterType().HasCooldown();
        this.effectRepresentator.DisableTimer(disableTimer);
    }

    public virtual void Silence(bool silence)
    {
        if(silence)
        {
            silenced += 1;
        }
        else
        {
            if(silenced > 0)
            {
                silenced -= 1;
            }
        }

        effectRepresentator.ToggleSilencePanel(IsSilenced());
    }

    public int GetTypeAsInt()
    {
        return (int)GetMonsterType();
    }

    public float GetEffectCooldown()
    {
        // A loaded monster that has not started yet has no panel and keeps its loaded cooldown.
        return effectRepresentator != null ? effectRepresentator.GetCooldownProgress() : cdStartTimer;
    }

    public bool IsSilenced()
    {
        return silenced > 0;
    }

    //Can be overriden by deriving class
    public virtual int MonsterKillWorth()
    {
        return 1;
    }

    public void SetCooldownStartTimer(float cd)
    {
        cdStartTimer = cd;
    }

    public abstract string GetDescription();

    public abstract float GetEffect();

    public abstract MonsterEffectType GetMonsterType();

    public virtual Sprite ToSprite()
    {
        return GetMonsterType().ToSprite();
    }
}
