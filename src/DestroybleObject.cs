using UnityEngine;

public class DestroybleObject : MonoBehaviour
{
    public enum ObjectType
    {
        CurrentPlayer,
        Vechicle,
        Building,
        Tree
    }

    public enum Faction
    {
        None,
        Friend,
        Enemy
    }

    public ObjectType Type;
    public Faction faction;
}
