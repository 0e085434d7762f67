/*
 * Each frame turns this object to its parent's heading flattened onto the horizontal plane, with
 * world up, so it follows yaw but not pitch or roll.
 */
using UnityEngine;

public class TankShadowFollower : MonoBehaviour {
	private Transform myTransform;
	private Transform targetTransform;
	private Vector3 upVector;
	
	void Start () {
		myTransform = transform;
		targetTransform = myTransform.parent;
		upVector = Vector3.up;
	}
	
	void Update () {
		Vector3 forward = targetTransform.forward;
		forward.y = 0;
		myTransform.rotation = Quaternion.LookRotation(forward,upVector);	
	}
}
