/// <summary>
/// Adds a visual to the launcher: its load time is set to fireRate, and it is triggered after every
/// shot.
/// </summary>
public class ProjectileLauncherWithVisuals : ProjectileLauncher
{
    public DamagerVisual visuals;

    protected override void Awake()
    {
        base.Awake();
        visuals.SetLoadTime(fireRate);
    }

    protected override void Fire(Monster target)
    {
        base.Fire(target);
        visuals.Trigger();
    }
}
