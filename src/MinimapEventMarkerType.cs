/// <summary>
/// Kinds of minimap event marker: a battle or a move.
/// </summary>
public enum MinimapEventMarkerType
{
    Battle,
    Move
}
