using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pickups: a pool under this object; a destroyed tank drops a health pickup where it stood.
/// </summary>
public class CollectableItemsController : MonoBehaviour
{
    private static CollectableItemsController _instantiate;

    public static List<CollectableItem> ActiveItems = new List<CollectableItem>();

    public int PoolSize = 10;

    private readonly List<CollectableItem> _items = new List<CollectableItem>();

    public void Load()
    {
        // Drop reads the pool through this, so Load must run first.
        _instantiate = this;
        for (int i = 0; i < PoolSize; i++)
        {
            var item = new GameObject("Item");
            item.transform.SetParent(transform, false);
            item.SetActive(false);
            _items.Add(item.AddComponent<CollectableItem>());
        }
    }

    public static void Drop(Vector3 position)
    {
        // When every pooled item is out, the drop is lost.
        CollectableItem item = _instantiate._items.Find(i => !i.gameObject.activeSelf);
        if (item == null)
            return;
        // The type is set on every reuse; each drop is a health pickup.
        item.Type = CollectableItem.CollectableType.Health;
        item.transform.position = position;
        item.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        if (_instantiate != null)
            _instantiate._items.ForEach(i => i.gameObject.SetActive(false));
    }
}
