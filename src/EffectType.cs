/// <summary>
/// Effect kinds start at one, so the zero default matches none.
/// </summary>
public enum EffectType
{
    poison = 1,
    armorAcid,
    maim
}
