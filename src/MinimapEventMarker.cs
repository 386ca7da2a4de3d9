/*
 * Holds one minimap event's data as mutable fields; sprite starts at 9.
 */
using UnityEngine;

public class MinimapEventMarker
{
    public MinimapEventMarkerType type;
    public Vector2 position;
    public float time;
    public bool reverse;
    public int sprite = 9; 
}
