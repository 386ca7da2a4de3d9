/// <summary>
/// WaitingToStart is 0, the value every AI task starts with, so its parent calls StartTask first.
/// </summary>
public enum AITaskStatusEnum
{
    WaitingToStart,
    Running,
    Done,
    Frozen
}
