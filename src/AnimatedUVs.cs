/*
 * Scrolls the named texture on the renderer's material at materialIndex by adding uvAnimationRate
 * per second to an accumulated offset each LateUpdate.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
    public int materialIndex;
    public Material material;
	Vector2 uvOffset = Vector2.zero;
    void Start()
    {
        material = GetComponent<Renderer>().materials[materialIndex];
    }
    void LateUpdate() 
	{
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		material.SetTextureOffset ( textureName, uvOffset );
	}
}
