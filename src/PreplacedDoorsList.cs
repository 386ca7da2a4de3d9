/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class PreplacedDoorsList : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
