/*
 * Fades the renderer material's _Color from the idle color to triggerColor over triggerTime, then
 * back over the load time. The idle color is read once in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorChanger : DamagerVisual
{
    public Color triggerColor;
    private Color idleColor;
    private Renderer rend;
    void Awake()
    {
        rend = GetComponent<Renderer>();
        idleColor = rend.material.GetColor("_Color");
    }
    protected override IEnumerator TriggerVisualRoutine()
    {
        for (float t = 0f; t < 1f; t += Time.deltaTime / triggerTime)
        {
            rend.material.SetColor("_Color", Color.Lerp(idleColor, triggerColor, t));
            yield return null;
        }
        // Chaining into IdleRoutine through visualRoutine lets a later Trigger or Idle stop the
        // fade-back too.
        visualRoutine = StartCoroutine(IdleRoutine());
    }

    protected override IEnumerator IdleRoutine()
    {
        for (float t = 0f; t < 1f; t += Time.deltaTime / loadTime)
        {
            rend.material.SetColor("_Color", Color.Lerp(triggerColor, idleColor, t));
            yield return null;
        }
    }
}
