/// <summary>
/// Three-line cannon that, after base setup, gives the outer aim lines (indices 0 and 2) the
/// shotgun length from settings and the middle line the normal length, reports SHOTGUN and answers
/// true to removal.
/// </summary>
public class CannonShotgun : Cannon
{
    protected override void Awake()
    {
        base.Awake();

        //base arc length using the server object
        var settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        m_arcLengths[0] = settings.cannonSettings.shotGunAimLineLength;
        m_arcLengths[1] = settings.cannonSettings.aimLineLength;
        m_arcLengths[2] = settings.cannonSettings.shotGunAimLineLength;
    }
    public override bool ShouldSpecialCannonBeRemoved()
    {
        return true;
    }
    public override CannonController.CannonType GetCannonType()
    {
        return CannonController.CannonType.SHOTGUN;
    }
}
