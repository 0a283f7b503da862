/*
 * Parses the "ranking" array of a JSON node into a read-only, indexable, enumerable list of
 * IRanking entries. Each item goes through CreateRankingModel, which a subclass can override. It
 * is called from the base constructor, so an override runs before the subclass constructor body
 * does.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableRankingListModel : AppModel, IEnumerable
	{
		protected List<IRanking> mList;

		public ImmutableRankingListModel(JSONNode node)
		{
			mList = new List<IRanking>();
			Parse(node);
		}

		public int Count 
		{
			get { return mList.Count; }
		}

		public IRanking this[int index] 
		{
			get { return mList[index]; }
		}

		public IEnumerator GetEnumerator() 
		{
			return new ListEnumerator<IRanking>(this.mList);
		}

		public override string ToString()
		{
			return string.Format("[ImmutableRankingListModel: Count={0}]", Count);
		}

		protected virtual IRanking CreateRankingModel(JSONNode itemNode)
		{
			return new RankingModel(itemNode);
		}

		private void Parse(JSONNode node)
		{
			// If the "ranking" key fails validation, the list stays empty and only a warning is
			// logged.
			if (!ValidateJSONValue(node, "ranking"))
			{
				Debug.LogWarning("Ranking list is empty.");
				return;
			}

			var rankings = node["ranking"].AsArray;
			
			foreach(JSONNode itemNode in rankings)
			{
				this.mList.Add(CreateRankingModel(itemNode));
			}
		}
	}
}
