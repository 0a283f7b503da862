public enum CardFilter
{
    ALL,         // フィルタ無し･全カード

    // デッキ別
    DECK_1,      // デッキ1
    DECK_2,      // デッキ2
    DECK_3,      // デッキ3
    DECK_4,      // デッキ4
    DECK_5,      // デッキ5
    DECK_6,      // デッキ6
    DECK_7,      // デッキ7
    DECK_8,      // デッキ8
    DECK_9,      // デッキ9
    DECK_10,     // デッキ10
    DECK_NOT,    // いずれのデッキにも含まれないカード

    // 種族別
    TRIBE_GOD,   // 神族
    TRIBE_DEMON, // 魔族
    TRIBE_DRAGON,// 龍族
}
