/*
 * Drives a bot tank from LateUpdate. Each frame it updates timers, picks the nearest target a ray
 * can reach, and aims the turret with a scatter scaled by difficulty. It periodically scores its
 * situation into a DuelistBehavior, turns that state into a move target, steers along a NavMesh
 * path toward it, and fires. Steering goes only through the gasInput, steerInput and brakeInput
 * properties, which write _inputVector, and TankController reads that vector through the closure
 * given in ReInit. Init must run once before ReInit, and driving starts one second after ReInit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class TankDuelist : MonoBehaviour, IVehicleControl
{
    public enum DuelistBehavior
    {
        AggresiveAttack,
        SnipeShooting,
        SemiAttack,
        MoveAndAttack,
        MoveAround,
        Stay,
        MoveFree,
        RandomyRun,
        FastRun,
        HealthRun
    }
    public BotStrenght.BotBehaviorType BotBehaviorType;
    /// <summary>
    /// Targets farther than this are ignored, and target raycasts stop at this length.
    /// </summary>
    public float SeekDistance = 500;
    /// <summary>
    /// Shoot does nothing while the last seen target position is farther away than this.
    /// </summary>
    public float AttackDistance = 250;
    /// <summary>
    /// Feeds _difficultyValue, where a higher Difficulty gives smaller scatter and a shorter snipe
    /// delay, and feeds the speed of the attack states.
    /// </summary>
    public float Difficulty = 0.8f;
    private TankController _tankController;
    private TankSkinController _tankSkin;
    private WeaponController _weaponController;
    private TankParamsManager _bonusManager;
    private ITankMove _tankPhysics;
    private PlayerParams playerParams;
    private int[] technologies;

    private Transform _moveTarget;

    /// <summary>
    /// x is steer and y is gas times direction; TankController reads it through the ReInit closure,
    /// and MoveDirection exposes it.
    /// </summary>
    private Vector2 _inputVector;
    private float _brakeInput;
    /// <summary>
    /// Move multiplies gas by the smaller of this approach slowdown and _normalSpeedKoef, the
    /// cruise factor set per state.
    /// </summary>
    private float _nearSpeedKoef;
    private float _normalSpeedKoef;

    private bool _stopped;

    /// <summary>
    /// These three count down, and each triggers a target search, a behavior check or a move
    /// re-plan when it runs out.
    /// </summary>
    private float _checkAttackTargetTimer;
    private float _checkBehaviorTimer;
    private float _checkMoveTimer;

    /// <summary>
    /// Grows every frame; BehaviorCalculate applies a penalty only while it is under 1.
    /// </summary>
    private float _hitTime;
    /// <summary>
    /// Seconds since an attack target was last held, kept at zero while one is held; aiming,
    /// shooting and state choice compare it against 0.2, 1, 3 or 5 s.
    /// </summary>
    private float _lastTargetTime;

    private bool _initialized;

    /// <summary>
    /// Resets all per-life state, and needs Init first because it uses _tankController. The
    /// move-target object is created once and reused on later calls. The bot starts in Stay with
    /// _stopped set, so it does not drive until StartAction runs one second later.
    /// </summary>
    public void ReInit()
    {
        _inputVector = Vector2.zero;
        _tankController.Init(playerParams, technologies, () => _inputVector,true,BotDifficulty.Health,BotDifficulty.Damage);
        if (_moveTarget == null)
        {
            _moveTarget = new GameObject(gameObject.name + "_moveTarget").transform;
        }
        
        _nearSpeedKoef = 1;
        _normalSpeedKoef = 0.7f;

        _checkAttackTargetTimer = 1;
        _checkBehaviorTimer = 0;

        _lastTargetHealth = 1;
        _currentAttackTarget = null;

        _mainShootDelay = 0.5f;

        _behaviorState = DuelistBehavior.Stay;

        direction = 1;

        _lastMyHealth = 1;

        _shootScatterTimer = 1;
        _shootScatter = Vector3.zero;
        _shootScatterNew = Vector3.zero;

        _stopped = true;

        _hitTime = 1;

        _shootHitCheck = false;
        _lastShootTimer = 0;

        _lastTargetTime = 5;
        _checkMoveTimer = 1;
        _machinegunTimer = 0;
        _difficultyDamageCoef = BotDifficulty.Damage;

        // Maps Difficulty to a scatter and delay factor: 0 gives about 1.0, 0.8 gives about 0.025,
        // and 1 gives about 0.01.
        _difficultyValue = (float) (1.0004f * Math.Exp(-4.59937f * Difficulty));

        DOVirtual.DelayedCall(1, StartAction);
    }

    private MapActiveObject _currentAttackTarget;
    private Vector3 _lastTargetPosition;

    private DuelistBehavior _behaviorState;

    /// <summary>
    /// Pins the behavior state so LateUpdate stops recomputing it. With lockedShoot, the target is
    /// dropped and no new search runs, so _lastTargetTime grows and firing stops after one second;
    /// move targets still follow the pinned state.
    /// </summary>
    public void LockMind(DuelistBehavior state, bool lockedShoot)
    {
        _behaviorState = state;
        _lockedShoot = lockedShoot;
        _lockedState = true;
        if (lockedShoot)
        {
            _currentAttackTarget = null;
        }
    }

    public void UnLockMind()
    {
        _lockedState = false;
        _lockedShoot = false;
    }

    /// <summary>
    /// The body runs only on the first call, so later calls, including a new difficulty, are
    /// ignored. It caches the components and the navigation that Move, CheckMoveTarget and Shoot
    /// use.
    /// </summary>
    public void Init(PlayerParams playerParams, int[] technologies,float difficulty,StaticNavigation navigation,bool isPlayerFromDatabase)
    {
        if (!_initialized)
        {
            _tankController = GetComponent<TankController>();
            if (!isPlayerFromDatabase)
                GetSkinCard(playerParams);
            this.playerParams = playerParams;
            this.technologies = technologies;
            _tankController.PlayerParams = playerParams;
            _tankController.Name = _tankController.PlayerParams.Name;
            _tankController.Type = DestroybleObject.ObjectType.Vechicle;
            _tankPhysics = GetComponent<ITankMove>();
            _weaponController = GetComponent<WeaponController>();
            _staticNavigation = navigation;
            _tankSkin = GetComponent<TankSkinController>();
            Difficulty = difficulty;
            _difficultyValue = (float) (1.0004f * Math.Exp(-4.59937f * Difficulty));

            _initialized = true;
        }
    }

    private void GetSkinCard(PlayerParams player)
    {
    }

    private float _lastTargetHealth;
    private float _lastMyHealth;
    private float _mainShootDelay;
    /// <summary>
    /// Set when the main gun fires. It is cleared when the target's health then drops by more than
    /// 0.01, or after 3 s without such a drop, which also starts a 3 s machine-gun phase.
    /// </summary>
    private bool _shootHitCheck;
    private float _lastShootTimer;
    private float _machinegunTimer;

    private Vector3 _shootScatter;
    private Vector3 _shootScatterNew;
    /// <summary>
    /// Counts up each frame; once a second a new random aim offset is drawn and _shootScatter eases
    /// toward it.
    /// </summary>
    private float _shootScatterTimer;

    /// <summary>
    /// The order of steps matters: target and health changes are read before the behavior check,
    /// the behavior before the move target, and the aim before Shoot.
    /// </summary>
    private void LateUpdate()
    {
        if (!_tankController.isActive)
        {
            return;
        }

        _frameTime = Time.deltaTime;
        _hitTime += _frameTime;
        _checkBehaviorTimer -= _frameTime;
        _checkMoveTimer -= _frameTime;
        _machinegunTimer -= _frameTime;

        speed = _tankController.rigidbody.velocity.magnitude;

        float distToTarget = (transform.position - _moveTarget.position).magnitude;
        // Coming within 20 units of the move target picks a new one at once, except in Stay, where
        // the target is the tank's own spot.
        if (distToTarget < 20 && _behaviorState != DuelistBehavior.Stay)
        {
            CheckMoveTarget();
        }

        _checkAttackTargetTimer -= _frameTime;

        if (!_lockedShoot)
        {
            if (_checkAttackTargetTimer < 0)
            {
                // A found target is kept for 1 s before the next search; with none found the timer
                // stays negative, so the search repeats every frame.
                _currentAttackTarget = GetAttackTarget();
                if (_currentAttackTarget != null)
                {
                    _checkAttackTargetTimer = 1f;
                }
            }
        }
        

        if (_currentAttackTarget != null)
        {
            _lastTargetPosition = _currentAttackTarget.center;
            if (Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) > 0.005f)
            {
                // Damage to the target brings the next behavior check closer by 20 s per unit of
                // health, e.g. a 0.1 drop cuts 2 s.
                _checkBehaviorTimer -= Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) *20;
            }

            if ((_shootHitCheck) && (Mathf.Abs(_lastTargetHealth - _currentAttackTarget.health) > 0.01f))
            {
                _shootHitCheck = false;
            }

            _lastTargetHealth = _currentAttackTarget.health;
            _lastTargetTime = 0;
        }
        else
        {
            _lastTargetTime += _frameTime;
        }


        if (Mathf.Abs(_lastMyHealth - _tankController.health) > 0.005f)
        {
            // Damage taken by this tank brings the next behavior check forward in the same way.
            _checkBehaviorTimer -= Mathf.Abs(_lastMyHealth - _tankController.health) * 20;
        }

        _lastMyHealth = _tankController.health;
        
        _shootScatterTimer += _frameTime;

        if (_shootScatterTimer > 1)
        {
            // Draws a horizontal offset of up to ±8.5 and a vertical one of ±0.85, scaled by
            // _difficultyValue; at Difficulty 0.8 that is about ±0.21 and ±0.02.
            _shootScatterNew = new Vector3(Random.Range(-8.5f,8.5f), Random.Range(-0.85f,0.85f), Random.Range(-8.5f,8.5f))*_difficultyValue;
            _shootScatterTimer = 0;
        }
        
        // Using the rising timer as the blend factor eases the offset toward the new draw over the
        // second.
        _shootScatter = Vector3.Lerp(_shootScatter, _shootScatterNew, _shootScatterTimer);
        
        if (_shootHitCheck)
        {
            _lastShootTimer += _frameTime;
            // Three seconds of main-gun fire with no hit switch firing to the machine gun for 3 s,
            // as Shoot checks _machinegunTimer.
            if (_lastShootTimer > 3)
            {
                _shootHitCheck = false;
                _machinegunTimer = 3;
            }
        }

        if (_lastTargetTime < 5)
        {
                // A target seen in the last 5 s is aimed at with scatter, halved while sniping;
                // otherwise the turret points 200 units ahead of the hull.
                _tankController.TargettingTransform.rotation= Quaternion.LookRotation(_lastTargetPosition - _tankController.TargettingTransform.position+ _shootScatter*((_behaviorState == DuelistBehavior.SnipeShooting)? 0.5f : 1), transform.up);
        }
        else
        {
                _tankController.TargettingTransform.rotation= Quaternion.LookRotation(transform.position+transform.forward*200 - _tankController.TargettingTransform.position, transform.up);
        }

        if (!_lockedState)
        {
            // The state is re-checked every 12 s, or every 2 s in Stay, and sooner when either
            // side takes damage.
            if (_checkBehaviorTimer < 0)
            {
                var lastState = _behaviorState;
                _behaviorState = CheckBehavior();
                if (lastState != _behaviorState)
                {
                    // A changed state gets a new move target this same frame.
                    _checkMoveTimer = 0;
                }

                if (_behaviorState != DuelistBehavior.Stay)
                    _checkBehaviorTimer = 12;
                else
                    _checkBehaviorTimer = 2;

                if (_behaviorState == DuelistBehavior.SnipeShooting)
                    _mainShootDelay = _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun) + 0.1f + 3 * _difficultyValue;

                _weaponController.SniperState = (_behaviorState == DuelistBehavior.SnipeShooting);
            }
        }

        if (_checkMoveTimer <= 0)
        {
            CheckMoveTarget();
        }


        if (!_stopped)
        {
            Move();
        }


        // After more than a second without a target, the delay is raised to at least 0.5 s so the
        // first shot after finding one waits. Otherwise it counts down, and Shoot runs every frame
        // it stays at or below zero.
        if (_lastTargetTime > 1)
        {
            if (_mainShootDelay < 0.5f)
            {
                _mainShootDelay = 0.5f;
            }
        }
        else
        {
            _mainShootDelay -= _frameTime;
            if (_mainShootDelay <= 0)
            {
                Shoot();
            }
        }
        
        
    }

    /// <summary>
    /// Turns _moveTarget into gas, steer and brake inputs. Gas must be set before brake, because
    /// the brake setter scales the stored gas by 1 - brake.
    /// </summary>
    private void Move()
    {
        var targetPos = _moveTarget.position;

        // Sniping holds position under full brake and only turns toward the target, with steering
        // tripled for a quicker swing.
        if (_behaviorState == DuelistBehavior.SnipeShooting)
        {
            gasInput = 0;
            brakeInput = 1f;
            steerInput = Vector3.Dot(transform.right, (targetPos - transform.position).normalized);
            steerInput *= 3;
            if (steerInput > 1)
                steerInput = 1;
            return;
        }

        NavMeshHit hitPos;
        // If no NavMesh point lies within 2 units of the target, or no path with a next corner
        // exists, the tank brakes to a halt.
        if (NavMesh.SamplePosition(targetPos, out hitPos, 2f, 1))
        {
            targetPos = hitPos.position;
        }
        else
        {
            gasInput = 0;
            steerInput = 0;
            brakeInput = 1;
            return;
        }

        var path = new NavMeshPath();
        if (!NavMesh.CalculatePath(transform.position, targetPos, 1, path) || path.corners.Length < 2)
        {
            gasInput = 0;
            steerInput = 0;
            brakeInput = 1;
            return;
        }

        float distToTarget = (transform.position - targetPos).magnitude;
        if (distToTarget < 20)
        {
            // Within 20 units, speed falls in a straight line to 0 at 3 units, e.g. 9 units gives
            // 0.5; values above 1 near 20 units are capped by the Min below.
            _nearSpeedKoef = (distToTarget - 3f) / 12f;
            if (_nearSpeedKoef < 0f)
                _nearSpeedKoef = 0;
        }
        else
        {
            _nearSpeedKoef = 1f;
        }

        // corners[1] is the first waypoint after the start; gas is how well the hull faces it, so
        // a waypoint behind gives negative gas.
        gasInput = Vector3.Dot(transform.forward, ((path.corners[1] - transform.position).normalized)) * Mathf.Min(_nearSpeedKoef, _normalSpeedKoef);
        steerInput = Vector3.Dot(transform.right, ((path.corners[1] - transform.position).normalized));
        steerInput *= 2;
        if (steerInput > 1)
            steerInput = 1;
        // E.g. gas 0.7 gives brake 0.3, and the brake setter then leaves the stored gas at 0.49.
        brakeInput = 1 - gasInput;
    }

    private void Shoot()
    {
        var dist = (transform.position - _lastTargetPosition).magnitude;
        if (dist > AttackDistance)
        {
            return;
        }

        //看目标
        // A gun the tank lacks never points at the target.
        var rotDiff = !_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun) ? 0 : Vector3.Dot(_tankController.TargettingTransform.forward,
            _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint.forward);

        // Same alignment test for the machine gun; a dot product above 0.98 means within about
        // 11.5 degrees.
        var rotDiffM = !_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun) ? 0 : Vector3.Dot(_tankController.TargettingTransform.forward,
            _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint.forward);
        
        if (rotDiff > 0.98f)
        {
            // The main gun is held back while the machine-gun phase runs, except when sniping.
            if (_machinegunTimer <=0 || (_behaviorState == DuelistBehavior.SnipeShooting))
            {
                _weaponController.ShotSpecial(_difficultyDamageCoef);

                if (!_shootHitCheck)
                {
                    _shootHitCheck = true;
                    _lastShootTimer = 0;
                }

                if (_behaviorState == DuelistBehavior.SnipeShooting)
                {
                    // Sniping spaces main-gun shots by the reload delay plus a pause based on
                    // difficulty; other states leave the delay at or below zero.
                    _mainShootDelay = _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun) + 0.1f + 3 * _difficultyValue;
                }

                return;
            }
        }

        // The machine gun fires when the main gun is well off aim (dot under 0.8) or its phase is
        // active, and only if the target was held within the last 0.2 s.
        if (rotDiff < 0.8f || _machinegunTimer >0)
            if (rotDiffM > 0.98f)
            {
                //机炮
                if (_lastTargetTime < 0.2f)
                {
                    _weaponController.ShotMachinegun(_difficultyDamageCoef);
                }
            }
    }


    /// <summary>
    /// Called one second after ReInit; until then LateUpdate skips Move.
    /// </summary>
    private void StartAction()
    {
        _stopped = false;
    }

    /// <summary>
    /// Returns the active target, other than this tank, that a ray from the tank's center reaches
    /// first within SeekDistance, or null. The Friend faction searches PlayerTargets; Enemy and any
    /// other faction search EnemyTargets.
    /// </summary>
    public MapActiveObject GetAttackTarget()
    {
        List<MapActiveObject> targets;
        switch (_tankController.faction)
        {
            case DestroybleObject.Faction.Enemy:
                targets = WorldController.EnemyTargets;
                break;
            case DestroybleObject.Faction.Friend:
                targets = WorldController.PlayerTargets;
                break;
            default:
                targets = WorldController.EnemyTargets;
                break;
        }

        MapActiveObject resTarget = null;
        // Starting at SeekDistance means only hits closer than that can win.
        float resDist = SeekDistance;

        for (int i = 0; i < targets.Count; i++)
        {
            if (!targets[i].isActive)
            {
                continue;
            }

            if (targets[i] == _tankController)
            {
                continue;
            }

            var dist = targets[i].center - _tankController.center;
            if (dist.magnitude < SeekDistance)
            {
                RaycastHit hit;
                if (Physics.Raycast(_tankController.center, dist, out hit, SeekDistance, 18689))
                {
                    // The ray must hit the candidate's own collider, not something in between, and
                    // be closer than the best found so far.
                    if (targets[i].HasCollider(hit.collider) && (resDist > hit.distance))
                    {
                        resTarget = targets[i];
                        resDist = hit.distance;
                    }
                }
                else
                {
                    // If the first ray hits nothing, a second one starts 5 units out along the
                    // same direction.
                    if (Physics.Raycast(_tankController.center+ dist.normalized*5, dist, out hit, SeekDistance, 18689))
                    {
                        if (targets[i].HasCollider(hit.collider) && (resDist > hit.distance))
                        {
                            resTarget = targets[i];
                            resDist = hit.distance;
                        }
                    }
                }
            }
        }

        return resTarget;
    }

    #region Impl IVehicleControl

    public Vector3 RaycastFrontPositionWorld
    {
        get { return _tankController.FrontRaycast.position; }
    }

    public Vector3 RaycastFrontPositionLocal
    {
        get { return _tankController.FrontRaycast.localPosition; }
    }

    public Rigidbody rigidbody
    {
        get { return _tankController.rigidbody; }
    }

    /// <summary>
    /// Multiplies gas in the gasInput setter; ReInit sets it to 1.
    /// </summary>
    public int direction { get; set; }

    public bool CanMove
    {
        get { return _tankController.isActive; }
    }

    public Vector3 forward
    {
        get { return transform.forward; }
    }

    /// <summary>
    /// Rigidbody speed, refreshed in each LateUpdate.
    /// </summary>
    public float speed { get; private set; }

    public float gasInput
    {
        // Returns the magnitude, so reverse gas reads as positive; Move relies on this when it
        // derives the brake.
        get { return Mathf.Abs(_inputVector.y); }
        set
        {
            _inputVector.y = value*direction;
        }
    }

    public float steerInput
    {
        get { return _inputVector.x; }
        set
        {
            _inputVector.x = value;
        }
    }

    public float brakeInput
    {
        get { return _brakeInput; }
        set
        {
            _brakeInput = value;
            // Scales the gas already written, so the brake must be set after the gas.
            _inputVector.y *= 1 - value;
        }
    }

    private float _frameTime;

    private StaticNavigation _staticNavigation;
    #endregion

    /// <summary>
    /// Fetches TankController lazily, so callers can use it before Init.
    /// </summary>
    public MapActiveObject MapActiveObject
    {
        get
        {
            if (_tankController == null)
            {
                _tankController = GetComponent<TankController>();
            }

            return _tankController;
        }
    }

    public Vector2 MoveDirection
    {
        get { return _inputVector; }
    }

    /// <summary>
    /// Scores the situation, where higher means bolder: own health, minus the target's last known
    /// health, minus a penalty for a recent hit, plus 0.4 when a target is in view and the bot is
    /// not Fearful. E.g. own health 0.8, target 0.5 and target visible give 0.7, which
    /// CheckBehavior turns into AggresiveAttack.
    /// </summary>
    private float BehaviorCalculate()
    {
        var res = 0f; //初始值设为中等可攻击

        //太久没看到对方了
        if (_lastTargetTime > 5 && (_tankController.health < 0.5f))
        {
            // Unseen for over 5 s at under half health returns -0.6, which CheckBehavior always
            // maps to HealthRun.
            return -0.6f;
        }

        // Agressive bots ignore health and score 0.4, or 0.4 to 0.6 when the target was seen
        // within 3 s and is more than about 44.7 units away (2000 squared).
        if (BotBehaviorType == BotStrenght.BotBehaviorType.Agressive)
        {
            if (_currentAttackTarget != null && (_lastTargetTime < 3))
            {
                if ((_lastTargetPosition - transform.position).sqrMagnitude > 2000)
                {
                    return 0.4f + Random.Range(0,0.2f);
                }
            }
            return 0.4f;
        }
        //参考自己血量
        //参考敌方血量

        res += _tankController.health;
        res -= _lastTargetHealth;
        if (_hitTime < 1)
        {
            // While _hitTime is under 1, the penalty fades from 1/8 to 0.
            res -= (1-_hitTime)/8;
        }

        if (_currentAttackTarget != null && BotBehaviorType != BotStrenght.BotBehaviorType.Fearful && _lastTargetTime < 5)//如果看得见
        {
            res += 0.4f;
        }

        return res;
    }

    /// <summary>
    /// Maps the score to a state: under -0.55 gives HealthRun, and under -0.2 gives FastRun or
    /// RandomyRun at even odds. Under 0.5 gives SnipeShooting if the target was seen within 3 s,
    /// else MoveFree; anything higher gives AggresiveAttack. MoveAndAttack and SemiAttack are never
    /// chosen here.
    /// </summary>
    private DuelistBehavior CheckBehavior()
    {
        var behavior = BehaviorCalculate();
        if (behavior < -0.55f)
        {
            return DuelistBehavior.HealthRun;
        }

        if (behavior < -0.2f)
        {
            if (Random.value > 0.5f)
            {
                return DuelistBehavior.FastRun;
            }
            return DuelistBehavior.RandomyRun;
        }

        // With a score under 0.2 and a health gap over 0.15, a 25% roll may switch to roaming: 38%
        // MoveFree, 7% Stay and 55% MoveAround.
        if (behavior < 0.2f && Mathf.Abs(_tankController.health - _lastTargetHealth) > 0.15f)
        {
            if (Random.value > 0.75f)
            {
                // A score at or below 0 always passes; a positive score passes less often the
                // closer it gets to 0.3.
                if ((behavior <=0 || Random.Range(behavior,0.3f) < Random.Range(0,0.3f)))
                {
                    var rVal = Random.value;
                    if (rVal < 0.38f)
                    {
                        return DuelistBehavior.MoveFree;
                    }
                    if (rVal < 0.45f)
                    {
                        return DuelistBehavior.Stay;
                    }
                    return DuelistBehavior.MoveAround;
                }
            }
        }
        if (behavior < 0.5f)
        {
            if (_currentAttackTarget != null && _lastTargetTime < 3)
            {
                return DuelistBehavior.SnipeShooting;
            }
            return DuelistBehavior.MoveFree;
        }

        return DuelistBehavior.AggresiveAttack;
    }

    /// <summary>
    /// Sets _moveTarget and the speed factor for the current state, and schedules the next re-plan:
    /// 1 s for Stay, attack and snipe, and 10 s for running and roaming states.
    /// </summary>
    private void CheckMoveTarget()
    {
        switch (_behaviorState)
        {
            case DuelistBehavior.Stay:
                _moveTarget.position = transform.position;
                _checkMoveTimer = 1f;
                return;
            case DuelistBehavior.AggresiveAttack:
                _normalSpeedKoef = 1f;
                _moveTarget.position = _lastTargetPosition;
                _checkMoveTimer = 1f;
                return;
            case DuelistBehavior.SnipeShooting:
                // While sniping, Move only steers toward this point; with no target seen in 3 s,
                // the point is the tank's own position.
                _moveTarget.position = (_lastTargetTime < 3 ? _lastTargetPosition : transform.position);
                _checkMoveTimer = 1f;
                return;
            case DuelistBehavior.HealthRun:
                _normalSpeedKoef = 1f;
                if (CollectableItemsController.ActiveItems.Count > 0)
                {
                    List<Vector3> healthItems = new List<Vector3>();
                    for (int i = 0; i < CollectableItemsController.ActiveItems.Count; i++)
                    {
                        if (CollectableItemsController.ActiveItems[i].Type == CollectableItem.CollectableType.Health)
                        {
                            healthItems.Add(CollectableItemsController.ActiveItems[i].transform.position);
                        }
                    }

                    if (healthItems.Count > 0)
                    {
                        int minId = 0;
                        float minPathDist = (transform.position - healthItems[0]).magnitude;
                        for (int i = 0; i < healthItems.Count; i++)
                        {
                            float dist = (transform.position - healthItems[i]).magnitude;
                            if (_lastTargetTime < 5)
                            {
                                // With the enemy seen in 5 s, an item's cost is own distance minus
                                // the enemy's distance to it; e.g. 30-10=20 loses to 50-60=-10,
                                // which favors items away from the enemy.
                                dist -= (_lastTargetPosition - healthItems[i]).magnitude;
                            }

                            if (dist < minPathDist)
                            {
                                minId = i;
                                minPathDist = dist;
                            }
                        }

                        _moveTarget.position = healthItems[minId];
                        _checkMoveTimer = 10f;
                    }
                    else
                    {
                        // With no health items, the bot falls back to FastRun and plans that move
                        // at once.
                        _behaviorState = DuelistBehavior.FastRun;
                        CheckMoveTarget();
                    }
                }
                else
                {
                    _behaviorState = DuelistBehavior.FastRun;
                    CheckMoveTarget();
                }

                return;
            case DuelistBehavior.FastRun:
                _normalSpeedKoef = 1f;
                Vector3 mCenter;
                // Flees away from the last seen target, or from the navigation center when none
                // was seen in 5 s.
                if (_lastTargetTime < 5)
                    mCenter = transform.position - _lastTargetPosition;
                else
                    mCenter = (transform.position - _staticNavigation.Center.position);
                mCenter = _staticNavigation.GetFreePoint(transform.position, 20, 80, mCenter, 0.7f);
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            case DuelistBehavior.RandomyRun:
                _normalSpeedKoef = 1f;
                if (_lastTargetTime < 5)
                    mCenter = transform.position - _lastTargetPosition;
                else
                    mCenter = (transform.position - _staticNavigation.Center.position);
                // Same as FastRun, but with 0.55 instead of 0.7.
                mCenter = _staticNavigation.GetFreePoint(transform.position, 20, 80, mCenter, 0.55f);
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            case DuelistBehavior.MoveFree:
                _normalSpeedKoef = 0.75f;
                mCenter = _staticNavigation.GetFreePoint(transform.position, 20, 80, transform.forward,Random.Range(0.4f, 0.9f));
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            case DuelistBehavior.MoveAround:
                _normalSpeedKoef = 0.75f;
                mCenter = _staticNavigation.GetRound(transform.position, 20, 200, transform.forward,0.75f);
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            case DuelistBehavior.MoveAndAttack:
                // Speed rises with difficulty, e.g. Difficulty 0.8 gives 0.94.
                _normalSpeedKoef = 0.7f+0.3f*Difficulty;
                if (_lastTargetTime < 5)
                    mCenter = (_lastTargetPosition - transform.position);
                else
                    mCenter = (_staticNavigation.Center.position - transform.position);
                // Heads toward the target, or toward the navigation center, through GetRound;
                // SemiAttack below uses GetFreePoint with 0.4.
                mCenter = _staticNavigation.GetRound(transform.position, 20, 200, mCenter, 0.65f);
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            case DuelistBehavior.SemiAttack:
                _normalSpeedKoef = 0.7f+0.3f*Difficulty;
                if (_lastTargetTime < 5)
                    mCenter = (_lastTargetPosition - transform.position);
                else
                    mCenter = (_staticNavigation.Center.position - transform.position);
                mCenter = _staticNavigation.GetFreePoint(transform.position, 20, 80, mCenter, 0.4f);
                _moveTarget.position = mCenter;
                _checkMoveTimer = 10f;
                return;
            


        }
    }

    private bool _lockedState;
    private bool _lockedShoot;
    /// <summary>
    /// Damage multiplier passed to each shot, taken from BotDifficulty.Damage in ReInit.
    /// </summary>
    private float _difficultyDamageCoef;
    /// <summary>
    /// Factor derived from difficulty that scales the aim scatter and the snipe delay.
    /// </summary>
    private float _difficultyValue;
}
