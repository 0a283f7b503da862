/*
 * Turns the "ranking" array of a JSON node into a fixed list of cup ranking entries. The list is
 * filled once in the constructor and afterwards only read through Count, the indexer and
 * enumeration. Each array item becomes an entry through the overridable CreateRankingModel, so a
 * subclass can change the entry type. A missing ranking key leaves the list empty and logs a
 * warning.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// ImmutableRankingListModel.cs 不変のリスト（最初に与えた物を変えない）で作った物.
	/// </summary>
	public class ImmutableCupRankingListModel : AppModel, IEnumerable
	{
		private List<ICupRanking> mList;
		
		public ImmutableCupRankingListModel(JSONNode node)
		{
			// The list is created before Parse so it exists even when parsing returns early.
			this.mList = new List<ICupRanking>();
			this.Parse(node);
		}
		
		//===============================================
		//	ranking
		//===============================================
		public int Count { get { return mList.Count; } }
		public ICupRanking this[int index] { get { return this.mList[index]; } }

		//-----------------------------------------------
		//  IEnumerable
		//-----------------------------------------------
		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ICupRanking>(this.mList);
		}

		//-----------------------------------------------
		//  オーバーライド処理
		//-----------------------------------------------
		public override string ToString()
		{
			return string.Format("[ImmutableCupRankingListModel: Count={0}]", Count);
		}

        /// <summary>
        /// Called while this class's constructor runs, so an override executes before a subclass's
        /// own constructor body and cannot rely on fields set there.
        /// </summary>
        protected virtual ICupRanking CreateRankingModel(JSONNode itemNode)
        {
            return new ImmutableCupRankingModel(itemNode);
        }
		
		private void Parse(JSONNode node)
		{
            if (!ValidateJSONValue(node: node, key: "ranking"))
            {
                Debug.LogWarning("Ranking list is empty.");
                return;
            }

            JSONArray jsonList = node["ranking"].AsArray;
            foreach (JSONNode itemNode in jsonList)
            {
                mList.Add(CreateRankingModel(itemNode));
            }
        }
    } // class

}
