/// <summary>
/// Story achievements, in the order the story reaches them.
/// </summary>
public enum AchiToUnlock
{
    Orb,
    Artifact,
    SunkenCity,
    Avatar,
    Ship,
    Sun
}
