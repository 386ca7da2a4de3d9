/*
 * Fires the assigned EventBase, optionally after startDelay seconds when played, while
 * ApplyEffects fires it at once without the delay. A missing event is logged instead of fired, and
 * GetEventBase exposes the assignment to other code.
 */
using System.Collections;
using UnityEngine;

public class KFEvent : CutsceneKeyframe
{
    [SerializeField]
    private EventBase eventToFire = null;

    [SerializeField]
    private float startDelay = 0.0f;

    public EventBase GetEventBase
    {
        get { return eventToFire; }
    }

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        // Only positive delays wait; zero or negative values fire in the same frame.
        if (startDelay > 0.0f)
        {
            yield return new WaitForSeconds(startDelay);
        }

        if (eventToFire != null)
        {
            eventToFire.FireEvent();
        }
        else
        {
            Debug.Log("eventToFire is null");
        }

        IsPlaying = false;
        yield return null;
    }

    public override void ApplyEffects()
    {
        Debug.Log("Firing event from KFEvent ApplyEffects");

        if (eventToFire != null)
        {
            eventToFire.FireEvent();
        }
        else
        {
            Debug.Log("eventToFire is null");
        }
    }
}
