/*
 * Each physics step, moves and rotates this mesh to the WheelCollider's world pose, then adds the
 * collider object's local Y rotation to the mesh's local yaw.
 */
using UnityEngine;

public class WheelColliderRotate : MonoBehaviour
{
    public WheelCollider WheelCollider;

    private Vector3 _position;
    private Quaternion _quaternion;

    private void FixedUpdate()
    {
        WheelCollider.GetWorldPose(out _position, out _quaternion);
        transform.position = _position;
        transform.rotation = _quaternion;
        var eulerAngles = transform.localEulerAngles;
        eulerAngles.y += WheelCollider.transform.localEulerAngles.y;
        transform.localEulerAngles = eulerAngles;
    }
    
}
