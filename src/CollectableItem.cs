using UnityEngine;

/// <summary>
/// A pickup lying on the map. While shown it is in CollectableItemsController.ActiveItems; the first live tank that
/// comes within PickDistance takes it.
/// </summary>
public class CollectableItem : MonoBehaviour
{
    public enum CollectableType
    {
        Health
    }

    public CollectableType Type;
    public float PickDistance = 3;
    public float HealthBonus = 0.3f;

    private void OnEnable()
    {
        CollectableItemsController.ActiveItems.Add(this);
    }

    private void OnDisable()
    {
        CollectableItemsController.ActiveItems.Remove(this);
    }

    private void FixedUpdate()
    {
        foreach (TankController tank in FindObjectsOfType<TankController>())
        {
            if (tank.isActive && (tank.transform.position - transform.position).magnitude < PickDistance)
            {
                tank.Heal(HealthBonus);
                gameObject.SetActive(false);
                return;
            }
        }
    }
}
