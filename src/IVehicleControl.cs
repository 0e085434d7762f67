/*
 * A driven vehicle's surface: rigidbody, front raycast point in world and local space, speed, and
 * writable gas, steer and brake inputs.
 */
using UnityEngine;

public interface IVehicleControl
{
    Vector3 RaycastFrontPositionWorld { get; }
    Vector3 RaycastFrontPositionLocal { get; }
    Rigidbody rigidbody { get; }
    int direction { get; set; }
    bool CanMove { get; }
    Vector3 forward { get; }
    float speed { get; }
    float gasInput { get; set; }
    float steerInput { get; set; }
    float brakeInput { get; set; }
}
