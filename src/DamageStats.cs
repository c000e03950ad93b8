/// <summary>
/// Damage figures and flags for one attack source.
/// </summary>
[System.Serializable]
public class DamageStats
{
    public float damage;
    public bool armorPiercing;
    public bool shieldPiercing;
    public bool overTime;
    public bool aoe;
    public bool explosive;
    public float explosiveRadius;
    public float slowImpact;

    public string GetSlowImpactAsText()
    {
        // A fraction shown as a percent: 0.25 gives "25%".
        return slowImpact * 100 + "%";
    }
}
