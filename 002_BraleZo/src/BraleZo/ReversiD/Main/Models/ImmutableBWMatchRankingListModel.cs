/*
 * Reads a ranking list and the user's own rank from a JSON node, wrapping each entry of its
 * ranking array in an ImmutableBWMatchRankingModel. Entries are read by index, counted through
 * ResultCount, or enumerated over the internal list.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 赤白対決ランキングリストモデル
    /// </summary>
    public class ImmutableBWMatchRankingListModel : AppModel, IEnumerable
	{ 
		private List<ImmutableBWMatchRankingModel> mList = new List<ImmutableBWMatchRankingModel>();
        public ImmutableBWMatchRankingListModel(JSONNode node)
        {
            Parse(node);
        }
		/// <summary>
		/// 自分の順位
		/// </summary>
		public int MyRanking { get; private set; }
		/// <summary>
		/// リストの件数
		/// </summary>
		public int ResultCount
		{
			get { return mList.Count; }
		}
		/// <summary>
		/// indexの値によって値を参照する
		/// </summary>
		/// <param name="index">インデックス</param>
		public ImmutableBWMatchRankingModel this[int index]
		{
			// An index outside 0 to ResultCount - 1 throws from the underlying List.
			get { return mList[index]; }
		}
		/// <summary>
		/// すべてのアイテムを列挙したEnumeratorを返す
		/// </summary>
		/// <returns>リストアイテムの列挙子.</returns>
		public IEnumerator GetEnumerator()
		{
			return new BraleZo.ReversiD.Models.ListEnumerator<ImmutableBWMatchRankingModel>(mList);
		}
        private void Parse(JSONNode node)
        {
			// A null node leaves the list empty and MyRanking at 0. A node without my_ranking
			// gives -1 instead.
			if (node == null) {
				Debug.LogWarning ("BWMatchRanking list is empty.");
				return;
			}
			// 自分の順位
			MyRanking = ParseJSONValue<int>(node, "my_ranking", -1);
			JSONArray rkAry = node["ranking"].AsArray;
			foreach (JSONNode n in rkAry) {
				mList.Add(new ImmutableBWMatchRankingModel(n));
			}
		}
    }
}
