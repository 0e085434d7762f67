using UnityEngine;

public class BulletController : MonoBehaviour
{
    public void Load()
    {
    }

    public static void Hide()
    {
    }
}
