using UnityEngine;

/// <summary>
/// The live move input: x steers, y drives.
/// </summary>
public delegate Vector2 GetMoveDirection();
