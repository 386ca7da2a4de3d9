/// <summary>
/// Water quality levels: Low at zero, then Medium and High.
/// </summary>
public enum WaterQuality
{
    Low = 0,
    Medium,
    High
}
