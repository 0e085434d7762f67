/*
 * Finds the object the player is aiming at among WorldController's target lists: a cone test
 * around the horizontal look direction that widens for nearer targets, plus raycasts that confirm
 * line of sight. SetTargettingTransform must run before CheckPlayerTarget or CurrentRaycastTarget,
 * because both read the stored transform and distance. CheckPlayerTarget rebuilds NearTargets and
 * VisibleTargets through GetPlayerTargets, then keeps or replaces PlayerCurrentTarget. The static
 * helpers map a hit collider back to its owning target by searching the player and enemy lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AutoTargetController : MonoBehaviour {
    
	[HideInInspector]
	public MapActiveObject PlayerCurrentTarget;

	[HideInInspector]
	public Vector3 PlayerCurrentTargetOffset;

	[HideInInspector]
	public List<MapActiveObject> NearTargets;

	[HideInInspector]
	public List<MapActiveObject> VisibleTargets;

	private Transform _playerTargetting;
	private float _playerAutotargetDistance;

	private MapActiveObject _currentOutlineObject;

	/// <summary>
	/// Casts straight ahead from the stored targeting transform and resolves the collider with the
	/// default faction, so only enemy targets can be returned.
	/// </summary>
	public MapActiveObject CurrentRaycastTarget
	{
		get
		{
			RaycastHit hit;
			if (Physics.Raycast(_playerTargetting.position, _playerTargetting.forward, out hit, 1000f, 18433))
			{
				return GetTarget(hit.collider);
			}

			return null;
		}
	}

	void Awake() 
	{
		NearTargets = new List<MapActiveObject>();
		VisibleTargets = new List<MapActiveObject>();
	}
	
	/// <summary>
	/// Returns the in-range target in front whose weighted horizontal angle is smallest, or null. A
	/// target must be closer than distance, have a positive dot product with forward, and fall
	/// inside its distance-dependent cone.
	/// </summary>
	public static MapActiveObject GetTarget(Transform targetting, List<MapActiveObject> targets, float distance, MapActiveObject sender = null) 
	{
		MapActiveObject retTarget = null;

		Vector3 lookVector = new Vector3(targetting.forward.x, 0, targetting.forward.z);
		lookVector.Normalize();
		
		float minAngle = 90;

		for (int i = 0; i < targets.Count; i++) 
		{
			// Because && binds tighter than ||, a target is skipped if it is inactive, or if a
			// sender was given and the target is that sender.
			if (!targets[i].isActive || sender != null && sender == targets[i])
				continue;

			Vector3 vVectorT = (targets[i].center-targetting.position);
			
			if(vVectorT.magnitude < distance && Vector3.Dot(vVectorT, targetting.forward) > 0)
			{
				// dist falls from 1 at the viewer to 0 at 1000 units. At 500 units: dist = 0.5,
				// maxAngle = 4 + 26 * 0.25 = 10.5 degrees, factor = 0.85, so a 10 degree offset
				// scores 8.5.
				var dist = (1000-vVectorT.magnitude)/1000f;
				var maxAngle = 4 + 26 * dist*dist;
				if (maxAngle < 1) maxAngle = 1;

				// The angle ignores height, so a target above or below the aim still qualifies;
				// the earlier dot test uses the full 3D forward.
				var targetAngle = Vector3.Angle(new Vector3(vVectorT.x, 0, vVectorT.z).normalized, lookVector);
				float factor = 1f - 0.3f*dist;
				var targetAngleFactored = factor * targetAngle;

				if(targetAngle < maxAngle && targetAngleFactored < minAngle)
				{
					minAngle = targetAngleFactored;
					retTarget = targets[i];
				}
			}
		}
		
		return retTarget;
	}

	/// <summary>
	/// With faction None only the enemy list is searched, with Friend only the player list, and
	/// with any other value the player list first and then the enemies.
	/// </summary>
	public static MapActiveObject GetTarget(Collider collider, DestroybleObject.Faction faction = DestroybleObject.Faction.None)
	{
		if (faction != DestroybleObject.Faction.None)
		{
			for (int i = 0; i < WorldController.PlayerTargets.Count; i++) 
			{
				if (WorldController.PlayerTargets[i].HasCollider(collider))
				{
					return WorldController.PlayerTargets[i];
				}
			}
		}

		if (faction != DestroybleObject.Faction.Friend)
		{
			for (int i = 0; i < WorldController.EnemyTargets.Count; i++) 
			{
				if (WorldController.EnemyTargets[i].HasCollider(collider))
				{
					return WorldController.EnemyTargets[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// If the current target has died, it is cleared and a reset is forced, so a new candidate can
	/// take its place. When resetting finds nothing, PlayerCurrentTarget keeps whatever value it
	/// had.
	/// </summary>
	public void CheckPlayerTarget(bool resetTarget, Transform targetingTransform = null) 
	{
		if (PlayerCurrentTarget != null && !PlayerCurrentTarget.isActive)
		{
			ResetTarget();
			resetTarget = true;
		}

		NearTargets.Clear();
		VisibleTargets.Clear();

		// Falls back to the stored targeting transform when no override is passed.
		var tempTarget = GetPlayerTargets(_playerAutotargetDistance, targetingTransform ?? _playerTargetting);
		if (!resetTarget)
		{
			// Without a reset, the existing lock is kept and added to NearTargets even if it has
			// left the cone.
			if (PlayerCurrentTarget != null && !NearTargets.Contains(PlayerCurrentTarget))
			{
				NearTargets.Add(PlayerCurrentTarget);
			}
		}
		else if (tempTarget != null)
		{
			PlayerCurrentTarget = tempTarget;
			PlayerCurrentTargetOffset = Vector3.zero;
		}
	}

	/// <summary>
	/// Same cone test as the static GetTarget, but run over WorldController.PlayerTargets; it also
	/// fills both lists, and it only returns a target whose weighted angle is under 1 degree.
	/// </summary>
	public MapActiveObject GetPlayerTargets(float distance, Transform targetingTransform) 
	{
		var targets = WorldController.PlayerTargets;
		MapActiveObject retTarget = null;

		NearTargets.Clear();
		VisibleTargets.Clear();

		Vector3 lookVector = new Vector3(targetingTransform.forward.x, 0, targetingTransform.forward.z);
		lookVector.Normalize();
		
		float minAngle = 90;

		for (int i = 0; i < targets.Count; i++) 
		{
			if (!targets[i].isActive) continue;

			Vector3 vVectorT = (targets[i].center-targetingTransform.position);
			
			if(vVectorT.magnitude < distance && Vector3.Dot(vVectorT, targetingTransform.forward) > 0)
			{
				RaycastHit hit; 
				// Aims at the target's center with a fixed 1000-unit range, independent of the
				// distance argument.
				if(Physics.Raycast(targetingTransform.position, vVectorT, out hit, 1000f, 18433))
				{
					if (targets[i].HasCollider(hit.collider))
					{
						VisibleTargets.Add(targets[i]);
					}
				} 

				var dist = (1000-vVectorT.magnitude)/1000f;
				var maxAngle = 4 + 26 * dist*dist;
				if (maxAngle < 1) maxAngle = 1;

				var targetAngle = Vector3.Angle(new Vector3(vVectorT.x, 0, vVectorT.z).normalized, lookVector);
				float factor = 1f - 0.3f*dist;
				var targetAngleFactored = factor * targetAngle;

				if(targetAngle < maxAngle)
				{
					NearTargets.Add(targets[i]);
					// At 500 units, factor 0.85 means the raw angle must be below about 1.18
					// degrees to become the auto-pick.
					if(targetAngleFactored < 1 && targetAngleFactored < minAngle)
					{
						minAngle = targetAngleFactored;
						retTarget = targets[i];
					}


				}
			}
		}
		
		return retTarget;
	}

	public void ResetTarget() 
	{
		PlayerCurrentTarget = null;
		PlayerCurrentTargetOffset = Vector3.zero;
	}
	
	public void SetTargettingTransform(Transform targetting, float distance) 
	{
		_playerTargetting = targetting;
		_playerAutotargetDistance = distance;
	}

	/// <summary>
	/// Raycasts along the given transform's forward and resolves the collider against the lists
	/// chosen by faction; returns null on a miss.
	/// </summary>
	public static MapActiveObject CheckTargetByTransform(Transform transform, DestroybleObject.Faction faction)
	{
		RaycastHit hit; 
		if (Physics.Raycast(transform.position, transform.forward, out hit, 1000f, 18433)) 
		{
			return GetTarget(hit.collider, faction);
		}

		return null;
	}
}
