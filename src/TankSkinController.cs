using UnityEngine;

/// <summary>
/// A tank's paint and decals.
/// </summary>
public class TankSkinController : MonoBehaviour
{
}
