/*
 * Carries the result of one summon: the summoned card, the cell it lands on, the summoner card and
 * the summoning skill, all fixed at construction, plus a settable CreatedSkill_Primary.
 * SummonerLocation and SummonerUqId are not stored.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 召喚スキルの方向や装備スキルを持たせるクラス
    /// </summary>
    public class SummonInfo
    {
        public SummonInfo(ICard summoned, ICell targetCell, ICard summoner, ISkill summonerSkill)
        {
            Summoned = summoned;
            TargetCell = targetCell;
            Summoner = summoner;
            SummonerSkill = summonerSkill;
        }
        /// <summary>召喚されたカード</summary>
        public ICard Summoned { get; private set; }
        /// <summary>召喚されたカードの座標</summary>
        public ICell TargetCell { get; private set; }
        /// <summary>召喚したスキル（キャラ召喚系能力の為に作用スキルと別）</summary>
        public ISkill CreatedSkill_Primary { get; set; }
        /// <summary>召喚元</summary>
        public ICard Summoner { get; private set; }
        public ISkill SummonerSkill { get; private set; }

        /// <summary>
        /// Read from SummonerSkill on every access, so it follows that skill's current Location,
        /// and it needs SummonerSkill to be non-null.
        /// </summary>
        public ILocation SummonerLocation
        {
            get { return SummonerSkill.Location; }
        }

        public string SummonerUqId
        {
            get { return Summoner.UqId; }
        }
    }
}
