/*
 * Serializable record of one zooid's id, type, position, angle and integer neighbor list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct BlueprintEntry
{
    public string id;
    public ZooidType type;
    public Vector3 position;
    public float angle;        
    public List<int> neighbors; 
}
