/// <summary>
/// Three resize modes: by screen, by object or by resolution.
/// </summary>
public enum ResizeType
{
    Screen,
    Object,
    Resolution
}
