/// <summary>
/// Keys that deck card lists can be sorted by.
/// </summary>
public enum DeckCardSortType
{
    RARITY,
    ATK,
    HP,
    SKILL,
    COMBO
}
