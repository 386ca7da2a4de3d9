/// <summary>
/// Names the per-character fields of a font record, from id to advance.
/// </summary>
public enum FontVariable
{
    CharId,
    X,
    Y,
    Width,
    Height,
    XOffset,
    YOffset,
    xAdvance
}
