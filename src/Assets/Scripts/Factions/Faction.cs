/*
 * Asset that holds the list of siphonophores belonging to one faction.
 */
using System.Collections.Generic;
using UnityEngine;

public class Faction : ScriptableObject
{
    public List<Siphonophore> members = new List<Siphonophore>();
}
