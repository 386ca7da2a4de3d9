/// <summary>
/// Factions, with None at zero as the default for unset values.
/// </summary>
public enum Faction
{
    None,
    Insectoid,
    Lizardmen,
    Chalatoi,
    Infected
}
