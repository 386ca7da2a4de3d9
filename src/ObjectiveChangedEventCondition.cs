/// <summary>
/// Latches true once LevelObjectives reports a change whose previous objective was
/// objectiveToFinish. It subscribes in Start, so any changes made before then are not seen.
/// </summary>
public class ObjectiveChangedEventCondition : EventConditionBase
{
    public Objective objectiveToFinish;

    private bool ok;

    private void Start()
    {
        LevelObjectives.Instance.LevelObjectiveChanged += new LevelObjectives.LevelObjectiveChangedHandler(this.LevelObjectiveChanged);
    }

    private void LevelObjectiveChanged(Objective lastObjective, Objective newObjective)
    {
        if (lastObjective == this.objectiveToFinish)
        {
            this.ok = true;
        }
    }

    public override bool IsOk()
    {
        return this.ok;
    }
}
