/*
 * Checks conditions each frame and, once all of them pass, schedules DoFire by name after
 * EventTime seconds. It re-arms after multipleFiresDelay when multipleFires is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TimedEventTriggerer : MonoBehaviour {

	public List<EventConditionBase> conditions;
	public float timeBetweentriggers = 30f;

	public EventBase fireThis;
	bool eventFired = false;
    public bool multipleFires = false;
    public float multipleFiresDelay = 2f;
    public float EventTime=0;
    private float nextMultipleFiresTime;
  

    void Update()
	{
        // Re-arms once multipleFiresDelay has passed since the last firing.
        if(multipleFires && Time.time > nextMultipleFiresTime)
        {
            eventFired = false;
        }


        if (eventFired)
			return;


		bool done = true;
		// An empty condition list counts as passed.
		foreach (EventConditionBase eCondi in conditions)
		{
			if (!eCondi.IsOk())
			{
				done = false;
				break;
			}
		}
		if (done)
		{
			Debug.Log("Firing");
			Invoke("DoFire",EventTime);
			eventFired = true;
            nextMultipleFiresTime = Time.time + multipleFiresDelay;
		}

	}
	
	/// <summary>
	/// As an iterator, DoFire yields a wait of timeBetweentriggers seconds before calling
	/// FireEvent.
	/// </summary>
	IEnumerator DoFire()
	{
		yield return new WaitForSeconds (timeBetweentriggers);

        fireThis.FireEvent();
	}
	
	
	
}
