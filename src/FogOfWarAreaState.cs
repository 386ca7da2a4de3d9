/// <summary>
/// Area visibility levels, from Black through Grey to Transparent.
/// </summary>
public enum FogOfWarAreaState
{
    Black,
    Grey,
    Transparent
}
