/*
 * Shows a tower's range as a coloured object. Activate picks the colour by range type, fades it in
 * through AlphaOverTime, places it just above the given point and scales it to the range. Hide
 * only asks AlphaOverTime to fade it out.
 */
using UnityEngine;

[RequireComponent(typeof(AlphaOverTime))]
public class TowerRange : MonoBehaviour
{
    public Color DamageColor;
    public Color BufferColor;
    public Color SilenceColor;
    public Color ExplosiveColor;

    private Material material;
    private AlphaOverTime alphaOverTime;

    private void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so colour changes don't
        // affect other objects.
        material = GetComponent<Renderer>().material;
        alphaOverTime = GetComponent<AlphaOverTime>();
    }

    public void Activate(TowerRangeType rangeType, float range, Vector3 worldPosition)
    {
        gameObject.SetActive(true);

        // A type without a case keeps the previous colour.
        switch (rangeType)
        {
            case TowerRangeType.DamageRange:
                material.color = DamageColor;
                break;
            case TowerRangeType.BufferRange:
                material.color = BufferColor;
                break;
            case TowerRangeType.SilencerRange:
                material.color = SilenceColor;
                break;
            case TowerRangeType.ExplosiveProjectileRange:
                material.color = ExplosiveColor;
                break;
        }

        alphaOverTime.Show(true);

        // Raised 0.01 above the given point's height.
        transform.position = new Vector3(worldPosition.x, 0.01f + worldPosition.y, worldPosition.z);

        SetRange(range);
    }

    public void SetRange(float range)
    {
        // Scale is range divided by 5 on every axis: range 10 gives scale 2.
        float scaleRange = range / 5f;
        transform.localScale = new Vector3(scaleRange, scaleRange, scaleRange);
    }

    public void Hide()
    {
        alphaOverTime.Show(false);
    }
}
