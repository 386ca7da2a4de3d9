using UnityEngine;

/// <summary>
/// Simple spiral / rotate script.
/// </summary>
public class Spiral : MonoBehaviour
{

    /// <summary>
    /// Spiral speed.
    /// </summary>
    public float speed = 100.0f;

	void Update () {
        // speed is in degrees per second around local Z.
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
	}
}
