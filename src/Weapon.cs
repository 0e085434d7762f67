using UnityEngine;

public class Weapon : MonoBehaviour
{
    public enum WeaponType
    {
        None,
        Cannon,
        Machinegun,
        Ram
    }
}
