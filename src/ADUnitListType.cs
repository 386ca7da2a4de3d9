/// <summary>
/// Sub-lists of the Unit base list by index; take-damage sounds follow the attack sub-list (2).
/// </summary>
public enum ADUnitListType
{
    TakeDmg = 3
}
