/*
 * Holds the decks for one battle, keyed by a 1-based wave number, with one dictionary for the
 * player and one for the opponent, behind a static Instance. The Register methods build each
 * stored deck through CopyAndShuffle, which takes a mutable copy, shuffles it when asked and
 * initializes its back stage. GetDeck hands out a clone instead of the stored deck, Replace swaps
 * a stored deck in place, and Destroy empties both dictionaries while keeping the same instance.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UniLinq;

namespace BraleZo.ReversiD.Battles.Models
{
	public class DeckRegistry
	{
		/// <summary>
		/// The static constructor sets this and the JSON constructor sets it again; the
		/// parameterless constructor leaves it untouched.
		/// </summary>
		public static DeckRegistry Instance { get; private set; }
		public Dictionary<int, MutableDeckModel> PlayersDecks { get; private set; }
		public Dictionary<int, MutableDeckModel> EnemysDecks { get; private set; }

		public DeckRegistry()
		{
			this.PlayersDecks = new Dictionary<int, MutableDeckModel>();
			this.EnemysDecks = new Dictionary<int, MutableDeckModel>();
		}

		[Newtonsoft.Json.JsonConstructor]
		public DeckRegistry(Dictionary<int, MutableDeckModel> playersDecks, Dictionary<int, MutableDeckModel> enemysDecks)
		{
			this.PlayersDecks = playersDecks;
			this.EnemysDecks = enemysDecks;
			Instance = this;
		}

		static DeckRegistry()
		{
			Instance = new DeckRegistry();
		}

		public void ResetSkills()
		{
			// Resets the primary and secondary skills on every card of every wave deck on both
			// sides, skipping skills that are missing.
			this.PlayersDecks.Values
				.Concat(this.EnemysDecks.Values)
				.ToList()
                .ForEach((MutableDeckModel deck) =>
                {
                    deck.AllCards.ForEach((ICard card) =>
					{
						if (card.Skill_Primary != null)
						{
							card.Skill_Primary.Reset();
						}
						if (card.Skill_Secondary != null)
						{
							card.Skill_Secondary.Reset();
						}
					});
                });
		}

		public void RegisterPlayersDecks(int totalWavesWithExtraBattle, ImmutableDeckModel deck, bool withShuffle, ImmutableCardModel helper)
		{
            // Each wave from 1 to totalWavesWithExtraBattle gets its own copy of the same source
            // deck, shuffled separately when withShuffle is set; e.g. 3 waves give keys 1, 2 and
            // 3. Any player decks stored earlier are replaced.
            this.PlayersDecks = Enumerable.Range(1, totalWavesWithExtraBattle)
                .ToDictionary(i => i, i => CopyAndShuffle(deck, withShuffle, helper));
		}

        public void RegisterEnemyDecks(JSONNode json)
		{
			// The post-increment numbers the JSON children 1, 2, 3 in order, the same 1-based wave
			// keys the player side uses.
			int i = 1;
			this.EnemysDecks = json.Childs.ToDictionary(node => i++, node => CopyAndShuffle(ImmutableDeckModel.InitializeWithJSON(node["card"].AsArray).GetMutableCopy(), false, null));
		}

		public void RegisterEnemyDecks(ImmutableDeckModel deck, bool withShuffle)
		{
			// Sets or overwrites only wave 1; any other enemy waves already stored stay as they
			// are.
			this.EnemysDecks[1] = CopyAndShuffle(deck, withShuffle, null);
		}

		public bool HasEnemyDecks
		{
			get
			{
				return this.EnemysDecks != null && this.EnemysDecks.Count > 0;
			}
		}

		private MutableDeckModel CopyAndShuffle(ImmutableDeckModel deck, bool withShuffle, ICard helper)
		{
			// The copy must be a MutableDeckModel; anything else is treated as missing and throws.
			MutableDeckModel mutableDeckModel = deck.GetMutableCopy() as MutableDeckModel;
			if (mutableDeckModel == null)
			{
				throw new Exception("deck_player is null");
			}
			if (withShuffle)
			{
				if (helper == null)
				{
					mutableDeckModel.Shuffle();
				}
				else
				{
					mutableDeckModel.Shuffle(helper);
				}
			}
            // This runs whether or not the deck was shuffled.
            mutableDeckModel.InitializeBackStage();
			return mutableDeckModel;
		}

		/// <summary>
		/// プレイヤーのデッキリストに対するアクセサメソッド
		/// </summary>
		/// <param name="ptype">プレイヤータイプ</param>
		/// <param name="battleId">1-indexの対戦ウェーブ番号</param>
		/// <returns>ウェーブごとのデッキモデルのディープコピー</returns>
        public MutableDeckModel GetDeck(PlayerType ptype, int battleId)
		{
            // Any PlayerType other than PLAYER or OPPONENT throws, as does a wave number with no
            // stored deck.
            var dict = ptype == PlayerType.PLAYER ? this.PlayersDecks : ptype == PlayerType.OPPONENT ? this.EnemysDecks : null;
            if (dict == null) throw new Exception("invalid players type:" + ptype);
            if (!dict.ContainsKey(battleId)) throw new Exception(string.Format("{0} battleID <<{1}>> has no deck", ptype, battleId));
            // The clone is returned after FixReference is run with its own card list, so the
            // stored deck itself is never handed out.
            var rtn = dict[battleId].Clone();
            rtn.FixReference(rtn.AllCards);
            return rtn;
        }

        /// <summary>
        /// 対戦で使用される全カード（全戦局データの全てのカード）を返却する
        /// <remarks>主に抗力システム向け</remarks>
        /// </summary>
        public List<ICard> GetAllDeckCards()
        {
            var p = PlayersDecks.Values.SelectMany(deck => deck.AllCards);
            var e = EnemysDecks.Values.SelectMany(deck => deck.AllCards);
            // Cards are deduplicated by Id with CardIdComparer, so a card that sits in several
            // waves or on both sides appears once, with the player's occurrence first.
            return p.Concat(e).Distinct(new CardIdComparer()).ToList();
        }

        /// <summary>
        /// #370_2 特殊なモードで使用する置き換えメソッド
        /// デッキを直接差し替え可能にする
        /// </summary>
        /// <param name="ptype">プレイヤータイプ</param>
        /// <param name="battleId">1-indexの対戦ウェーブ番号</param>
        /// <param name="deck">変更したいデッキ情報</param>
        public void Replace(PlayerType ptype, int battleId, MutableDeckModel deck)
        {
            var dict = ptype == PlayerType.PLAYER ? this.PlayersDecks : ptype == PlayerType.OPPONENT ? this.EnemysDecks : null;
            if (dict == null) throw new Exception("invalid players type:" + ptype);
            if (!dict.ContainsKey(battleId)) throw new Exception(string.Format("{0} battleID <<{1}>> has no deck", ptype, battleId));
            // The given deck is stored as is, without going through CopyAndShuffle or
            // InitializeBackStage.
            dict[battleId] = deck;
        }

#region "大まかなライフサイクルとしてデッキ情報を破棄する"

        /// <summary>
        /// 単純破棄Api
        /// 管理クラスの情報をすべて破棄する
        /// 意図：画面遷移等でデッキ管理インスタンスは破棄されるが依存クラスのリセットもかけられるようにしておく
        /// </summary>
        public void Destroy()
        {
            // Instance still points to this object afterwards, now with empty dictionaries.
            this.PlayersDecks.Clear();
            this.EnemysDecks.Clear();
        }

#endregion

	}

    /// <summary>
    /// カードIDをで重複しないからすためのコンパレータクラス
    /// </summary>
    public class CardIdComparer : IEqualityComparer<ICard>
    {
        public bool Equals(ICard x, ICard y)
        {
            // Two nulls count as equal, while one null never equals a card.
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
            return (x.Id == y.Id);
        }

        public int GetHashCode(ICard card)
        {
            // Null hashes to 0; otherwise the hash of Id is used, which agrees with Equals so
            // Distinct groups cards by Id.
            return !ReferenceEquals(card, null) ? card.Id.GetHashCode() : 0;
        }
    }
}
