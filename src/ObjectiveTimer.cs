/*
 * After FireEvent, counts time down every frame and writes the remaining minutes and seconds into
 * the description of the objective at ObjectiveTextToChange.
 */
using UnityEngine;

public class ObjectiveTimer : EventBase {
	public LevelObjectives objectives;
	public float time=600;
	public string ObjectiveText;
	float starttime;
	int minutes;
	int seconds;
	bool triggered=false;
	public int ObjectiveTextToChange;
	void start()
	{
	}

	void Update()
	{
		// Before the trigger, starttime tracks the current time, so the first countdown step
		// covers only one frame.
		if (triggered == false) {
			starttime = Time.time;
		} else {
			time = time - (Time.time - starttime);
			starttime = Time.time;
			// Starting from 600, after 15.5 seconds time is 584.5, which gives 9 minutes and 44
			// seconds, written as 9:44 with no zero padding.
			minutes=(int)(time/60);

			if(time>0)
				seconds=(int)(time-(minutes*60));
			else
				seconds = 0;
			objectives.objectives[ObjectiveTextToChange].description=ObjectiveText+" "+minutes+":"+seconds;


		}
	}

	public override void FireEvent()
	{
		triggered = true;
	}

}
