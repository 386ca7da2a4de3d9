/*
 * EventTrigger sets its Events bits in the shared static EventsTriggered mask while a collider
 * stays inside its trigger. When CompareConditions is on, it does this only if all Conditions bits
 * are already set. With RequirePresence, Update clears those bits once five seconds pass without a
 * stay callback.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
public class EventTrigger : MonoBehaviour
{
	public static EventPossibilities EventsTriggered;
	
	[SerializeField][EnumFlags]
	private EventPossibilities Events;
	
	[SerializeField][EnumFlags]
	private EventPossibilities Conditions;
	
	public bool CompareConditions;
	public bool RequirePresence;
	
	[HideInInspector]
	public float timer;
	
	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (RequirePresence)
		{
			if (timer < Time.time)
			{
				Debug.Log("Osuma");
				EventsTriggered &= ~Events;
			}
		}
	}
	
	private void OnTriggerStay()
	{
		timer = Time.time + 5;
		if (CompareConditions)
		{
			// Every Conditions bit must be set: with Conditions = A|B and only A triggered, the
			// test fails. An empty Conditions mask always passes.
			if ((EventsTriggered & Conditions) == Conditions)
			{
				EventsTriggered = EventsTriggered | Events;
			}
		} else {
			EventsTriggered = EventsTriggered | Events;
		}
	}
}
