using UnityEngine;

/// <summary>
/// Technology upgrades arrive after a delivery time; nothing in the game orders one yet, so there is
/// nothing to hand over.
/// </summary>
public class TechnoWindow : MonoBehaviour
{
    public static void CheckDelivery()
    {
    }
}
