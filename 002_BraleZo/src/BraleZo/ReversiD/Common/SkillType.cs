namespace BraleZo.ReversiD.Common
{
    public enum SkillType
    {
        /// <summary>
        /// Values are implicit and run in declaration order, so inserting a skill type renumbers
        /// every later one.
        /// </summary>
        UNKNOWN,
        /// <summary> 弱体 </summary>
        DEBUFF,
        /// <summary> バフ(強化) ※回復の回ではない </summary>
        BUFF,
        /// <summary> 守護 </summary>
        PROTECTION,
        /// <summary> 反撃 </summary>
        COUNTER,
        /// <summary> バフ(回復) </summary>
        HEAL,
        /// <summary> 抜き </summary>
        DAMAGE,
        /// <summary> 挑発 </summary>
        MOCK,
        /// <summary> 毒 </summary>
        POISON,
        /// <summary> 回避 </summary>
        AVOID,
        /// <summary> カードのマッチングキーの変更 </summary>
        PARAM_CHANGE,
        /// <summary> スキルを使えなくする </summary>
        LOCK_BS,
        /// <summary> 抜き同時発動 </summary>
        DRAIN,
        /// <summary> HP上限増加　※今の所いらない </summary>
        EXPAND_HP,
        /// <summary> 盤面の補正 </summary>
        CELL_MODIFY,
        /// <summary> 拡張枠 具体的には コンボ・抜き・守護 </summary>
        EXTENTION,
        /// <summary> 時限スキル </summary>
        CLOCK,
        /// <summary> アンデッド </summary>
        UNDEAD,
        /// <summary> 貫通 </summary>
        PENETRATE,
        /// <summary> 召喚 </summary>
        SUMMON,
        /// <summary> 混乱 </summary>
        CONFUSION,
        /// <summary> 不吉 </summary>
        CURSE,
        /// <summary> 不吉・バフ </summary>
        CURSE_BUFF,
        /// <summary> 不吉・ダメージ </summary>
        CURSE_DAMAGE,
        /// <summary> 複合枠 具体的には 攻撃時に反撃・追撃<抜き> </summary>
        COMPOSISION,
        /// <summary> 常時ステータス上昇 </summary>
        STATUSUP,
        /// <summary> 自傷（攻撃前に強化、自分にダメージ） </summary>
        MASOCHISTIC,
        // No skill type, as the card detail views name it.
        NONE = UNKNOWN,
    }
}
