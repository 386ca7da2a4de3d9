using UnityEngine;

/// <summary>
/// Put this script on a gameobject in scene and this will stop units from walking over the object 
/// </summary>
public class StopUnits : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        // Checked because trigger callbacks still arrive while the script is disabled.
        if (!enabled)
        {
            return;
        }
        if (other.GetComponent<Unit>())
        {
            other.GetComponent<Unit>().Stop();
            other.GetComponent<Unit>().Deselect();
        }
    }
}
