using UnityEngine;

/// <summary>
/// A tank in battle: its health, its mover, the transform it aims by and the front point the bot steers by.
/// </summary>
public class TankController : MapActiveObject
{
    public string Name;
    public PlayerParams PlayerParams;
    public Transform TargettingTransform;
    public Transform FrontRaycast;

    private ITankMove _tankMove;

    public Rigidbody rigidbody
    {
        get { return GetComponent<Rigidbody>(); }
    }

    /// <summary>
    /// Called again on every respawn: full health, the wreck undone and the mover restarted with the tank's
    /// parameters. The health coefficient scales the hit points.
    /// </summary>
    public void Init(PlayerParams playerParams, int[] technologies, GetMoveDirection move, bool isBot, float healthKoef, float damageKoef)
    {
        PlayerParams = playerParams;
        _healthKoef = healthKoef;
        health = 1;
        isActive = true;
        _tankMove = GetComponent<ITankMove>();
        _tankMove.ResetDie();
        _tankMove.Init(move, new TankParamsManager(TankParamsList.GetTank(playerParams.TankID)), isBot);
    }

    protected override void Die(DestroybleObject killer, Weapon.WeaponType weaponType)
    {
        base.Die(killer, weaponType);
        _tankMove.DieExplosion();
        ExplosionController.Explosion(center);
        CollectableItemsController.Drop(transform.position);
    }
}
