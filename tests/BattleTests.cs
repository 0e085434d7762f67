/*
 * Drives battle code in the headless engine. Each test builds tanks from prefabs through Tank and
 * registers targets in WorldController's static lists. It then advances simulated time with
 * Engine.Run (seconds) or Engine.Step (one frame) and asserts on positions, velocities, aim,
 * wheels and health. The constructor seeds UnityEngine.Random and clears the static target lists
 * before every test, so a test never sees targets left by an earlier one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Faction = DestroybleObject.Faction;

public class BattleTests : GameTest
{
    /// <summary>
    /// WorldController added to an object that stays inactive; the bot test starts the level by
    /// calling StartLevel itself.
    /// </summary>
    private readonly WorldController _world;
    /// <summary>
    /// Handed to every bot as its navigation; its Center is copied from the RandomNavigation on the
    /// same border object.
    /// </summary>
    private readonly StaticNavigation _navigation;

    /// <summary>A battle scene as its start builds it: flat ground, the map border, the world and the shared controllers.</summary>
    public BattleTests()
    {
        PlayerStatsCounter.Init();
        // A fixed seed makes values drawn from UnityEngine.Random repeat from run to run, so the
        // timing and distance bounds below hold every time.
        Random.InitState(7);
        var ground = new GameObject("ground", typeof(BoxCollider));
        ground.GetComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
        // The 1-unit-high box is centred at y = -0.5, so its top face lies at y = 0, the height at
        // which the tanks are placed.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        var border = new GameObject("border");
        // Unity defers Awake of a component added to an inactive object until the object is
        // activated, so RandomNavigation wakes only after its corners and centre are assigned.
        border.SetActive(false);
        var random = border.AddComponent<RandomNavigation>();
        (random.LeftTop, random.RightTop, random.LeftBot, random.RightBot, random.Center) =
            (Corner(-400, 400), Corner(400, 400), Corner(-400, -400), Corner(400, -400), Corner(0, 0));
        border.SetActive(true);
        _navigation = border.AddComponent<StaticNavigation>();
        _navigation.Center = random.Center;
        // These lists are static and outlive a test instance, so they are emptied before each test
        // fills them again.
        WorldController.PlayerTargets.Clear();
        WorldController.EnemyTargets.Clear();
        WorldController.TankDuelistMapActiveList.Clear();
        var world = new GameObject("world");
        world.SetActive(false);
        _world = world.AddComponent<WorldController>();
        // The shared controllers are instantiated and loaded here, before any tank can fire,
        // explode or drop an item.
        Object.Instantiate(Resources.Load<GameObject>("Prefab/Game/BulletController")).GetComponent<BulletController>().Load();
        Object.Instantiate(Resources.Load<GameObject>("Prefab/Game/ExplosionController")).GetComponent<ExplosionController>().Load();
        Object.Instantiate(Resources.Load<GameObject>("Prefab/Game/CollectableItemsController")).GetComponent<CollectableItemsController>().Load();
    }

    /// <summary>
    /// Places the prefab under Prefab/Tanks/ without rotation and sets its faction; the caller must
    /// still call Init before the tank acts.
    /// </summary>
    private static TankController Tank(string prefab, Vector3 position, Faction faction)
    {
        var tank = Object.Instantiate(Resources.Load<GameObject>("Prefab/Tanks/" + prefab), position, Quaternion.identity).GetComponent<TankController>();
        tank.faction = faction;
        return tank;
    }

    /// <summary>
    /// A bare target on layer 11, one unit above the ground; the list it is added to decides which
    /// side looks for it.
    /// </summary>
    private static MapActiveObject Target(float x, float z, List<MapActiveObject> side)
    {
        var target = new GameObject("target", typeof(BoxCollider), typeof(MapActiveObject)) { layer = 11 }.GetComponent<MapActiveObject>();
        target.transform.position = new Vector3(x, 1, z);
        side.Add(target);
        return target;
    }

    private static float Yaw(Transform t) => Utils.NormolizedAngle(t.eulerAngles).y;

    /// <summary>
    /// Drives three tracked tanks on the same input: a plain one, a sniper and one held 10 units
    /// above the ground. It then checks braking, aiming, steering to a point, death and respawn.
    /// </summary>
    [Fact]
    public void TrackedTankDrivesOnFourWheelsAimsScrollsAndLosesItsHead()
    {
        // The lambdas capture this variable, so reassigning input later changes what every tank
        // reads from the next frame on.
        var input = new Vector2(0.5f, 1);
        var tank = Tank("TankTracked", Vector3.zero, Faction.Friend);
        var sniper = Tank("TankTracked", new Vector3(50, 0, 0), Faction.Friend);
        var flying = Tank("TankTracked", new Vector3(-50, 10, 0), Faction.Friend);
        foreach (var t in new[] { tank, sniper, flying })
            t.Init(new PlayerParams(), new int[4], () => input, false, 1, 1);
        sniper.GetComponent<WeaponController>().SniperState = true;
        Engine.Run(1);

        // After one second of (0.5, 1) input, forward speed exceeds 3 and the heading has turned
        // 20 to 90 degrees.
        Assert.True(Vector3.Dot(tank.rigidbody.velocity, tank.transform.forward) > 3);
        Assert.InRange(Yaw(tank.transform), 20, 90);
        // In sniper state the tank both moves and turns at 0.6 to 0.8 of the plain tank's rate.
        Assert.InRange(sniper.rigidbody.velocity.magnitude / tank.rigidbody.velocity.magnitude, 0.6f, 0.8f);
        Assert.InRange(Yaw(sniper.transform) / Yaw(tank.transform), 0.6f, 0.8f);
        // A tank off the ground neither slides nor turns under the same input.
        Assert.Equal((-50f, 0f, 0f), (flying.transform.position.x, flying.transform.position.z, Yaw(flying.transform)));
        var track = tank.transform.Find("TrackL").GetComponent<TankTrack>();
        Assert.NotEqual(0, track.Material.mainTextureOffset.y);
        var wheels = tank.GetComponentsInChildren<WheelCollider>();
        Assert.All(wheels, w => Assert.Equal(0, w.brakeTorque));

        // Full reverse on a tank still moving forward sets 8000 brake torque on every wheel within
        // one frame; with no input, 0.2 s later speed is under 0.1.
        input = new Vector2(0, -1);
        Engine.Step();
        Assert.All(wheels, w => Assert.Equal(8000, w.brakeTorque));
        input = Vector2.zero;
        Engine.Run(0.2f);
        Assert.True(tank.rigidbody.velocity.magnitude < 0.1f);

        var high = Target(0, 0, WorldController.PlayerTargets);
        // The target is 40 ahead, 8 to the right and 40 up, about 44 degrees above the tank. After
        // 1.5 s the gun's yaw matches it to the degree, but its pitch stays at -20.
        high.transform.position = tank.transform.position + tank.transform.forward * 40 + tank.transform.right * 8 + Vector3.up * 40;
        Engine.Run(1.5f);
        var gun = tank.GetComponent<WeaponController>().CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.RotatePoint;
        var toHigh = high.center - gun.position;
        Assert.Equal(Mathf.Atan2(toHigh.x, toHigh.z) * Mathf.Rad2Deg, Yaw(gun), 0);
        Assert.Equal(-20, Utils.NormolizedAngle(gun.localEulerAngles).x, 1);

        var point = tank.transform.position - tank.transform.right * 30;
        // The point lies 30 units to the tank's left, about 90 degrees off its heading; within one
        // second that angle must shrink by more than 30.
        tank.GetComponent<TankPhysics>().MoveToPoint(2, point);
        float before = Vector3.Angle(tank.transform.forward, point - tank.transform.position);
        Engine.Run(1);
        Assert.True(Vector3.Angle(tank.transform.forward, point - tank.transform.position) < before - 30);

        var head = tank.transform.Find("Head");
        // A 1000-point hit kills the tank. Within half a second the head is thrown above local y
        // 2.5 and at least one wheel spring drops to 100.
        tank.Damage(1000, null, Weapon.WeaponType.None);
        Engine.Run(0.5f);
        Assert.False(tank.isActive);
        Assert.True(head.localPosition.y > 2.5f);
        Assert.Contains(wheels, w => w.suspensionSpring.spring == 100);
        // Init restores the head to (0, 2, 0) at once; the Rigidbody on the head and the wheel
        // springs of 35000 are back only after one frame.
        tank.Init(new PlayerParams(), new int[4], () => input, false, 1, 1);
        Assert.Equal(new Vector3(0, 2, 0), head.localPosition);
        Engine.Step();
        // Unity's overloaded == is used because a destroyed component compares equal to null only
        // through that operator.
        Assert.True(head.GetComponent<Rigidbody>() == null);
        Assert.All(wheels, w => Assert.Equal(35000, w.suspensionSpring.spring));
    }

    /// <summary>
    /// TankID 2 marks the walker; with input (0.5, 1) for one second it is expected to cover 9 to
    /// 11 units and turn 30 to 50 degrees.
    /// </summary>
    [Fact]
    public void WalkerStepsByMovePositionTurnsAndFeedsItsLegs()
    {
        var walker = Tank("TankWalker", Vector3.zero, Faction.Friend);
        walker.Init(new PlayerParams { TankID = 2 }, new int[4], () => new Vector2(0.5f, 1), false, 1, 1);
        Engine.Run(1);

        Assert.InRange(walker.transform.position.magnitude, 9, 11);
        // The walker keeps to the ground plane and its Rigidbody velocity stays zero, so its
        // motion comes from position updates rather than physics velocity.
        Assert.Equal(0, walker.transform.position.y, 3);
        Assert.InRange(Yaw(walker.transform), 30, 50);
        Assert.Equal(Vector3.zero, walker.rigidbody.velocity);
        var legs = walker.GetComponentInChildren<Animator>();
        // The leg Animator's Vertical and Horizontal floats mirror the input's y and x.
        Assert.Equal((1f, 0.5f), (legs.GetFloat("Vertical"), legs.GetFloat("Horizontal")));
    }

    /// <summary>
    /// Builds four tanks, each of the two kinds missing either its special gun or its machine gun,
    /// placed 50 units apart on x.
    /// </summary>
    [Fact]
    public void TankWithoutOneOfItsGunsStillStartsAndDrives()
    {
        var tanks = new List<TankController>();
        foreach (var (prefab, id) in new[] { ("TankTracked", 0), ("TankWalker", 2) })
            foreach (var place in new[] { Weapon.WeaponPlace.SpecialGun, Weapon.WeaponPlace.Machinegun })
            {
                var tank = Tank(prefab, new Vector3(tanks.Count * 50, 0, 0), Faction.Friend);
                // The gun is removed before Init, so Init and the first frames run with that
                // weapon place absent.
                tank.GetComponent<WeaponController>().CurrentWeapons.Remove(place);
                tank.Init(new PlayerParams { TankID = id }, new int[4], () => new Vector2(0, 1), false, 1, 1);
                tanks.Add(tank);
            }
        Engine.Run(1);
        Assert.All(tanks, t => Assert.True(t.transform.position.z > 1));
    }

    /// <summary>
    /// The aim point sits at (0, 1, 0) facing +z. Near is about 5.0 degrees off that axis at 40
    /// units, far about 4.95 degrees at 150, and dead about 1.4 degrees but destroyed.
    /// </summary>
    [Fact]
    public void AutoAimPicksTheNearerTargetInTheConeAndReplacesALostOne()
    {
        var aim = new GameObject("aim").transform;
        aim.position = new Vector3(0, 1, 0);
        var targets = WorldController.PlayerTargets;
        var near = Target(3.5f, 40, targets);
        var far = Target(-13, 150, targets);
        var dead = Target(1.5f, 60, targets);
        dead.Damage(1000, null, Weapon.WeaponType.None);

        // The static lookup returns near; passed near as the target to skip, it returns far.
        Assert.Equal(near, AutoTargetController.GetTarget(aim, targets, 1000));
        Assert.Equal(far, AutoTargetController.GetTarget(aim, targets, 1000, near));

        var wall = new GameObject("wall", typeof(BoxCollider));
        // The wall crosses the line from the aim point to far: at z = 140 that line is at x ≈
        // -12.1, inside the wall's x span of -14.5 to -10.5.
        wall.transform.position = new Vector3(-12.5f, 1, 140);
        wall.transform.localScale = new Vector3(4, 4, 1);
        var first = Target(0.5f, 100, targets);
        var second = Target(-4, 300, targets);
        var auto = new GameObject("player", typeof(AutoTargetController)).GetComponent<AutoTargetController>();
        auto.SetTargettingTransform(aim, 500);
        auto.CheckPlayerTarget(true);
        Assert.Equal(first, auto.PlayerCurrentTarget);
        // NearTargets keeps the list order with the dead target left out; VisibleTargets also
        // drops far, which is behind the wall.
        Assert.Equal(new[] { near, far, first, second }, auto.NearTargets);
        Assert.Equal(new[] { near, first, second }, auto.VisibleTargets);

        first.Damage(1000, null, Weapon.WeaponType.None);
        auto.CheckPlayerTarget(false);
        // When first dies, the next check switches to second, not to the nearer target near.
        Assert.Equal(second, auto.PlayerCurrentTarget);

        var enemySide = Target(-50, 0, WorldController.EnemyTargets);
        var nearCollider = near.GetComponent<Collider>();
        // Near sits in PlayerTargets and is found from its collider with Faction.Friend but not
        // with the default. The target in EnemyTargets behaves the other way round.
        Assert.Equal(near, AutoTargetController.GetTarget(nearCollider, Faction.Friend));
        Assert.Null(AutoTargetController.GetTarget(nearCollider));
        Assert.Equal(enemySide, AutoTargetController.GetTarget(enemySide.GetComponent<Collider>()));
        Assert.Null(AutoTargetController.GetTarget(enemySide.GetComponent<Collider>(), Faction.Friend));
    }

    /// <summary>
    /// One bot at the origin faces the player 50 units away and a tank hidden behind a wall. A weak
    /// bot 300 units from the player is locked to stay.
    /// </summary>
    [Fact]
    public void BotWaitsFindsAimsDrivesFiresAndHoldsALockedMind()
    {
        var player = Tank("TankTracked", new Vector3(30, 0, 40), Faction.Friend);
        player.Init(new PlayerParams(), new int[4], () => Vector2.zero, false, 1, 1);
        // So large that a shell hurts too little for the bot to count it a hit.
        player.MaxHealth = 100000;
        var hidden = Tank("TankTracked", new Vector3(-20, 0, 0), Faction.Friend);
        hidden.Init(new PlayerParams(), new int[4], () => Vector2.zero, false, 1, 1);
        var wall = new GameObject("wall", typeof(BoxCollider));
        wall.transform.position = new Vector3(-10, 2, 0);
        wall.transform.localScale = new Vector3(1, 6, 10);
        // The bots' faction is Enemy, and their prey is listed in EnemyTargets.
        WorldController.EnemyTargets.AddRange(new MapActiveObject[] { player, hidden });
        TankDuelist Bot(Vector3 position, float difficulty)
        {
            var tank = Tank("TankTracked", position, Faction.Enemy);
            var duelist = tank.gameObject.AddComponent<TankDuelist>();
            duelist.Init(new PlayerParams { Name = "bot" }, new int[4], difficulty, _navigation, true);
            WorldController.PlayerTargets.Add(tank);
            WorldController.TankDuelistMapActiveList.Add(tank);
            return duelist;
        }
        var bot = Bot(Vector3.zero, 1);
        // On the bots' side, so the bot's turret leaves it alone.
        Target(25, 20, WorldController.PlayerTargets);
        // Out of the shooting range, this one only aims.
        var weak = Bot(new Vector3(30, 0, 340), 0);
        weak.LockMind(TankDuelist.DuelistBehavior.Stay, false);
        _world.StartLevel();
        var aim = bot.GetComponent<TankController>().TargettingTransform;
        // Distance from the player's centre to the ray along a bot's aim: the cross product of a
        // unit forward vector with the offset has that length.
        float Miss(TankDuelist d)
        {
            var t = d.GetComponent<TankController>().TargettingTransform;
            return Vector3.Cross(t.forward, player.center - t.position).magnitude;
        }

        // For the first 0.9 s the bot neither moves nor turns from +z.
        Engine.Run(0.9f);
        Assert.Equal(Vector3.zero, bot.transform.position);
        Assert.True(Vector3.Angle(aim.forward, Vector3.forward) < 1);

        var drops = new List<(float time, float hitPoints)>();
        float health = player.health, missBot = 0, missWeak = 0;
        // By frame 55 the bot must aim at the player within one degree, despite the nearer hidden
        // tank. After that, misses are summed every 25th frame: 12 samples, frames 75 to 350.
        for (int frame = 0; frame < 355; frame++)
        {
            if (frame == 55)
            {
                Assert.True(Vector3.Angle(aim.forward, player.center - aim.position) < 1);
                WorldController.EnemyTargets.Remove(hidden);
            }
            Engine.Step();
            if (player.health < health)
                drops.Add((Time.time, (health - player.health) * player.MaxHealth));
            health = player.health;
            if (frame > 55 && frame % 25 == 0)
                (missBot, missWeak) = (missBot + Miss(bot), missWeak + Miss(weak));
        }
        Assert.True(missWeak > 20 * missBot);
        Assert.True((bot.transform.position - Vector3.zero).magnitude > 5);
        // The first hit costs 30 points. The first drop under 10 points costs 3 and comes 2.9 to
        // 3.1 s after it.
        Assert.Equal(30, drops[0].hitPoints, 0);
        var firstBurst = drops.First(d => d.hitPoints < 10);
        Assert.Equal(3, firstBurst.hitPoints, 0);
        Assert.InRange(firstBurst.time - drops[0].time, 2.9f, 3.1f);
        Assert.Equal(new Vector3(30, 0, 340), weak.transform.position);

        // A locked SnipeShooting mind keeps the bot within 0.5 units and without firing for 3 s;
        // after UnLockMind the player loses health again.
        bot.LockMind(TankDuelist.DuelistBehavior.SnipeShooting, true);
        Engine.Run(1);
        var held = (bot.transform.position, player.health);
        Engine.Run(3);
        Assert.True((bot.transform.position - held.position).magnitude < 0.5f);
        Assert.Equal(held.health, player.health);
        bot.UnLockMind();
        Engine.Run(3);
        Assert.True(player.health < held.health);

        var hull = bot.GetComponent<TankController>();
        // A 300-point cannon hit from the player makes the bot leave sniper state and move more
        // than 10 units farther away within 5 s.
        hull.Damage(300, player, Weapon.WeaponType.Cannon);
        float distance = (bot.transform.position - player.transform.position).magnitude;
        Engine.Run(5);
        Assert.False(bot.GetComponent<WeaponController>().SniperState);
        Assert.True((bot.transform.position - player.transform.position).magnitude > distance + 10);
    }
}
