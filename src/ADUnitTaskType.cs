/// <summary>
/// Sub-list of the Unit base list that a unit's task sounds come from; the value is the sub-list
/// index. The ranged and stationary attack tasks pass the same attack sub-list as the literal 2.
/// </summary>
public enum ADUnitTaskType
{
    Attack = 2
}
