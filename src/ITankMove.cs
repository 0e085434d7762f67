/// <summary>
/// What moves a tank: TankPhysics on wheels and tracks, TankLegs on legs.
/// </summary>
public interface ITankMove
{
    void Init(GetMoveDirection bodyMove, TankParamsManager tankParams, bool isBot);
    void DieExplosion();
    void ResetDie();
}
