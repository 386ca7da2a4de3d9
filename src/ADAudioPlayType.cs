/// <summary>
/// Which clip of a type list AudioDatabase.PlayAudio plays: a random one, the first, the last, or
/// the one at specificAudio. Random is 0, so a new AudioPlayer plays random clips.
/// </summary>
public enum ADAudioPlayType
{
    Random,
    First,
    Last,
    Specific
}
