/*
 * Serializable data for one decal: name, ID, texture, price, unlock requirement and whether it
 * goes on the head or the side.
 */
using System;
using UnityEngine;

[Serializable]
public class Decal
{
    public string Name;
    public int ID;
    public Texture Texture;
    public Price Price;
    public RequirementType Requirement;

    public DecalPlace Place;

    public enum DecalPlace
    {
        Head,
        Side
    }
}
