/*
 * Component that checks a list of conditions every frame. When all hold, and an empty list counts
 * as holding, it schedules DoFire after EventTime seconds. With multipleFires it re-arms
 * multipleFiresDelay seconds after the conditions were met; otherwise it fires once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIEventTrigger : MonoBehaviour
{
    public List<CampaignAIConditionBase> conditions;

    public AITaskBase fireThis;

    private bool eventFired = false;
    public bool multipleFires = false;
    public float multipleFiresDelay = 2f;
    public float EventTime = 0;

    private float nextMultipleFiresTime = 0;

    // Update is called once per frame
    void Update()
    {
        if (multipleFires)
        {
            if (Time.time > nextMultipleFiresTime)
            {
                eventFired = false;
            }
        }
        if (eventFired)
        {
            return;
        }
        bool done = true;
        foreach (CampaignAIConditionBase condition in conditions)
        {
            if (!condition.IsOk())
            {
                done = false;
                break;
            }
        }
        if (done)
        {
            Debug.Log("Firing");
            eventFired = true;
            // Invoke looks DoFire up by its name string.
            Invoke("DoFire", EventTime);
            nextMultipleFiresTime = Time.time + multipleFiresDelay;
        }
    }

    void DoFire()
    {

    }
}
