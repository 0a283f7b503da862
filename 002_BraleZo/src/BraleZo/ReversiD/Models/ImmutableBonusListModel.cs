using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// ボーナス配列（不変）
	/// </summary>
	public class ImmutableBonusListModel : AppModel, IEnumerable
	{
		/// <summary>
		/// 受け取ったボーナスリスト
		/// </summary>
		protected List<IBonus> mAllList;

		/// <summary>
		/// 現在時間で有効なボーナスリスト
		/// </summary>
		protected List<IBonus> mListInSession;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="targetUnixtime">ターゲットUNIXTIME</param>
		/// <param name="node">JSONNode</param>
		public ImmutableBonusListModel (double targetUnixtime, JSONNode node)
		{
			// TargetUnixtime must be set before Parse runs, because Parse filters against it.
			this.TargetUnixtime = targetUnixtime;
			this.mAllList = new List<IBonus> ();
			this.mListInSession = new List<IBonus> ();
			this.Parse (node);
		}

		/// <summary>
		/// ターゲットUNIXTIME
		/// </summary>
		/// <value>The target unixtime.</value>
		public double TargetUnixtime { get; private set; }

		/// <summary>
		/// 数
		/// </summary>
		/// <value>The count.</value>
		public int Count { get { return this.mListInSession.Count; } }

		/// <summary>
		/// 空でない
		/// </summary>
		/// <value><c>true</c> if exist; otherwise, <c>false</c>.</value>
		public bool Exist { get { return this.Count > 0; } }

		/// <summary>
		/// 現在時刻の有効期間内のボーナスリスト
		/// </summary>
		/// <value>The list.</value>
		public List<IBonus> List { get { return this.mListInSession; } }

		/// <summary>
		/// ボーナスが常時0
		/// </summary>
		/// <value><c>true</c> if this instance is always empty; otherwise, <c>false</c>.</value>
		public bool IsAlwaysEmpty {
			get {
				// Checks the full list, not the in-session list, so a list whose bonuses have all
				// expired is not reported as always empty.
				return this.mAllList.Count == 0;
			}
		}

		/// <summary>
		/// 現在時刻の有効期間内のボーナスリストのItemにインデックスでアクセスする
		/// </summary>
		/// <returns>The at.</returns>
		/// <param name="index">Index.</param>
		public IBonus this [int index] {
			get {
				return this.mListInSession [index];
			}
		}

		/// <summary>
		/// 新しいボーナスリストを作成する
		/// </summary>
		/// <returns>The new list.</returns>
		/// <param name="unixtime">ターゲットUNIXTIME</param>
		public ImmutableBonusListModel CreateNewList (double unixtime) 
		{
			// Passing null yields empty lists, which are then filled from this instance; the
			// original list is left unchanged.
			ImmutableBonusListModel addList = new ImmutableBonusListModel (unixtime, null);
			foreach (IBonus bonus in this.mAllList) {
				addList.mAllList.Add (bonus);
				addList.TargetUnixtime = unixtime;

				// In-session membership is recomputed for the new time; for example, with a bonus
				// running from 100 to 200, unixtime 150 includes it and 250 leaves it only in
				// mAllList.
				if (DateTimeUtils.IsDuration (unixtime, bonus.FromTime, bonus.ToTime)) {
					addList.mListInSession.Add (bonus);
				}
			}
			return addList;
		}

		/// <summary>
		/// 星のかけら半額有効ボーナスを含む
		/// </summary>
		/// <returns><c>true</c>, if half stamina bonus now was existed, <c>false</c> otherwise.</returns>
		public bool ExistHalfStaminaBonusNow ()
		{
			foreach (IBonus bonus in this.mListInSession) {
				// Also checks InSession against the live clock, because mListInSession reflects
				// only TargetUnixtime, which may be stale.
				if (bonus.IsHalfStaminaBonus && bonus.InSession) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 列挙子取得
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator GetEnumerator ()
		{
			// Enumeration and indexing cover only in-session bonuses, not the full list.
			return new ListEnumerator<IBonus> (this.mListInSession);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected virtual void Parse (JSONNode node)
		{
			if (node == null) {
				return;
			}

			// A node that is not an array leaves both lists empty.
			JSONArray ary = node.AsArray;
			if (ary == null) {
				return;
			}

			foreach (JSONNode itemNode in ary) {
				var itemModel = new ImmutableBonusModel (itemNode);
				this.mAllList.Add (itemModel);

				if (DateTimeUtils.IsDuration (this.TargetUnixtime, itemModel.FromTime, itemModel.ToTime)) {
					this.mListInSession.Add (itemModel);
				}
			}
		}
	}
}
