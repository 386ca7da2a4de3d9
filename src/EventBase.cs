/*
 * Base for scene events; each subclass performs its action in FireEvent.
 */
using UnityEngine;

public abstract class EventBase : MonoBehaviour
{
    public abstract void FireEvent();
}
