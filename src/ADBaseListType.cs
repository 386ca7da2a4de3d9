/// <summary>
/// Index of a base list in AudioDatabase.baseLists. Unit is 0, the list an out-of-range base list
/// falls back to.
/// </summary>
public enum ADBaseListType
{
    Unit
}
