using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies the shots. Each physics step a bullet moves ahead and the first collider on its way takes the hit: a
/// MapActiveObject loses the bullet's damage, and a cannon shell blasts. Bullets come from a pool under this object.
/// </summary>
public class BulletController : MonoBehaviour
{
    private static BulletController _instantiate;

    public int PoolSize = 40;
    public float Speed = 300;
    public float Range = 1000;

    private class Bullet
    {
        public Transform Transform;
        public Weapon Weapon;
        public DestroybleObject Sender;
        public float Damage;
        public float Distance;
    }

    private readonly List<Bullet> _bullets = new List<Bullet>();

    public void Load()
    {
        // Shot reads the pool through this, so Load must run before the first shot.
        _instantiate = this;
        for (int i = 0; i < PoolSize; i++)
        {
            var bullet = new GameObject("Bullet");
            bullet.transform.SetParent(transform, false);
            bullet.SetActive(false);
            _bullets.Add(new Bullet { Transform = bullet.transform });
        }
    }

    public static void Shot(Weapon weapon, DestroybleObject sender, float damage)
    {
        // When every pooled bullet is in flight, the shot is dropped silently.
        Bullet bullet = _instantiate._bullets.Find(b => !b.Transform.gameObject.activeSelf);
        if (bullet == null)
            return;
        bullet.Weapon = weapon;
        bullet.Sender = sender;
        bullet.Damage = damage;
        bullet.Distance = 0;
        bullet.Transform.position = weapon.WeaponObject.FirePoint.position;
        bullet.Transform.rotation = weapon.WeaponObject.FirePoint.rotation;
        bullet.Transform.gameObject.SetActive(true);
        if (sender == WorldController.PlayerMachine)
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletShot);
    }

    private void FixedUpdate()
    {
        // The ray covers exactly this step's move: at Speed 300 and a 0.02 s step, 6 units.
        float step = Speed * Time.fixedDeltaTime;
        foreach (Bullet bullet in _bullets)
        {
            if (!bullet.Transform.gameObject.activeSelf)
                continue;
            RaycastHit hit;
            // Bullets meet what the bots see by: layers 0, 8, 11 and 14.
            if (Physics.Raycast(bullet.Transform.position, bullet.Transform.forward, out hit, step, 18689))
            {
                // Freed before the damage is dealt, so the bullet is already back in the pool when
                // the hit runs.
                bullet.Transform.gameObject.SetActive(false);
                MapActiveObject target = hit.collider.GetComponentInParent<MapActiveObject>();
                // A collider with no MapActiveObject above it still stops the bullet.
                if (target != null)
                {
                    if (bullet.Sender == WorldController.PlayerMachine && target.faction == DestroybleObject.Faction.Enemy)
                        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletHit);
                    target.Damage(bullet.Damage, bullet.Sender, bullet.Weapon.Type);
                }
                // Cannon shells blast on any hit, target or not.
                if (bullet.Weapon.Type == Weapon.WeaponType.Cannon)
                    ExplosionController.Explosion(hit.point);
                continue;
            }
            bullet.Transform.position += bullet.Transform.forward * step;
            bullet.Distance += step;
            // Strictly greater: at 6 units a step, a bullet lapses on step 167, at 1002 units.
            if (bullet.Distance > Range)
                bullet.Transform.gameObject.SetActive(false);
        }
    }

    public static void Hide()
    {
        if (_instantiate != null)
            _instantiate._bullets.ForEach(b => b.Transform.gameObject.SetActive(false));
    }
}
