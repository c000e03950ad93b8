/*
 * Controls a monster's effect panel, where a silence panel and a radial effect timer are shown in
 * turn, with an option to keep the timer hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MonsterEffectRepresentation : MonoBehaviour {

    public GameObject silencePanel;
    public GameObject effectTimerPanel;
    public Image effectTimer;
    private bool timerDisabled;

    public void ToggleSilencePanel(bool show)
    {
        silencePanel.SetActive(show);
        // The timer appears only when silence is off and the timer has not been disabled.
        effectTimerPanel.SetActive(!show && !timerDisabled);
    }

    public void UpdateEffectTimer(float percentage)
    {
        effectTimer.fillAmount = percentage;
    }

    public void DisableTimer(bool disable)
    {
        timerDisabled = disable;
        effectTimerPanel.SetActive(!timerDisabled);
    }

    public float GetCooldownProgress()
    {
        if (timerDisabled)
        {
            // A disabled timer reports zero progress whatever its fill amount is.
            return 0;
        }

        return effectTimer.fillAmount;
    }

    public void Unactivate()
    {
        silencePanel.SetActive(false);
        effectTimerPanel.SetActive(true);

        gameObject.SetActive(false);
    }
}
