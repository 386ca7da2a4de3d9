/// <summary>
/// The two resource kinds, with Food as the zero default.
/// </summary>
public enum ResourceTypes
{
    Food,
    Gold
}
