using UnityEngine;

public class OrbHover : MonoBehaviour {

    // Update is called once per frame
    void Update () {
        // Pitches the orb around its local left axis and yaws it around world up, 10 degrees per
        // second each.
        transform.Rotate(Vector3.left * 10.0f * Time.deltaTime);
        transform.Rotate(Vector3.up * 10.0f * Time.deltaTime, Space.World);
    }
}
