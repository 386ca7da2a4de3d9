/// <summary>
/// How a clip is meant to repeat: once, looped, or looped from a random start.
/// </summary>
public enum AnimationStates
{
    Once,
    Loop,
    LoopRandom
}
