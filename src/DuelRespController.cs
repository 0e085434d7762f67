using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Brings destroyed duelists back, each at a random spawn point after its delay.
/// </summary>
public class DuelRespController : MonoBehaviour
{
    public Transform[] RespPoints;

    public void Resp(DestroybleObject target, float delay, Action onRespawned = null)
    {
        StartCoroutine(Respawn(target.GetComponent<TankController>(), delay, onRespawned));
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
