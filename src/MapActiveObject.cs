using System;
using UnityEngine;

/// <summary>
/// A destroyable object others aim at: its aim point, its colliders and its health, the share of its hit points
/// left, from 1 down to 0, where it is destroyed. The damage an attacker deals counts toward its match score.
/// </summary>
public class MapActiveObject : DestroybleObject
{
    public float MaxHealth = 100;
    public Vector3 CenterOffset;

    protected float _healthKoef = 1;

    public float health { get; protected set; } = 1;

    public Vector3 center
    {
        get { return transform.TransformPoint(CenterOffset); }
    }

    public bool HasCollider(Collider collider)
    {
        return Array.IndexOf(GetComponentsInChildren<Collider>(), collider) >= 0;
    }

    public void Damage(float damage, DestroybleObject sender, Weapon.WeaponType weaponType)
    {
        if (!isActive)
            return;
        float dealt = Mathf.Min(damage, health * MaxHealth * _healthKoef);
        health = Mathf.Max(0, health - damage / (MaxHealth * _healthKoef));
        MapActiveObject attacker = sender as MapActiveObject;
        if (attacker != null && attacker != this)
            DeathmatchStatistics.AddValue(attacker, DeathmatchStatistics.StatParamType.Damage, dealt);
        if (health <= 0)
            Die(sender, weaponType);
    }

    public void Heal(float part)
    {
        if (isActive)
            health = Mathf.Min(1, health + part);
    }
}
