/// <summary>
/// Abilities as bit flags, each its own power of two, so one value holds any mix of them.
/// </summary>
[System.FlagsAttribute]
public enum Skills
{
    Heal = 0x0001,
    Resurrect = 0x0002,
    BuffAura = 0x0004,
    Dive = 0x0008,
    Acid = 0x0010,
    Spawn = 0x0020,
    Taunt = 0x0040,
    Bolt = 0x0080,
    SpawnNestling = 0x0100,
    AttackSwap = 0x0200,
    Plague = 0x0400,
    Undying = 0x0800,
    BerserkRage = 0x1000
}
