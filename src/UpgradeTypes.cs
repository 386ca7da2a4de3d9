/// <summary>
/// Upgrade kinds; Amount comes last and equals eight, the count of real upgrades.
/// </summary>
public enum UpgradeTypes
{
    AttackUp,
    DefenseUp,
    WaspGet,
    MedicGet,
    AcidGet,
    DiveGet,
    RhinoGet,
    RessGet,
    Amount
}
