using UnityEngine;

public class CollectableItemsController : MonoBehaviour
{
    public void Load()
    {
    }

    public static void Hide()
    {
    }
}
