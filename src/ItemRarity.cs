/// <summary>
/// Five rarity tiers, tier1 at zero rising to tier5.
/// </summary>
public enum ItemRarity
{
    tier1,
    tier2,
    tier3,
    tier4,
    tier5 
}
