/*
 * Per-sprite data; UV1 to UV4 become corner UVs in MeshCalculation.
 */
using UnityEngine;

public class SpriteInfo
{
    public float xAdvance;
    public Vector3 offSet;
    public Vector3 size; 
    public Vector2 UV1 = Vector2.zero, UV2 = Vector2.zero, UV3 = Vector2.zero, UV4 = Vector2.zero;
}
