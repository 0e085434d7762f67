using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports how fast the device draws the battle.
/// </summary>
public class DeviceReproter : MonoBehaviour
{
    private static DeviceReproter instance;

    public static DeviceReproter GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("DeviceReproter").AddComponent<DeviceReproter>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    /// <summary>
    /// Counts the frames drawn over duration seconds, starting delay seconds from now.
    /// </summary>
    public void RecordFramerate(float delay, float duration)
    {
        StartCoroutine(Record(delay, duration));
    }

    private IEnumerator Record(float delay, float duration)
    {
        yield return new WaitForSecondsRealtime(delay);
        int frames = Time.frameCount;
        yield return new WaitForSecondsRealtime(duration);
        Amplitude.Instance.logEvent("device_framerate", new Dictionary<string, object> { { "fps", (Time.frameCount - frames) / duration } });
    }
}
