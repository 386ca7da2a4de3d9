/*
 * Adds fixed amounts of food and minerals to the AI player on each FireEvent and tracks the totals
 * given. Status reports Running only once the tick interval set by the last FireEvent has passed.
 * It reports Done otherwise, or once both totals reach their caps unless unlimited is set.
 */
using UnityEngine;

[System.Serializable]
public class AIGenerateResourcesTask : AITaskBase
{
    public float minerals;
    public float food;
    public float generateResourcesTick;
    public bool unlimited;
    public float mineralsCap;
    public float foodCap;

    private float timeBeforeNextTick;

    private float gatheredMinerals;
    private float gatheredFood;

    public void Init(CampaignAI AI, float minerals, float food, float generateResourcesTick, bool unlimited = false, float mineralsCap = 100, float foodCap = 100)
    {
        this.AI = AI;
        this.minerals = minerals;
        this.food = food;
        this.generateResourcesTick = generateResourcesTick;
        this.unlimited = unlimited;
        this.mineralsCap = mineralsCap;
        this.foodCap = foodCap;

    }
    public override void StartTask()
    {
        status = AITaskStatusEnum.Running;
    }

    public override void FireEvent()
    {
        timeBeforeNextTick = Time.fixedTime + generateResourcesTick;
        gatheredFood += food;
        gatheredMinerals += minerals;
        AI.AIPlayer.food += food;
        AI.AIPlayer.minerals += minerals;
    }

    public override AITaskStatusEnum Status()
    {
        if (status != AITaskStatusEnum.WaitingToStart)
        {
            // Both totals must reach their caps. Example: caps of 100 with 10 of each per event
            // give Done after ten events.
            if (!unlimited && gatheredFood >= foodCap && gatheredMinerals >= mineralsCap)
            {
                status = AITaskStatusEnum.Done;
            }
            else if (timeBeforeNextTick < Time.fixedTime)
            {
                status = AITaskStatusEnum.Running;
            }
            else
            {
                status = AITaskStatusEnum.Done;
            }
        }
        return status;
    }
}
