/*
 * A ScriptableObject asset holding one string field named Key.
 */
using UnityEngine;

public class SecurityKey : ScriptableObject
{
    public string Key;
}
