using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Works only with boxcolliders, triggers event when unit goes to the collider
/// </summary>
public class TriggerEvents : MonoBehaviour
{
    public List<EventBase> events = new List<EventBase>();

    void Start()
    {
        // Turns on the box collider so entering units are detected.
        if(GetComponent<BoxCollider>() != null)
        {
            GetComponent<BoxCollider>().enabled = true;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// If a unit enters the collider this gets the event from script EventBase
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // Only objects on the Unit layer fire the events.
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            foreach (var e in events)
            {
                e.FireEvent();
            }
            // Deactivating makes the trigger fire once.
            gameObject.SetActive(false);
        }
    }

}
