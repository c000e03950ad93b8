/*
 * Draws a monster's life, armor and shield bars as filled images, placed in the canvas at the
 * monster's world position, and plays a hit animation when a bar changes. Start records each bar's
 * starting colour so that Show(false) can restore it before hiding. Bars can be set directly, set
 * from current and maximum resource amounts, or set only where the value changed, so the hit
 * animation fires only for real changes. The attached effect panel is enabled on request and
 * receives the silence toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterResourceRepresentation : MonoBehaviour {

    public MonsterEffectRepresentation monsterEffectRepresentation;

	public Image lifeImage;
    public Image armorImage;
    public Image shieldImage;

    public Animator lifeHitAnimation;
    public Animator armorHitAnimation;
    public Animator shieldHitAnimation;

    /// <summary>
    /// Colours captured in Start and used to undo any tint when the bars are hidden.
    /// </summary>
    private Color lifeImageStartColor;
    private Color armorImageStartColor;
    private Color shieldImageStartColor;

    private void Start()
    {
        lifeImageStartColor = lifeImage.color;
        armorImageStartColor = armorImage.color;
        shieldImageStartColor = shieldImage.color;
    }


    public void InitialSetup(bool armor, bool shield, Vector3 position)
    {
        SetVisibility(armor, shield);
        CanvasController.controller.AddChildToCanvasWorldCenter(gameObject, position, false);
    }

    public void Show(bool show)
    {
        if (!show)
        {

            lifeImage.color = lifeImageStartColor;
            armorImage.color = armorImageStartColor;
            shieldImage.color = shieldImageStartColor;
        }

        gameObject.SetActive(show);
    }

    public void UpdateLifeVisuals(float current, float max)
    {
        // The fill is the ratio of current to max; for example, 30 of 120 life gives 0.25.
        lifeImage.fillAmount = current / max;
        lifeHitAnimation.SetTrigger("Hit");
    }

    public void UpdateLifePercentage(float percentage)
    {
        lifeImage.fillAmount = percentage;
    }

    public void UpdateVisuals(bool armor, float current, float max)
    {
        Image image = armor ? armorImage : shieldImage;
        Animator damageAnimation = armor ? armorHitAnimation : shieldHitAnimation;

        // An emptied armor or shield bar has its whole parent group hidden rather than being shown
        // at zero.
        if (current > 0)
        {
            image.fillAmount = current / max;
            damageAnimation.SetTrigger("Hit");
        }
        else
        {
            image.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    public void SetVisuals(MonsterResourceAmount current, MonsterResourceAmount max)
    {
        lifeImage.fillAmount = current.life / max.life;

        // Skipped when the maximum is 0, so a monster without armor never gets a 0/0 fill.
        if (max.armor > 0)
        {
            armorImage.fillAmount = current.armor / max.armor;
        }

        if (max.shield > 0)
        {
            shieldImage.fillAmount = current.shield / max.shield;
        }
    }

    public void SetVisualsWithDamageAnimation(MonsterResourceAmount current, MonsterResourceAmount max)
    {
        float newValue = current.life / max.life;

        // The hit trigger fires only if the fill actually changes, so repeated identical updates
        // play no animation.
        if (lifeImage.fillAmount != newValue)
        {
            lifeImage.fillAmount = newValue;
            lifeHitAnimation.SetTrigger("Hit");
        }
        

        if (max.armor > 0)
        {
            newValue = current.armor / max.armor;

            if(armorImage.fillAmount != newValue)
            {
                armorImage.fillAmount = newValue;
                armorHitAnimation.SetTrigger("Hit");
            }
        }

        if (max.shield > 0)
        {
            newValue = current.shield / max.shield;

            if (shieldImage.fillAmount != newValue)
            {
                shieldImage.fillAmount = newValue;
                shieldHitAnimation.SetTrigger("Hit");
            }    
        }
    }

    public MonsterEffectRepresentation AddEffectRepresentation()
    {
        monsterEffectRepresentation.gameObject.SetActive(true);
        return monsterEffectRepresentation;
    }

    public void ShowSilenceIcon(bool show)
    {
        // The null check lets monsters without an effect panel ignore silence.
        if(monsterEffectRepresentation != null)
        {
            monsterEffectRepresentation.ToggleSilencePanel(show);
        }
    }


    private void SetVisibility(bool armor, bool shield)
    {
        // The bar's parent object is toggled, so the whole armor or shield group appears or
        // disappears.
        armorImage.gameObject.transform.parent.gameObject.SetActive(armor);
        shieldImage.gameObject.transform.parent.gameObject.SetActive(shield);
    }
}
