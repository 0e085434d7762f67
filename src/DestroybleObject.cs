using UnityEngine;

/// <summary>
/// Anything a battle can destroy. It stops being active once, and that once is reported with its killer.
/// </summary>
public class DestroybleObject : MonoBehaviour
{
    public enum ObjectType
    {
        CurrentPlayer,
        Vechicle,
        Building,
        Tree
    }

    public enum Faction
    {
        None,
        Friend,
        Enemy
    }

    public ObjectType Type;
    public Faction faction;
    public Price[] Reward;
    public bool isTarget;

    public bool isActive { get; protected set; } = true;

    protected virtual void Die(DestroybleObject killer, Weapon.WeaponType weaponType)
    {
        isActive = false;
        ReportDestroyed(killer, weaponType);
    }

    /// <summary>
    /// A kill made through the killer's sniper sight counts as a sniper shot.
    /// </summary>
    private void ReportDestroyed(DestroybleObject killer, Weapon.WeaponType weaponType)
    {
        WeaponController weapons = killer != null ? killer.GetComponent<WeaponController>() : null;
        GameController.ObjectDestroyed(this, killer, weaponType, weapons != null && weapons.SniperState);
    }
}
