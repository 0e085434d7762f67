using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the blasts: each comes from a pool under this object and shows where it goes off for Life seconds.
/// </summary>
public class ExplosionController : MonoBehaviour
{
    private static ExplosionController _instantiate;

    public int PoolSize = 10;
    public float Life = 2;

    private readonly List<GameObject> _blasts = new List<GameObject>();

    public void Load()
    {
        _instantiate = this;
        for (int i = 0; i < PoolSize; i++)
        {
            var blast = new GameObject("Blast");
            blast.transform.SetParent(transform, false);
            blast.SetActive(false);
            _blasts.Add(blast);
        }
    }

    public static void Explosion(Vector3 position)
    {
        // When every blast is showing, the explosion is not shown.
        GameObject blast = _instantiate._blasts.Find(b => !b.activeSelf);
        if (blast == null)
            return;
        blast.transform.position = position;
        blast.SetActive(true);
        // The fade waits in scaled time, so a paused game keeps the blast showing.
        _instantiate.StartCoroutine(_instantiate.Fade(blast));
    }

    private IEnumerator Fade(GameObject blast)
    {
        yield return new WaitForSeconds(Life);
        blast.SetActive(false);
    }

    public static void Hide()
    {
        if (_instantiate == null)
            return;
        // Stopping the fades first keeps an old fade from switching off a blast reused later.
        _instantiate.StopAllCoroutines();
        _instantiate._blasts.ForEach(b => b.SetActive(false));
    }
}
