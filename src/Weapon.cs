using UnityEngine;

/// <summary>
/// One of a tank's guns: its place, what it fires, the hit points a hit takes and the seconds between shots.
/// </summary>
public class Weapon : MonoBehaviour
{
    public enum WeaponType
    {
        None,
        Cannon,
        Machinegun,
        Ram
    }

    public enum WeaponPlace
    {
        SpecialGun,
        Machinegun
    }

    public WeaponPlace Place;
    public WeaponType Type;
    public WeaponObject WeaponObject;
    public float Damage;
    public float Delay;
}
