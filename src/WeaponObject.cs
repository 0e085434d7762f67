using UnityEngine;

/// <summary>
/// A gun's model: the pivot that turns, the muzzle, the turn speed in degrees per second and the pitch limits,
/// held in y.
/// </summary>
public class WeaponObject : MonoBehaviour
{
    public Transform RotatePoint;
    public Transform FirePoint;
    public float RotateSpeed;
    public Vector2 MinAngle;
    public Vector2 MaxAngle;
}
