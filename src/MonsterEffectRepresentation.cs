using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel for one monster's effect. The timer bar's X scale is both the display and the saved
/// cooldown progress.
/// </summary>
public class MonsterEffectRepresentation : MonoBehaviour
{
    public Text effectText;
    public RectTransform effectTimerRepresentation;
    public GameObject silencePanel;

    private void Start()
    {
        DisableTimer();
        ToggleSilencePanel(false);
    }

    public void DisableTimer(bool disableTimer = true)
    {
        // Hides the bar's parent so the bar frame is hidden too.
        effectTimerRepresentation.transform.parent.gameObject.SetActive(!disableTimer);
    }

    public float GetCooldownProgress()
    {
        // Read back as the cooldown fraction when the monster is saved.
        return effectTimerRepresentation.localScale.x;
    }

    //t is a percentage value representing how fast the effect is being cast
    //starts at zero, meaning that no progress toward the cast has been made
    //ends as one, meaning that the monster is ready to cast it's effect.
    public void UpdateEffectTimer(float t)
    {
        effectTimerRepresentation.localScale = new Vector3(t, 1, 1);
    }

    public void ToggleSilencePanel(bool silenced)
    {
        silencePanel.SetActive(silenced);
    }
}
