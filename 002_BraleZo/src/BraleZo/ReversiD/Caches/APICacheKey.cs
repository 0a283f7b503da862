/*
 * Keys for cached API responses, with each value pinned explicitly from 0 to 7 so reordering the
 * members does not change them.
 */
namespace BraleZo.ReversiD.Caches
{
    public enum APICacheKey
    {
        BATTLE_HEPLER = 0,
        BATTLE_LIST = 1,
        GACHA_LIST = 2,
        VC_ITEM_LIST = 3,
        GET_ASSET_UPDATE = 4,
        NEWS_UPDATE = 5,
        GET_CLASS_INFO = 6,
        CARD_BOX_BONUS = 7
    }
}
