using UnityEngine;

public class ExplosionController : MonoBehaviour
{
    public void Load()
    {
    }

    public static void Hide()
    {
    }
}
