/// <summary>
/// The three states a button can be in, Normal first.
/// </summary>
public enum ButtonState
{
    Normal,
    Hover,
    Pressed
}
