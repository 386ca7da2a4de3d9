/*
 * Fires every event in fireThese after a delay once all conditions pass. With multipleFires it
 * re-arms after multipleFiresDelay measured from the last firing, otherwise it fires only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiEventTriggerer : MonoBehaviour {

	public List<EventConditionBase> conditions;
	public string whatDoesThisDo = "";

	public List<EventBase> fireThese;
	bool eventFired = false;
    public bool multipleFires = false;

    /// <summary>
    /// Delay between multiple fires of the event
    /// </summary>
    public float multipleFiresDelay = 2f;
    public float EventTime=0;

    private float nextMultipleFiresTime;

    private int Event_Number;
	void Start()
	{
		Event_Number = 0;
	}

	void Update()
	{
        if (multipleFires && Time.time > nextMultipleFiresTime)
        {
            eventFired = false;
        }


        if (eventFired)
			return;

		bool done = true;
		// Unlike EventTriggerer, there is no null check here; an empty list counts as passed.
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
			// DoFire runs EventTime seconds later, and eventFired stops another schedule in the
			// meantime.
			Invoke("DoFire",EventTime);
			eventFired = true;
            nextMultipleFiresTime = Time.time + multipleFiresDelay;
		}

	}

	void DoFire()
	{
		// Events fire in list order.
		foreach (EventBase fT in fireThese)
		{
			fT.FireEvent();
		}
	}



}
