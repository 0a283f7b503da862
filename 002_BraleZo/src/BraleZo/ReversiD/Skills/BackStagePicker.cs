using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// [EN] Class that implements interface ICalcMethod.
	/// This class (method) acquires cards in the back stage that match the arguments.<br />
	/// (argument : value format) <br />
	/// piece : Integer <br />
	/// bsindex : Integer. Range is 0 through 3.<br />
	/// 	0 : The left most card.<br />
	/// 	1 : The left secound card.<br />
	/// 	2 : The right secound card.<br />
	/// 	3 : The right most card.<br />
	/// minmax : NONE | MIN | MAX (default : NONE) <br />
	///		If minmax is specified, number of returned cards wil be 1.<br />
	///		Normaly, "piece" is ignored.<br />
	///		"atk" parameter must be given.<br />
	///	<br />
	///	[JP] インターフェース ICalcMethod を実装したクラス.<br />
	/// 引数で指定した条件に合うカードをバックステージから取得する. <br />
	/// （引数：型）<br />
	/// piece : 整数 <br />
	/// bsindex : 整数 バックステージのインデックス。0～3。 <br />
	/// 	0: 最も左<br />
	/// 	1: 左から2番目<br />
	/// 	2: 右から2番目<br />
	/// 	3: 最も右<br />
	/// minmax : NONE | MIN | MAX (default : NONE) <br />
	///		minmaxが設定された場合、返却される枚数は 1 になる。<br />
	///		"piece" 指定は無視される。<br />
	///		"atk" パラメータが必須。<br />
	/// </summary>
	public class BackStagePicker : AbstractCalcMethod
	{
		/// <summary>
		/// 対象.
		/// </summary>
		[JsonProperty]
		private readonly SkillTarget _target;

		/// <summary>
		/// 種族.
		/// </summary>
		[JsonProperty]
		private readonly Tribe _tribe;

		/// <summary>
		/// 枚数.
		/// </summary>
		[JsonProperty]
		private readonly Int32 _piece;
		
		/// <summary>
		/// バックステージインデックス.
		/// </summary>
		[JsonProperty]
		private readonly int _bsindex;

		/// <summary>
		/// 攻撃力選択オプション..
		/// </summary>
		[JsonProperty]
		private readonly MinOrMax _atk_minmax;

		/// <summary>
		/// コンストラクター.
		/// </summary>
		/// <param name="param"> パラメーター. </param>
		public BackStagePicker(JSONNode param)
		{
		    // Missing keys fall back to these defaults: enemy side, every tribe, piece -1 (no
		    // random limit) and bsindex -1 (no slot filter).
		    _target = SkillParamParser.Parse("target_fx", param, SkillTarget.ENEMY);
			_tribe = SkillParamParser.Parse("tribe_fx", param, Tribe.ALL);
		    _piece = SkillParamParser.Parse("piece_long2", param, -1);
		    _bsindex = SkillParamParser.Parse("bsindex_fx", param, -1);
			_atk_minmax = SkillParamParser.Parse("atk_minmax_fx", param, MinOrMax.NONE);
		}

        [JsonConstructor]
        public BackStagePicker(SkillTarget target, Tribe tribe, int piece, int bsindex, MinOrMax atk_minmax)
        {
            _target = target;
            _tribe = tribe;
            _piece = piece;
            _bsindex = bsindex;
            _atk_minmax = atk_minmax;
        }

        public struct DeckInfo
        {
            public IDeck Deck_Self;
            public IDeck Deck_Enemy;
            public IEnumerable<ICard> Entries;
        }

        public DeckInfo GetDeckInfo(ModelVisitor turnModel, ISkill skill)
        {
            // "Self" means the side that owns the skill, not the side whose turn it is, so when
            // the skill's region differs from the turn region the two decks swap.
            var deck_self = (turnModel.TurnRegion == skill.Region) ? turnModel.Deck_self : turnModel.Deck_opponent;
            var deck_enemy = (deck_self == turnModel.Deck_self) ? turnModel.Deck_opponent : turnModel.Deck_self;
            var dkSelfEntries = deck_self.BackStage.AllEntries;
            var dkEnemyEntries = deck_enemy.BackStage.AllEntries;
            var deckinfo = new DeckInfo { Deck_Self = deck_self, Deck_Enemy = deck_enemy };

			// target
			var entries =
				_target == SkillTarget.SELF ? dkSelfEntries :
				_target == SkillTarget.ENEMY ? dkEnemyEntries : dkSelfEntries.Concat(dkEnemyEntries);
            deckinfo.Entries = entries;
            return deckinfo;
        }

        /// <summary>
        /// [EN] When you set "minmax" parameter, "piece" argument is ignored.<br />
        /// [JP] "minmax"パラメータを設定した場合、"piece"引数は無視される.<br />
        /// </summary>
        /// <param name="turnModel"></param>
        /// <param name="skill"></param>
        /// <param name="exceptions"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
        {
            var deckinfo = GetDeckInfo(turnModel, skill);
            var deck_self = deckinfo.Deck_Self;
            var deck_enemy = deckinfo.Deck_Enemy;
            var entries = deckinfo.Entries;

            // exceptions
            if (exceptions != null)
            {
                // Exceptions are matched after a cast to ICard, so the caller's T must be a card
                // type, or the cast throws when enumerated.
                entries = entries.Except(exceptions.Cast<ICard>());
            }

            var result = (_tribe == Tribe.ALL) ? entries : entries.Where(card => card.Tribe == _tribe);

            // The slot is found among all targeted entries before the tribe filter, then kept only
            // if it also passed that filter. A bsindex above 3 gives an empty result, and a
            // negative one other than -1 reaches ElementAt and throws.
            result =
                (_bsindex == -1) ? result :
                (_bsindex > 3) ? new List<ICard>() as IEnumerable<ICard> :
                GetCardByIndex(entries.ToList(), result);

			// additional filter
			if (_atk_minmax != MinOrMax.NONE && result.Any())
			{
				// Attack is compared with the card's back-stage buff total included. An empty
				// result is left as it is.
				var atkComparables = result.Select(card => new ICardATKComparable(card, turnModel.GetBackStageBuffTotal(card.UqId)));
				var picked = (_atk_minmax == MinOrMax.MAX) ? atkComparables.Max().Card : (_atk_minmax == MinOrMax.MIN) ? atkComparables.Min().Card : null;
				// The picked card replaces the whole result, so any later piece count works on a
				// single card.
				result = (picked != null) ? new List<ICard>{picked} : result;
			}

			// piece
			if( _piece > 0 )
			{
				// The shuffle is seeded from the skill's id and primary flag, so the same skill
				// picks the same cards again in a replay. With piece 2 and five candidates, two of
				// the shuffled five come back.
				var rs = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
				var rand = new System.Random(rs.Seed);
				result = result.OrderBy(i => rand.Next()).ToList();
				var count = Mathf.Min(_piece, result.Count());
				// result is a List here, so ElementAt indexes directly. Count is capped at the
				// number of candidates.
				return Enumerable.Range(0, count).Select(i => result.ElementAt(i)).Cast<T>();
			}
            return result.Cast<T>();
        }

        /// <summary>
        /// An empty back stage yields an empty list, because First and Last would throw.
        /// </summary>
        private List<ICard> GetCardByIndex(List<ICard> entries, IEnumerable<ICard> result)
        {
            if (entries.Count == 0)
            {
                return new List<ICard>();
            }

            // Slot 3 always means the last entry, and slots 1 and 2 also fall back to the last
            // entry when the back stage holds fewer cards. With two entries, bsindex 2 picks the
            // second.
            var cardAtIndex = (_bsindex == 0) ? entries.First() :
                (_bsindex == 3) ? entries.Last() :
                (entries.Count <= _bsindex) ? entries.Last() :
                entries.ElementAt(_bsindex);

            var card = result.FirstOrDefault(c => c.UqId == cardAtIndex.UqId);
            return (card == null) ? new List<ICard>() : new List<ICard> { card };
        }

        public SkillTarget GetTarget()
        {
            return _target;
        }

    }
}
