using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// カード箱
	/// </summary>
	public class CardBoxModel : AppModel, IEnumerable, ICardBox
	{
		/// <summary>
		/// カード群（NotNull）
		/// </summary>
		private List<ImmutableCardModel> mCards = new List<ImmutableCardModel> ();

		/// <summary>
		/// Masterカード群
		/// </summary>
		private Dictionary<string, ImmutableCardModel> mMasterCards = new Dictionary<string, ImmutableCardModel> ();

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode.</param>
		public CardBoxModel (JSONNode node)
		{
			// When card_box is missing, the box is left empty rather than throwing, since both
			// collections start initialized.
			if (!AppModel.ValidateJSONValue (node, "card_box")) {
				UnityEngine.Debug.LogError ("card_box is null.");
				return;
			}
			// Master cards must be loaded before the cards, because each card looks up its master
			// by id.
			this.ParseMasterCards (node ["card_master"].AsArray);
			this.ParseCards (node ["card_box"] ["card"]);
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="ary">JSONArray.</param>
		public CardBoxModel (JSONArray ary)
		{
			// No master cards are loaded here, so any element carrying "card_master" will fail the
			// dictionary lookup.
			this.ParseCards (ary);
		}

		/// <summary>
		/// コピー用コンストラクタ
		/// </summary>
		/// <param name="other">Other.</param>
		public CardBoxModel (CardBoxModel other)
		{
			foreach (ImmutableCardModel card in other) {
				this.mCards.Add (card);
			}
			// The card list is copied by reference to each card, so the cards themselves are
			// shared; the master dictionary is a new instance.
			this.mMasterCards = other.CopyMasterCards ();
		}

		/// <summary>
		/// カード
		/// </summary>
		/// <value>カード</value>
		public IEnumerable<ImmutableCardModel> Cards {
			get {
				return this.mCards;
			}
		}

		/// <summary>
		/// 個数
		/// </summary>
		/// <value>The count.</value>
		public int Count {
			get {
				return this.mCards.Count;
			}
		}

		/// <summary>
		/// 指定したオセロ種族が含まれているか
		/// </summary>
		/// <returns><c>true</c>, if target tribe was existed, <c>false</c> otherwise.</returns>
		/// <param name="tribe">オセロ種族</param>
		public bool ExistTargetTribe (Tribe tribe)
		{
			// Uses LINQ Count over all cards instead of Any, so it always scans the full list.
			return Cards.Count (card => card.Tribe == tribe) > 0;
		}

		/// <summary>
		/// カード取得
		/// </summary>
		/// <param name="uqId">ユニークカードID</param>
		/// <returns><c>true</c>, if by uq identifier was existsed, <c>false</c> otherwise.</returns>
		public bool ContainsByUqId (string uqId)
		{
			return SearchIndexByUqId (uqId) >= 0;
		}

		/// <summary>
		/// ユニークIDによりカード検索結果のIndexを返す
		/// </summary>
		/// <returns>The index by uq identifier.</returns>
		/// <param name="uqId">ユニークカードID</param>
		public int SearchIndexByUqId (string uqId)
		{
			int i = 0;
			foreach (ImmutableCardModel card in this.mCards) {
				// Null entries are skipped, but they still count toward the index so that it lines
				// up with mCards.
				if (card != null && card.UqId == uqId) {
					return i;
				}
				i++;
			}
			// -1 means not found; callers test for a negative value.
			return -1;
		}

		/// <summary>
		/// カード指定子
		/// </summary>
		/// <returns>The at.</returns>
		/// <param name="index">Index.</param>
		public ImmutableCardModel this [int index] {
			get {
				return this.mCards [index];
			}
		}

		/// <summary>
		/// 列挙子を返す
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator GetEnumerator ()
		{
			return new ListEnumerator<ImmutableCardModel> (this.mCards);
		}

		/// <summary>
		/// Masterカード群を返す
		/// </summary>
		/// <returns>マスターカード</returns>
		public Dictionary<string, ImmutableCardModel> CopyMasterCards ()
		{
			return this.mMasterCards.ToDictionary (pair => pair.Key, pair => pair.Value);
		}

		/// <summary>
		/// コピーを作成する
		/// </summary>
		/// <returns>The copy.</returns>
		public CardBoxModel Copy ()
		{
			return new CardBoxModel (this);
		}

		/// <summary>
		/// コストの低い順にソートする
		/// </summary>
		public void SortByCostOrder ()
		{
			this.mCards = CardSortHelper.Sort (this.mCards, CardSort.COST);
			// The result of CardSortHelper.Sort is reversed in place to get the order named in the
			// method name.
			this.mCards.Reverse ();
		}

		/// <summary>
		/// 指定したユニークカードIDのカードをカード箱から取り除く
		/// </summary>
		/// <param name="cards">カード</param>
		public void RemoveCardsByUqId (List<ImmutableCardModel> cards)
		{
			foreach (ImmutableCardModel card in cards) {
				// Ids that are not present are silently ignored.
				this.RemoveCardByUqId (card.UqId);
			}
		}

		/// <summary>
		/// 指定したユニークカードIDのカードをカード箱から取り除く
		/// </summary>
		/// <param name="uqId">ユニークカードID</param>
		public void RemoveCardByUqId (string uqId)
		{
			var index = this.SearchIndexByUqId (uqId);
			if (index < 0) {
				return;
			}
			var card = this [index];
			// Remove deletes the first element equal to this card; if the same instance appears
			// twice, the first copy goes.
			this.mCards.Remove (card);
		}

		/// <summary>
		/// カード一枚を差し替え
		/// </summary>
		/// <param name="after">置換後のカード</param>
		public void ReplaceCard (MutableCardModel after)
		{
			int index = this.SearchIndexByUqId (after.UqId);
			if (index < 0) {
				return;
			}

			// The replacement keeps its slot, so the order is preserved.
			this.mCards [index] = after;
		}

		/// <summary>
		/// 個別カード情報の解釈
		/// </summary>
		/// <param name="node">カード</param>
		private void ParseCards (JSONNode node)
		{
			if (node != null) {
				JSONArray ary = node.AsArray;
				foreach (JSONNode cardNode in ary) {
					string masterId = ParseJSONValue<string> (cardNode, "card_master", null);
					if (masterId != null) {
						// Throws KeyNotFoundException if the master id is not in mMasterCards.
						ImmutableCardModel masterCard = this.mMasterCards [masterId];

						MutableCardModel card = new MutableCardModel (masterCard);
						card.UqId = ParseJSONValue<string> (cardNode, "card_uqid", null);
						
						// Flag, get time and busy state are read only when "is_busy" is present;
						// otherwise the values from the master copy remain.
						if (ValidateJSONValue (cardNode, "is_busy")) {
							card.Flag = CommonDefinition.GetCardFlagByString (cardNode ["flag"].Value);
							card.GetTime = ParseJSONValue<double> (cardNode, "get_time", 0);
							card.IsBusy = ParseJSONValue<bool> (cardNode, "is_busy", false);
						}

						this.mCards.Add (card);
					} else {
						// Entries without a master id are parsed as complete cards from their own
						// JSON.
						this.mCards.Add (new MutableCardModel (cardNode));
					}
				}
			}
		}

		/// <summary>
		/// カードマスター情報の解釈
		/// </summary>
		/// <param name="node">JSONNode.</param>
		private void ParseMasterCards (JSONArray node)
		{
			if (node == null) {
				return;
			}

			foreach (JSONNode datum in node) {
				MutableCardModel card = new MutableCardModel (datum);
				// Duplicate master ids throw ArgumentException from Dictionary.Add.
				this.mMasterCards.Add (card.Id, card);
			}
		}
	}
}
