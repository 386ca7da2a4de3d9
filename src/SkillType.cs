/// <summary>
/// Skill kinds; Empty comes last, so the zero default is FireProjectile.
/// </summary>
public enum SkillType
{
    FireProjectile,
    FireNova,
    CaveIn,
    PoisonPool,
    Swing,
    Spike,
    Curse,
    ShadowPool,
    NewNova,
    Empty
}
