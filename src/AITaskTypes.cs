/// <summary>
/// Kind of an AI task, read by CampaignAI to draw its guides. MoveTask is also what a wrapper with
/// no task reports.
/// </summary>
public enum AITaskTypes
{
    MoveTask,
    AttackTask
}
