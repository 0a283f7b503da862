public enum PurchaseAgeRange
{
    UNKNOWN,    // 未チェック
    RANGE_1,    // 20歳以下
    RANGE_2,    // 20～40歳
    RANGE_3     // 41歳以上
}
