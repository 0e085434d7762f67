/*
 * Moves a tank body by shifting its Rigidbody position each physics step from a two-axis input and
 * turns its guns toward a target. Init must run first: it stores the input delegate and parameter
 * source, finds the TankController and WeaponController on the same object, zeroes the head and
 * gun rotations and sets _initialized so that FixedUpdate starts working. Each step FixedUpdate
 * takes a Vector2 (x turn, y forward) from the delegate or, while a MoveToPoint timer runs, from
 * the direction to a stored point. It feeds that vector to the Animator, sound, player arrows,
 * MovePosition and MoveRotation, then aims the guns. RestoreVelocity, DieExplosion and ResetDie
 * are called from outside to reapply speed or to knock off and reattach the head.
 */
using UnityEngine;

#pragma warning disable 0162

public class TankLegs : MonoBehaviour, ITankMove {
    [SerializeField]
    private Transform head;

    [SerializeField]
    private BoneArrow moveDirectionArrow;

    [SerializeField]
    private BoneArrow moveDirectionArrow2;

    [SerializeField]
    private TankSoundManager soundManager;

    [SerializeField]
    private Animator LegsAnimator;

    /// <summary>
    /// Passes through to the Animator float parameter "Vertical", so reading it returns whatever
    /// the Animator currently holds.
    /// </summary>
    public float Vertical {
        get {
            return LegsAnimator.GetFloat("Vertical");
        }
        set {
            LegsAnimator.SetFloat("Vertical", value);
        }
    }

    public float Horizontal {
        get {
            return LegsAnimator.GetFloat("Horizontal");
        }
        set {
            LegsAnimator.SetFloat("Horizontal", value);
        }
    }

    /// <summary>
    /// Write-only: y goes to Vertical and x to Horizontal, and FixedUpdate assigns the current move
    /// input here on every active step.
    /// </summary>
    public Vector2 moveAnimation {
        set {
            Vertical = value.y;
            Horizontal = value.x;
        }
    }


    /// <summary>
    /// Input source set by Init; it is polled once per step, but only while no MoveToPoint timer is
    /// running.
    /// </summary>
    private GetMoveDirection _moveControll;
    private TankController _tankController;
    private WeaponController _weaponController;
    private Transform _targetingTransform;
    private TankParamsManager paramsManager;
    /// <summary>
    /// Scales the per-step forward offset: with Acceleration 50, full input and a 0.02 s step the
    /// body moves 50 * 0.02 * 0.0952 ≈ 0.095 units per step.
    /// </summary>
    private const float _TRACKMOVEKOEF = 0.09519978f;
    /// <summary>
    /// Only a flag in this class; StopWheels sets it and FixedUpdate checks it so it does not call
    /// StopWheels again with the same value.
    /// </summary>
    private bool _wheelsStopped;
    private Vector3 _moveVelocity;
    private Vector3 _gunAngle;
    /// <summary>
    /// Speed stored by RestoreVelocity and written back to the Rigidbody once, after the body has
    /// slowed below it.
    /// </summary>
    private Vector3 _restoreVelocity;
    private bool _isRestoreVelocity;
    /// <summary>
    /// Seconds left during which FixedUpdate steers toward _moveToPointPosition instead of polling
    /// _moveControll; zero or less means normal input.
    /// </summary>
    private float _moveToPointTimer;
    private Vector3 _moveToPointPosition;
    private bool _initialized;
    private float _frameTime;
    /// <summary>
    /// Picks the list that HeadRotate searches: EnemyTargets for bots, PlayerTargets otherwise.
    /// </summary>
    private bool _isBot;

    /// <summary>
    /// Must be called before FixedUpdate does anything; it needs TankController and
    /// WeaponController on this GameObject and an assigned soundManager. Only the current player's
    /// tank draws the move arrows in FixedUpdate, so the arrows of every other tank are switched
    /// off here.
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
            // Starting value for _gunAngle, taken right after the gun pivot is zeroed.
            _gunAngle = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint.localEulerAngles;
        }
        if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
            _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint.localEulerAngles = Vector3.zero;

        _moveToPointTimer = 0;

        // Setting centerOfMass overrides the value Unity would compute from the colliders and puts
        // it at the body's local origin.
        _tankController.rigidbody.centerOfMass = new Vector3(0.0f, 0.0f, 0.0f);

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

        // An inactive tank is flagged as stopped and silenced on every step, and nothing else
        // runs.
        if (!_tankController.isActive) {
            if (!_wheelsStopped)
                StopWheels(true);
            soundManager.TurnOff();
            return;
        }


        _frameTime = Time.fixedDeltaTime;


        // The stored velocity is applied only once the current speed falls under it: after
        // RestoreVelocity(0.8) at speed 10, velocity is set back to 8 on the first step where
        // speed is below 8.
        if (_isRestoreVelocity) {
            if (_tankController.rigidbody.velocity.magnitude < _restoreVelocity.magnitude) {
                _tankController.rigidbody.velocity = _restoreVelocity;
                _isRestoreVelocity = false;
            }
        }

        Vector2 moveDirection = Vector2.zero;
        if (_moveToPointTimer <= 0)
            moveDirection = _moveControll();
        else {
            // Direction to the point in local space: x becomes turn input and z forward input,
            // each within [-1, 1] since the vector is normalized, and a point straight behind
            // gives y = -1.
            Vector3 moveToPointVector = transform.InverseTransformDirection((_moveToPointPosition - transform.position).normalized);
            moveDirection = new Vector2(moveToPointVector.x, moveToPointVector.z);
            // Counts down in fixed-step seconds: MoveToPoint(5) overrides input for 250 steps of
            // 0.02 s.
            _moveToPointTimer -= _frameTime;
        }

        moveAnimation = moveDirection;

        soundManager.Refresh(moveDirection);

        if (_tankController.Type == DestroybleObject.ObjectType.CurrentPlayer) {

            // Dead zone of 0.05 on the input length; below it both arrows are hidden.
            if (moveDirection.magnitude > 0.05f) {
                // The front arrow sits 3 units ahead and points forward or back by the sign of y;
                // its bend adds x along right, with x negated when y is negative.
                moveDirectionArrow.Show(transform.position + transform.forward * 3, transform.forward * (moveDirection.y < 0? -1 : 1), transform.forward * moveDirection.y + transform.right * moveDirection.x * (moveDirection.y < 0 ? -1: 1), true);
                if (Mathf.Abs(moveDirection.y) > 0.3f)
                    moveDirectionArrow2.Hide();
                else {
                    // The rear arrow fades in as forward input nears zero: koef is 1 at y = 0 and
                    // 0.5 at |y| = 0.15, and above |y| = 0.3 the arrow is hidden.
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

        float speedKoeff = 1;
        // Sniper state cuts both the forward step and the turn rate to 70%.
        if (_weaponController.SniperState) {
            speedKoeff = 0.7f;
        }

        // Forward dead zone of 0.05: inside it nothing is moved and only the stopped flag is set,
        // while turning below still applies.
        if (Mathf.Abs(value) > 0.05f) {

            float acceleration = paramsManager.GetValue(TankParamsManager.TankPhysicalParam.Acceleration);
            // Here _moveVelocity is a displacement for this step, not a velocity, and it is added
            // to the position directly.
            _moveVelocity = transform.forward * value * acceleration * _frameTime * _TRACKMOVEKOEF;

            bool reversing = false;
            // Above speed 1, input whose direction opposes the current velocity (negative dot
            // product) counts as reversing, and this step skips MovePosition.
            if (_tankController.rigidbody.velocity.magnitude > 1) {
                if (Vector3.Dot(_moveVelocity.normalized, _tankController.rigidbody.velocity.normalized) < 0) {
                    if (!_wheelsStopped)
                        StopWheels(true);
                    reversing = true;
                }
            }
            if (!reversing) {
                if (_wheelsStopped)
                    StopWheels(false);

                float velocityKoef = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed) + 3;
                if (velocityKoef < 0)
                    velocityKoef = 0;
                float fromAngleKoef = 1 - Vector3.Dot(Vector3.up, _moveVelocity.normalized) * 0.5f;
                if (fromAngleKoef < 0)
                    fromAngleKoef = 0;
                else if (fromAngleKoef > 1)
                    fromAngleKoef = 1;

                _tankController.rigidbody.MovePosition(_tankController.rigidbody.position + _moveVelocity* speedKoeff);
            }
        }
        else {
            if (!_wheelsStopped)
                StopWheels(true);
        }

        // Vector3.RotateTowards takes radians, so the body turns right by x * RotateSpeed *
        // speedKoeff * dt per step and left for negative x; e.g. RotateSpeed 2, x = 1, dt 0.02
        // gives 0.04 rad ≈ 2.3°. The magnitude step of 1 keeps the unit length of forward.
        _tankController.rigidbody.MoveRotation(
            Quaternion.LookRotation(
                Vector3.RotateTowards(
                transform.forward,
                transform.right,
                moveDirection.x * paramsManager.GetValue(TankParamsManager.TankPhysicalParam.RotateSpeed) * speedKoeff * _frameTime, 1),
            transform.up));

        HeadRotate();
        MoveTracks(moveDirection);
    }
    void MoveTracks (Vector2 inp) {

        Vector2 moveTracks = Vector2.zero;

        inp.y = Vector3.Dot(_tankController.rigidbody.velocity / paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed), _tankController.rigidbody.transform.forward);

        if (inp.x >= 0) {
            moveTracks.x = Mathf.Lerp(inp.y, 1, inp.x);
            moveTracks.y = Mathf.Lerp(inp.y, -1, inp.x);
        }
        else {
            moveTracks.y = Mathf.Lerp(inp.y, 1, -inp.x);
            moveTracks.x = Mathf.Lerp(inp.y, -1, -inp.x);
        }

        float velocityKoef = _tankController.rigidbody.velocity.magnitude / -paramsManager.GetValue(TankParamsManager.TankPhysicalParam.MaxSpeed) - Mathf.Abs(inp.x)* _TRACKMOVEKOEF;
    }

    /// <summary>
    /// Overrides input for time seconds and steers toward point; the default point is the world
    /// origin, and another call restarts the timer.
    /// </summary>
    public void MoveToPoint (float time = 5, Vector3 point = new Vector3 ()) {
        _moveToPointTimer = time;
        _moveToPointPosition = point;
    }

    /// <summary>
    /// Stores a fraction of the current velocity for FixedUpdate to reapply: speed 10 with the
    /// default 0.8 stores 8, and a second call overwrites a pending value.
    /// </summary>
    public void RestoreVelocity (float koef = 0.8f) {
        _isRestoreVelocity = true;
        _restoreVelocity = _tankController.rigidbody.velocity * koef;
    }

    /// <summary>
    /// Aims at the center of the object AutoTargetController.GetTarget returns within range 300, or
    /// at a point 300 units along the targeting transform when it returns null. In both
    /// LookRotation calls the target shifted by (pivot - fire point) minus the pivot equals target
    /// minus fire point, so the pivot turns parallel to the line from its fire point to the target.
    /// </summary>
    void HeadRotate () {
        MapActiveObject enemy = AutoTargetController.GetTarget(_targetingTransform, _isBot? WorldController.EnemyTargets : WorldController.PlayerTargets, 300, _tankController);
        Vector3 targetPoint = enemy != null ? enemy.center : _targetingTransform.position + _targetingTransform.forward * 300;
        if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun)) {
            Transform gunPump = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint;
            // _gunAngle first holds the angles before the turn and then, after subtraction, the
            // change this step made.
            _gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles);
            // The combined turn allows three times RotateSpeed per step; the pitch part is cut
            // back below.
            gunPump.rotation = Quaternion.RotateTowards(gunPump.rotation, Quaternion.LookRotation(targetPoint + (gunPump.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.position) - gunPump.position, head.up), _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed* 3 * _frameTime);
            _gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles) - _gunAngle;

            // valD is the pitch change measured in allowed steps (RotateSpeed * dt). With 2°
            // allowed and 5° turned, valD is 2.5, _gunAngle.x becomes 5 - 2 = 3 and 3° is taken
            // off, leaving 2°; with valD at or below 1 nothing is taken off.
            float valD = Mathf.Abs(_gunAngle.x) / (_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotateSpeed * _frameTime);
            if (valD > 1)
                _gunAngle.x -= (_gunAngle.x / valD);
            else
                _gunAngle.x = 0;

            gunPump.localEulerAngles -= new Vector3(_gunAngle.x, 0, 0);

            // Pitch is normalized and then kept between MinAngle.y and MaxAngle.y; with MaxAngle.y
            // 10, a pitch of 15 becomes 10.
            _gunAngle = Utils.NormolizedAngle(gunPump.localEulerAngles);
            if (_gunAngle.x > _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y)
                _gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MaxAngle.y;
            else if (_gunAngle.x < _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y)
                _gunAngle.x = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.MinAngle.y;

            gunPump.localEulerAngles = _gunAngle;
        }
        if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun)) {
            Transform machinegunPump = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotatePoint;

            // The machinegun ignores the auto-target and uses TankCameraControll.GetTargetPoint
            // from the special gun's fire point, or from the body transform when no special gun is
            // mounted; it turns at RotateSpeed per step with no pitch clamp.
            targetPoint = TankCameraControll.GetTargetPoint(_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun)?_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint: _tankController.rigidbody.transform);

            machinegunPump.rotation = Quaternion.RotateTowards(machinegunPump.rotation, Quaternion.LookRotation(targetPoint + (machinegunPump.position - _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint.position) - machinegunPump.position, head.up), _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.RotateSpeed* _frameTime);
        }

    }


    /// <summary>
    /// This class has no wheels to brake, so only the flag changes.
    /// </summary>
    void StopWheels (bool stop) {
        _wheelsStopped = stop;
    }

    /// <summary>
    /// Does not combine with old: each component whose axis coordinate is non-zero becomes axis *
    /// sin(angle / 2), the others keep old's value, and w becomes cos(angle / 2). Identity with
    /// angle 90 about up gives (0, 0.707, 0, 0.707).
    /// </summary>
    public static Quaternion RotateAround (Quaternion old, float angle, Vector3 axis) {
        float valR = angle * Mathf.Deg2Rad;
        float rotsin = Mathf.Sin(valR / 2);
        float rotcos = Mathf.Cos(valR / 2);

        old.x = axis.x == 0 ? old.x : axis.x * rotsin;
        old.y = axis.y == 0 ? old.y : axis.y * rotsin;
        old.z = axis.z == 0 ? old.z : axis.z * rotsin;
        old.w = rotcos;

        return old;
    }

    /// <summary>
    /// Gives the head a Rigidbody of mass 2000, reusing one if present, and pushes it with force
    /// 1000000 from a point 1 to 1.5 units below and up to 1 unit beside it, radius 10.
    /// </summary>
    public void DieExplosion () {
        Rigidbody headObject = head.GetComponent<Rigidbody>();
        if (headObject == null) {
            headObject = head.gameObject.AddComponent<Rigidbody>();
        }

        headObject.mass = 2000;
        headObject.AddExplosionForce(1000000, head.position - new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(1.0f, 1.5f), Random.Range(-1.0f, 1.0f)), 10);

    }

    /// <summary>
    /// Head local position recorded by a ResetDie call made while the head has no Rigidbody.
    /// </summary>
    Vector3 _headBasePosition;
    /// <summary>
    /// ResetDie must run once before any DieExplosion so that the base position gets recorded; a
    /// later call after an explosion removes the head's Rigidbody and puts the head back.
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
    }
}
