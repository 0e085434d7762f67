using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings destroyed duelists back, each at a random spawn point after its delay.
/// </summary>
public class DuelRespController : MonoBehaviour
{
    public Transform[] RespPoints;

    private readonly Dictionary<TankController, Coroutine> _pending = new Dictionary<TankController, Coroutine>();

    /// <summary>
    /// A new respawn of a tank, such as a paid one, replaces the one still pending for it.
    /// </summary>
    public void Resp(DestroybleObject target, float delay, Action onRespawned = null)
    {
        TankController tank = target.GetComponent<TankController>();
        if (_pending.TryGetValue(tank, out Coroutine pending))
            StopCoroutine(pending);
        _pending[tank] = StartCoroutine(Respawn(tank, delay, onRespawned));
    }

    private IEnumerator Respawn(TankController tank, float delay, Action onRespawned)
    {
        yield return new WaitForSeconds(delay);
        Transform point = RespPoints[UnityEngine.Random.Range(0, RespPoints.Length)];
        tank.transform.position = point.position;
        tank.transform.rotation = point.rotation;
        tank.rigidbody.velocity = Vector3.zero;
        TankDuelist bot = tank.GetComponent<TankDuelist>();
        if (bot != null)
            bot.ReInit();
        else
            tank.Init(tank.PlayerParams, StaticData.Technologies[tank.PlayerParams.TankID], WorldController.FightUi.GetMove, false, 1, 1);
        onRespawned?.Invoke();
    }
}
