using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel for one monster's effect. The timer bar's X scale is both the display and the saved
/// cooldown progress.
/// </summary>
public partial class MonsterEffectRepresentation : MonoBehaviour
{
    public Text effectText;
    public RectTransform effectTimerRepresentation;

    private void Start()
    {
        ToggleSilencePanel(false);
    }
}
