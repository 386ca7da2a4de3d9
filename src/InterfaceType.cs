/// <summary>
/// Interface element kinds; the zero default is One, not None.
/// </summary>
public enum InterfaceType
{
    One,
    Group,
    Text,
    None,
    Button,
    Split
}
