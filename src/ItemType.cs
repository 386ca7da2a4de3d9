/// <summary>
/// Item categories: kinds of gear plus a Trash category.
/// </summary>
public enum ItemType
{
    Shield,
    Armor,
    Accessory,
    Weapon,
    Helmet,
    Amulet,
    Trash
}
