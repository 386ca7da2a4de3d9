using UnityEngine;

/// <summary>
/// Pauses the game by setting the time scale to zero on Awake.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    void Awake()
    {
        // Time.deltaTime becomes zero, so anything scaled by it stops until the time scale is
        // restored.
        Time.timeScale = 0f;
    }
}
