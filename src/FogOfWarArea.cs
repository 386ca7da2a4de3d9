/*
 * Holds an area's black and grey minimap textures and its fog state.
 */
using UnityEngine;

public class FogOfWarArea : MonoBehaviour
{
    public Texture2D minimapBlackArea;
    public Texture2D minimapGreyArea;
    public FogOfWarAreaState state;
    
}
