/// <summary>
/// Default cannon that, after base setup, sets its single aim-line length from game settings,
/// reports type NORMAL and answers false when asked whether it should be removed.
/// </summary>
public class CannonNormal : Cannon
{
    protected override void Awake()
    {
        base.Awake();

        //base arc length using the server object
        var settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        m_arcLengths[0] = settings.cannonSettings.aimLineLength;
    }
    public override bool ShouldSpecialCannonBeRemoved()
    {
        return false;
    }

    public override CannonController.CannonType GetCannonType()
    {
        return CannonController.CannonType.NORMAL;
    }
}
