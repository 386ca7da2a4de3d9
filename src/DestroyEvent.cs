/*
 * Destroys the GameObject this event sits on, which removes the event itself too.
 */
using UnityEngine;

public class DestroyEvent : EventBase
{
    public override void FireEvent()
    {
        Debug.Log("Tuhotaan objekti");
        Destroy(gameObject);
    }
}
