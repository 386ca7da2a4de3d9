/*
 * Watches this object's yaw and is met once that yaw has stayed in range for longer than
 * timeToWait seconds. The range runs from 0.5 degrees below targetAngle to 0.49 above it; Unity
 * reports the yaw from 0 to 360.
 */
using UnityEngine;

public class GearEventCondition : EventConditionBase
{
    public float targetAngle;

    public float theCurrentAngle;

    private float timeMargin;

    private float upTolerance = 0.49f;

    private float downTolerance = 0.5f;

    private float timeToWait = 1f;

    private bool rightOn;

    private bool rightJustNow;

    private void Start()
    {
    }

    private void Update()
    {
        this.theCurrentAngle = base.transform.rotation.eulerAngles.y;
        if (!this.rightJustNow)
        {
            // While the yaw is out of range, the deadline keeps moving forward, so it freezes when
            // the angle first enters range. For example, with a target of 90 and entry at time 10,
            // rightOn becomes true after time 11; leaving the range resets both flags.
            this.timeMargin = Time.time + this.timeToWait;
        }
        if (this.theCurrentAngle <= this.targetAngle + this.upTolerance && this.theCurrentAngle >= this.targetAngle - this.downTolerance)
        {
            this.rightJustNow = true;
            if (Time.time > this.timeMargin)
            {
                this.rightOn = true;
            }
        }
        else
        {
            this.rightOn = false;
            this.rightJustNow = false;
        }
    }

    public override bool IsOk()
    {
        return this.rightOn;
    }
}
