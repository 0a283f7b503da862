using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// 対戦モデル（ＣＰＵ戦、ＰｖＰ戦の共通部分）
	/// </summary>
	public abstract class VsModel : AppModel, IVsModel
	{
		/// <summary>
		/// バトルエリアリスト
		/// </summary>
		protected MutableBattleAreaListModel mAllEventList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="node">Node.</param>
		public VsModel (JSONNode node)
		{
			// Parse is virtual and runs from this base constructor, before derived constructor
			// bodies, so overrides must not depend on derived fields set in a constructor.
			this.Parse (node);
		}

		/// <summary>
		/// データ更新
		/// </summary>
		public void UpdateAll ()
		{
			// 全エリアを更新する
			foreach (BattleAreaModel battleArea in this.mAllEventList) {
				battleArea.UpdateAll ();
			}
		}

		/// <summary>
		/// セッション中のイベントバトルエリアのリストを取得
		/// </summary>
		/// <returns>The event list in session.</returns>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public List<T> GetEventListInSession<T> () where T : BattleAreaModel
		{
			List<T> result = new List<T> ();

			// Each element is cast to T; an area of a different subtype will throw an
			// InvalidCastException rather than be skipped.
			foreach (T battleArea in this.mAllEventList) {
				if (BattleAreaHelper.IsInSessionNow (battleArea)) {
					result.Add (battleArea);
				}
			}

			return result;
		}

		/// <summary>
		/// 指定したバトルエリアのデータを更新する
		/// </summary>
		/// <param name="battleArea">バトルエリア</param>
		public void UpdateBattleArea (BattleAreaModel battleArea)
		{
			// Also guards against mAllEventList being unset, which happens when a derived Parse
			// never assigns it.
			if (this.mAllEventList == null || battleArea == null) {
				return;
			}

			this.mAllEventList.UpdateBattleArea (battleArea);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected virtual void Parse (JSONNode node)
		{
		}
	}
}
