/// <summary>
/// Selects one of the three axes, X, Y or Z, to turn around.
/// </summary>
public enum TurnAxels
{
    X,
    Y,
    Z
}
