using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel for one monster's effect.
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
