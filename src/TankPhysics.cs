/*
 * Drives a wheeled tank by applying forces to its Rigidbody, setting WheelCollider torques and
 * moving its tracks, and turns its guns toward a target. Init must run first: it stores the input
 * delegate and parameters, finds TankController and WeaponController on the same object, zeroes
 * the head and gun rotations and initialises each track. Each physics step FixedUpdate takes a
 * Vector2 from the delegate or from a MoveToPoint target and updates sound and the player's
 * arrows. It then pushes and turns the body, scaled by whether enough wheels are grounded, and
 * calls HeadRotate and MoveTracks. StopWheels keeps the wheel brakes and _wheelsStopped in step,
 * and DieExplosion and ResetDie knock off or reattach the head and soften or restore the
 * suspension.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0162

public class TankPhysics : MonoBehaviour, ITankMove {
	/// <summary>
	/// Every wheel gets the same motor and brake torque, and wheels[0] supplies the spring that
	/// ResetDie saves.
	/// </summary>
	[SerializeField]
		private WheelCollider[] wheels;

	/// <summary>
	/// Either track list may be null or empty; Init and MoveTracks then skip it.
	/// </summary>
	[SerializeField]
		private List<TankTrack> rightTracks;

	[SerializeField]
		private List<TankTrack> leftTracks;

	[SerializeField]
		private Transform head;

	[SerializeField]
		private BoneArrow moveDirectionArrow;

	[SerializeField]
		private BoneArrow moveDirectionArrow2;

	[SerializeField]
		private TankSoundManager soundManager;


	private GetMoveDirection _moveControll;
	private TankController _tankController;
	private WeaponController _weaponController;
	private Transform _targetingTransform;
    private TankParamsManager paramsManager;

    /// <summary>
    /// Used here only in MoveTracks, where it reduces each side's track speed factor by |x| times
    /// this value.
    /// </summary>
    private const float _TRACKMOVEKOEF = 0.09519978f;
    private bool _wheelsStopped;
    private Vector3 _moveVelocity;
	private Vector3 _gunAngle;
	private Vector3 _restoreVelocity;
	private bool _isRestoreVelocity;
	private float _moveToPointTimer;
	private Vector3 _moveToPointPosition;
    private bool _initialized;
    private float _frameTime;
	private bool _isBot;

	/// <summary>
	/// Copied from wheels[0] on the first ResetDie call and written to every wheel on later calls,
	/// undoing the springs softened by DieExplosion.
	/// </summary>
	private JointSpring _defaultWheelSpring;
	private bool _defaultSpringGot;

	/// <summary>
	/// Must be called before FixedUpdate does anything; its first step brakes every wheel, so the
	/// wheels array has to be assigned in the inspector.
	/// </summary>
	public void Init (GetMoveDirection bodyMove, TankParamsManager tankParams, bool isBot) {
		StopWheels(true);

		_moveControll = bodyMove;
		_isBot = isBot;
		_tankController = GetComponent<TankController>();
        _weaponController = GetComponent<WeaponController>();
		_targetingTransform = _tankController.TargettingTransform;
        paramsManager = tankParams;

        head.transform.localEulerAngles = Vector3.zero;
        if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
		{
			_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.localEulerAngles = Vector3.zero;
			_gunAngle = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.localEulerAngles;
		}
		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
			_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint.localEulerAngles = Vector3.zero;

		_moveToPointTimer = 0;

		_tankController.rigidbody.centerOfMass = new Vector3 (0.0f, 0.0f, 0.0f);

		// Each track is initialised here, before MoveTracks first calls TrackMove.
		if (rightTracks != null && rightTracks.Count > 0) {
			rightTracks.ForEach(tr =>
			{
				tr.Init();
			});
		}

		if (leftTracks != null && leftTracks.Count > 0) {
			leftTracks.ForEach(tr =>
			{
				tr.Init();
			});
		}
		
		if (_tankController.Type != DestroybleObject.ObjectType.CurrentPlayer) {
			if (moveDirectionArrow != null) moveDirectionArrow.gameObject.SetActive(false);
			if (moveDirectionArrow2 != null) moveDirectionArrow2.gameObject.SetActive(false);
		}

		soundManager.Init();
        _initialized = true;
	}

	private void OnDestroy () {

	}

    private void FixedUpdate () {
        if (!_initialized)
            return;

        if (!_tankController.isActive) {
            if (!_wheelsStopped)
                StopWheels(true);
            soundManager.TurnOff();
            return;
        }

        _frameTime = Time.fixedDeltaTime;

		// Applied once only, on the first step where speed has dropped below the stored value.
		if (_isRestoreVelocity) {
			if (_tankController.rigidbody.velocity.magnitude < _restoreVelocity.magnitude) {
				_tankController.rigidbody.velocity = _restoreVelocity;
				_isRestoreVelocity = false;
			}
		}

		Vector2 moveDirection = Vector2.zero;
		if (_moveToPointTimer <= 0)
			moveDirection = _moveControll ();
		else {
			// Local-space direction to the point: x steers and z drives, so a point behind gives
			// full reverse input.
			Vector3 moveToPointVector = transform.InverseTransformDirection((_moveToPointPosition - transform.position).normalized);
			moveDirection = new Vector2(moveToPointVector.x, moveToPointVector.z);
			_moveToPointTimer -= _frameTime;
		}
		
		soundManager.Refresh(moveDirection);

		if (_tankController.Type == DestroybleObject.ObjectType.CurrentPlayer) {
			
			if (moveDirection.magnitude > 0.05f) {
				moveDirectionArrow.Show(transform.position + transform.forward * 3, transform.forward * (moveDirection.y < 0? -1 : 1), transform.forward * moveDirection.y + transform.right * moveDirection.x * (moveDirection.y < 0 ? -1: 1), true);
				if (Mathf.Abs(moveDirection.y) > 0.3f)
					moveDirectionArrow2.Hide();
				else {
					float koef = (0.3f - Mathf.Abs(moveDirection.y)) / 0.3f;
					moveDirectionArrow2.Show(transform.position - transform.forward * 3, transform.forward * (moveDirection.y < 0? 1: -1),( transform.forward *(-1) * moveDirection.y + transform.right * moveDirection.x * (moveDirection.y < 0 ? 1: -1))*koef, true);
				}		
			}
			else {
				moveDirectionArrow.Hide();
				moveDirectionArrow2.Hide();
			}
		}
		
		float value = 0;
		
		value = moveDirection.y;
		
		// Counting stops at four; the integer division then leaves 1 when at least four wheels are
		// grounded and 0 otherwise, so with fewer grounded no drive force and no turning is
		// applied.
		int wheelsGrounded = 0;
		for (int i = 0; i < wheels.Length && wheelsGrounded < 4; i++) {
			if (wheels[i].isGrounded) wheelsGrounded++;
		}
		
		wheelsGrounded /= 4;
		
		float speedKoeff = 1;
		if (_weaponController.SniperState) {
			speedKoeff = 0.7f;
		}
		
		if (Mathf.Abs(value) > 0.05f) {
			
			// Here _moveVelocity is a force, input * Acceleration * dt * mass; AddForce divides by
			// mass again, so the speed gained does not depend on mass.
			_moveVelocity = transform.forward * value * paramsManager.GetValue (TankParamsManager.TankPhysicalParam.Acceleration)* _frameTime * _tankController.rigidbody.mass;

            bool reversing = false;
            // Above speed 1, input that opposes the current velocity brakes the wheels with torque
            // 8000 and adds no force this step.
            if (_tankController.rigidbody.velocity.magnitude > 1) {
                if (Vector3.Dot(_moveVelocity.normalized, _tankController.rigidbody.velocity.normalized) < 0)
                {
				    if (!_wheelsStopped)
					    StopWheels(true);
				    reversing = true;
			    }
            }
			if (!reversing) {
				if (_wheelsStopped)
					StopWheels (false);
				
				// Falls with speed: 3 at rest, 2 at MaxSpeed, 0 at three times MaxSpeed, and held
				// at 0 beyond.
				float velocityKoef = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue (TankParamsManager.TankPhysicalParam.MaxSpeed)+3;
				if (velocityKoef < 0)
					velocityKoef = 0;
	            // Weakens uphill pushes: 1 on flat ground and 0.75 when the push points 30° up
	            // (dot 0.5); a downhill push would exceed 1 and is clamped to 1.
	            float fromAngleKoef = 1 - Vector3.Dot(Vector3.up, _moveVelocity.normalized)*0.5f;
	            if (fromAngleKoef < 0)
	                fromAngleKoef = 0;
	            else if (fromAngleKoef > 1)
	                fromAngleKoef = 1;

				_moveVelocity *= wheelsGrounded;
				// With velocityKoef 3, fromAngleKoef 1 and no sniper state the force is three
				// times the base force.
				_tankController.rigidbody.AddForce (_moveVelocity * velocityKoef * fromAngleKoef * speedKoeff);
				
				for (int i = 0; i < wheels.Length; i++) {
					// Each wheel's motor torque is the raw forward input, set only on steps that
					// drive.
					wheels[i].motorTorque = value;
				}
			}
		}
		else {
			if (!_wheelsStopped)
				StopWheels(true);
		}
		
		
		
		// Same per-step turn as the forward push, also scaled by the grounded flag, so a tank with
		// fewer than four wheels down cannot turn.
		_tankController.rigidbody.MoveRotation (
            Quaternion.LookRotation(
               Vector3.RotateTowards(
                transform.forward,
                transform.right,
                moveDirection.x  * paramsManager.GetValue (TankParamsManager.TankPhysicalParam.RotateSpeed) * wheelsGrounded * speedKoeff * _frameTime, 1),
            transform.up));
		
		HeadRotate ();
		MoveTracks (moveDirection);
	}
	
	/// <summary>
	/// Track speeds follow actual motion: inp.y is replaced by the velocity along forward divided
	/// by MaxSpeed. The turn input x then pulls one side toward +1 and the other toward -1: forward
	/// 0.4 with x 0.5 gives left Lerp(0.4, 1, 0.5) = 0.7 and right Lerp(0.4, -1, 0.5) = -0.3.
	/// </summary>
	void MoveTracks (Vector2 inp) {
		
		Vector2 moveTracks = Vector2.zero;
		
		inp.y = Vector3.Dot(_tankController.rigidbody.velocity / paramsManager.GetValue (TankParamsManager.TankPhysicalParam.MaxSpeed), _tankController.rigidbody.transform.forward);
		
		if (inp.x >= 0) {
			moveTracks.x = Mathf.Lerp(inp.y, 1, inp.x);
			moveTracks.y = Mathf.Lerp(inp.y, -1, inp.x);
		}
		else {
			moveTracks.y = Mathf.Lerp(inp.y, 1, -inp.x); 
			moveTracks.x = Mathf.Lerp(inp.y, -1, -inp.x);
		}
		
		// This factor is zero or negative: at half MaxSpeed with x = 1 it is -0.5 - 0.095 =
		// -0.595, and it multiplies each side's value before TrackMove.
		float velocityKoef = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue (TankParamsManager.TankPhysicalParam.MaxSpeed) - Mathf.Abs(inp.x)* _TRACKMOVEKOEF;
		
		if (rightTracks != null && rightTracks.Count > 0) {
			foreach (TankTrack item in rightTracks) {
				// Right tracks take moveTracks.y and left tracks take moveTracks.x.
				item.TrackMove(moveTracks.y * velocityKoef);
			}
		}
		
		if (leftTracks != null && leftTracks.Count > 0) {
			foreach (TankTrack item in leftTracks) {
				item.TrackMove(moveTracks.x * velocityKoef);
			}
		}
	}
	
	/// <summary>
	/// Steers toward point for time seconds instead of reading input; the default point is the
	/// world origin.
	/// </summary>
	public void MoveToPoint (float time = 5, Vector3 point = new Vector3 ()) {
		_moveToPointTimer = time;
		_moveToPointPosition = point;
	}

	/// <summary>
	/// Records koef times the current velocity; at speed 5 the default stores 4, which FixedUpdate
	/// restores once speed drops below 4.
	/// </summary>
	public void RestoreVelocity (float koef = 0.8f) {
		_isRestoreVelocity = true;
		_restoreVelocity = _tankController.rigidbody.velocity * koef;
	}
	
	/// <summary>
	/// Picks the auto-target's center within 300 units, or a point 300 units ahead of the targeting
	/// transform, and turns the special gun pivot so that its fire point lines up with that point.
	/// </summary>
	void HeadRotate () {
        MapActiveObject enemy = AutoTargetController.GetTarget(_targetingTransform, _isBot? WorldController.EnemyTargets : WorldController.PlayerTargets, 300, _tankController);
        Vector3 targetPoint = enemy != null ? enemy.center : _targetingTransform.position + _targetingTransform.forward * 300;
        if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun)) {
			Transform gunPump = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint;
            _gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles);
            gunPump.rotation = Quaternion.RotateTowards(gunPump.rotation, Quaternion.LookRotation(targetPoint + (gunPump.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.position) - gunPump.position, head.up), _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed * 3 * _frameTime);
			_gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles) - _gunAngle;

			// The pitch change is capped at RotateSpeed * dt: with 1° allowed and 4° turned, valD
			// is 4 and 3° is taken back off; the other axes keep the up-to-three-times turn.
			float valD = Mathf.Abs(_gunAngle.x) / (_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed * _frameTime);
			if (valD > 1)
				_gunAngle.x -= (_gunAngle.x / valD);
			else
				_gunAngle.x = 0;
			
			gunPump.localEulerAngles -= new Vector3(_gunAngle.x, 0, 0);
			
			// After the cap, pitch is clamped to MinAngle.y..MaxAngle.y of the weapon.
			_gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles);
			if (_gunAngle.x > _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y)
				_gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y;
			else if (_gunAngle.x < _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y)
				_gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y;
			
			gunPump.localEulerAngles = _gunAngle;
		}
		if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun)) {
			Transform machinegunPump = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint;
            
			// The machinegun aims at the camera target point from the special gun's fire point, or
			// from the body when there is no special gun.
			targetPoint = TankCameraControll.GetTargetPoint(_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun)?_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint: _tankController.rigidbody.transform);
			
			machinegunPump.rotation = Quaternion.RotateTowards(machinegunPump.rotation, Quaternion.LookRotation(targetPoint + (machinegunPump.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint.position) - machinegunPump.position, head.up), _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotateSpeed * _frameTime);
		}
		
	}
	
	
	/// <summary>
	/// Brake torque 8000 on every wheel when stopping and 0 when releasing, with _wheelsStopped
	/// kept equal so callers can skip repeat calls.
	/// </summary>
	void StopWheels (bool stop) {
		for (int i = 0; i < wheels.Length; i++) {
			wheels [i].brakeTorque = stop ? 8000 : 0;
		}
		
		_wheelsStopped = stop;
	}

	/// <summary>
	/// Replaces rather than composes: non-zero axis components become axis * sin(angle / 2), zero
	/// ones keep old's value, and w is cos(angle / 2).
	/// </summary>
	public static Quaternion RotateAround (Quaternion old, float angle, Vector3 axis) {
		float valR = angle * Mathf.Deg2Rad;
		float rotsin = Mathf.Sin (valR / 2);
		float rotcos = Mathf.Cos (valR / 2);
		
		old.x = axis.x == 0 ? old.x : axis.x* rotsin;
		old.y = axis.y == 0 ? old.y : axis.y* rotsin;
		old.z = axis.z == 0 ? old.z : axis.z* rotsin;
		old.w = rotcos;
		
		return old;
	}
	
	/// <summary>
	/// Launches the head on its own Rigidbody of mass 2000 with force 1000000 from just below it,
	/// radius 10, and softens some wheel springs.
	/// </summary>
	public void DieExplosion () {
		Rigidbody headObject = head.GetComponent<Rigidbody>();
		if (headObject == null) {
			headObject = head.gameObject.AddComponent<Rigidbody> ();
		}
		
		headObject.mass = 2000;
		headObject.AddExplosionForce (1000000, head.position - new Vector3 (Random.Range (-1.0f, 1.0f), Random.Range (1.0f, 1.5f), Random.Range (-1.0f, 1.0f)), 10);

		for (int i = 0; i < wheels.Length; i++) {
			// About 60% of wheels (Random.value above 0.4) get spring 100; suspensionSpring is a
			// struct, so it is copied, changed and assigned back.
			if (Random.value > 0.4f) {
				JointSpring spring = wheels[i].suspensionSpring;
				spring.spring = 100;
				wheels[i].suspensionSpring = spring;
			}
		}

	}

	Vector3 _headBasePosition;
	/// <summary>
	/// The first call must come before any DieExplosion: it records the head base position and the
	/// wheels[0] spring, and later calls restore both after an explosion.
	/// </summary>
	public void ResetDie () {
		Rigidbody headObject = head.GetComponent<Rigidbody>();
		if (headObject != null) {
			Destroy(headObject);
			head.localPosition = _headBasePosition;
		}
		else {
			_headBasePosition = head.localPosition;
		}

        if (!_defaultSpringGot) {
            _defaultWheelSpring = wheels[0].suspensionSpring;
            _defaultSpringGot = true;
        }
        else {
            for (int i = 0; i < wheels.Length; i++) {
                wheels[i].suspensionSpring = _defaultWheelSpring;
            }
        }
	}
}
