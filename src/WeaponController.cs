/*
 * Gathers a tank's Weapon children by place when it wakes, inactive ones included, and fires them
 * with a cooldown per place kept in _nextShotTime.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tank's guns by place. A gun fires through BulletController, no sooner than its delay after its last shot.
/// </summary>
public class WeaponController : MonoBehaviour
{
    public Dictionary<Weapon.WeaponPlace, Weapon> CurrentWeapons { get; private set; }
    public bool SniperState { get; set; }

    private readonly Dictionary<Weapon.WeaponPlace, float> _nextShotTime = new Dictionary<Weapon.WeaponPlace, float>();

    private void Awake()
    {
        CurrentWeapons = new Dictionary<Weapon.WeaponPlace, Weapon>();
        foreach (Weapon weapon in GetComponentsInChildren<Weapon>(true))
        {
            // A later weapon with the same place overwrites an earlier one, so each place holds at
            // most one gun.
            CurrentWeapons[weapon.Place] = weapon;
        }
    }

    public float ShotDelay(Weapon.WeaponPlace place)
    {
        // Throws KeyNotFoundException for a place with no gun, unlike Shot, which just returns.
        return CurrentWeapons[place].Delay;
    }

    public void ShotSpecial(float damageKoef)
    {
        Shot(Weapon.WeaponPlace.SpecialGun, damageKoef);
    }

    public void ShotMachinegun(float damageKoef)
    {
        Shot(Weapon.WeaponPlace.Machinegun, damageKoef);
    }

    private void Shot(Weapon.WeaponPlace place, float damageKoef)
    {
        Weapon weapon;
        float next;
        // Nothing fires when the place has no gun or its cooldown has not run out; a place that
        // has never fired has no entry, so its first shot goes through.
        if (!CurrentWeapons.TryGetValue(place, out weapon) || _nextShotTime.TryGetValue(place, out next) && Time.time < next)
            return;
        // With Delay 0.5 at Time.time 10, the next shot is let through from 10.5 on.
        _nextShotTime[place] = Time.time + weapon.Delay;
        // Damage 20 with damageKoef 1.5 gives a hit of 30.
        BulletController.Shot(weapon, GetComponent<DestroybleObject>(), weapon.Damage * damageKoef);
    }
}
