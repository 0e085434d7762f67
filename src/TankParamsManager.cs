/// <summary>
/// A tank's driving parameters, as its mover reads them.
/// </summary>
public class TankParamsManager
{
    /// <summary>
    /// The parameters GetValue can read from the wrapped TankParams.
    /// </summary>
    public enum TankPhysicalParam
    {
        Acceleration,
        MaxSpeed,
        RotateSpeed
    }

    /// <summary>
    /// Kept by reference, so later edits to the TankParams show through.
    /// </summary>
    private readonly TankParams _params;

    public TankParamsManager(TankParams tankParams)
    {
        _params = tankParams;
    }

    /// <summary>
    /// Any value other than the first two, including an unnamed cast integer, falls to default and
    /// returns RotateSpeed.
    /// </summary>
    public float GetValue(TankPhysicalParam param)
    {
        switch (param)
        {
            case TankPhysicalParam.Acceleration:
                return _params.Acceleration;
            case TankPhysicalParam.MaxSpeed:
                return _params.MaxSpeed;
            default:
                return _params.RotateSpeed;
        }
    }
}
