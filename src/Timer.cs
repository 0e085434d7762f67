/*
 * Every countdown runs as its own coroutine on one host object created on first use and kept
 * across scenes, so several can run at once.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Countdowns run on one kept object; the tick callback gets the time left each frame.
/// </summary>
public class Timer : MonoBehaviour
{
    private static Timer instance;

    public static void StartTimer(float time, Action onComplete = null, bool ignoreTimeScale = false, Action<float> onTick = null)
    {
        if (instance == null)
        {
            instance = new GameObject("Timer").AddComponent<Timer>();
            DontDestroyOnLoad(instance.gameObject);
        }
        // A time of 0 or less runs onComplete at once, inside StartTimer.
        instance.StartCoroutine(instance.Run(time, onComplete, ignoreTimeScale, onTick));
    }

    public static void StopAll()
    {
        // Stopped countdowns never call onComplete.
        if (instance != null)
            instance.StopAllCoroutines();
    }

    private IEnumerator Run(float time, Action onComplete, bool ignoreTimeScale, Action<float> onTick)
    {
        while (time > 0)
        {
            onTick?.Invoke(time);
            yield return null;
            // While PauseWindow holds timeScale at 0, only countdowns with ignoreTimeScale keep
            // going.
            time -= ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        onComplete?.Invoke();
    }
}
