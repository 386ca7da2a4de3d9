/*
 * Fires one event after a delay once every condition in the list passes. With multipleFires set it
 * can fire again after multipleFiresDelay, otherwise only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventTriggerer : MonoBehaviour {
	
	public List<EventConditionBase> conditions;
	public string whatDoesThisDo = "";

	public EventBase fireThis;
	bool eventFired = false;
    public bool multipleFires = false;
    public float multipleFiresDelay = 2f;
    public float EventTime=0;
    private float nextMultipleFiresTime;
    void Start()
	{
    }

    void Update()
	{
        // Re-arms the trigger once the delay has passed since the last firing. With the default
        // delay of 2, a firing at time 10 allows another check after time 12.
        if(multipleFires && Time.time > nextMultipleFiresTime)
        {
            eventFired = false;
        }

        if (eventFired)
			return;

		bool done = true;
		// A null entry logs an error and blocks firing, and an empty list counts as passed, so the
		// event fires on the first frame.
		foreach (EventConditionBase condition in conditions)
		{			
			if (condition == null)
			{
				Debug.Log("Error: missing EventConditionBase in " + name);
				done = false;
				break;
			}

			if (!condition.IsOk())
			{
				done = false;
				break;
			}
		}
		if (done)
		{
			Debug.Log("Firing " + fireThis.name);
			// Schedules DoFire after EventTime seconds, and the latch below stops a second
			// schedule while this one waits.
			Invoke("DoFire",EventTime);
			eventFired = true;
            nextMultipleFiresTime = Time.time + multipleFiresDelay;
		}

	}

	void DoFire()
	{
		fireThis.FireEvent();
	}



}
