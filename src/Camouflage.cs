/*
 * Serializable data for one camouflage: name, ID, texture, price and unlock requirement.
 */
using System;
using UnityEngine;

[Serializable]
public class Camouflage
{
    public string Name;
    public int ID;
    public Texture Texture;
    public Price Price;
    public RequirementType Requirement;
}
