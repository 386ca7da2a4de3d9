/// <summary>
/// Objective kinds start at one, so zero matches neither main nor side.
/// </summary>
public enum ObjectiveType
{
    main = 1,
    side = 2
}
