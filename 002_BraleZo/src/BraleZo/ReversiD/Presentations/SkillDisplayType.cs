namespace BraleZo.ReversiD.Presentations
{
    /// <summary>
    /// 画面左、又は右に表示するスキル名のタイプ
    /// </summary>
    public enum SkillDisplayType
    {
        DMG_COUNT_SELF,         // ダメージ(数値指定)    ：自分を対象にした場合
        DMG_COUNT_ENEMY,        // ダメージ(数値指定)    ：対象を相手にした場合
        DMG_COUNT_BOTH,         // ダメージ(数値指定)    ：対象を自分&相手にした場合
        DMG_FLIP,               // ダメージ(裏返し数指定)

        HEAL_COUNT_SELF,        // ヒール(数値指定)      ：自分を対象にした場合
        HEAL_COUNT_ENEMY,       // ヒール(数値指定)      ：対象を相手にした場合
        HEAL_COUNT_BOTH,        // ヒール(数値指定)      ：対象を自分&相手にした場合
        HEAL_FLIP,              // ヒール(裏返し数指定)

        PROTECTION_PIECE,       // バリア     (数値指定)
        DRAIN,                  // ドレイン   (数値指定)

        NO_VALUE,               // 常駐系         : 《命脈の絆》など
        SINGLE,                 // 1回アクション  : 《捨て身の覚悟》など
        BACKSTAGE,              // 対象：バックステージの駒(数値指定)
        BACKSTAGE_NO_VALUE,     // 対象：バックステージの駒(常駐系)

        COUNTER_ATK,            // 反撃:ATK_n
        COUNTER_SKILLDMG,       // 反撃:状態異常:毒など

        NO_SKILL                // 細かいスキル名を表示しない表示

    }
}
