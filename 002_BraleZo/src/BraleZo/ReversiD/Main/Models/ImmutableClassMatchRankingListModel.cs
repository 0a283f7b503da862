/*
 * Builds a read-only, indexable list of class match rankings from the ranking array of a JSON
 * node. Each entry is created through an overridable factory method.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections;
	using System.Collections.Generic;
	using SimpleJSON;
	using UnityEngine;
	using BraleZo.ReversiD.Models;

	public class ImmutableClassMatchRankingListModel : AppModel, IEnumerable {
		private List<IClassmatchRanking> mList;

		public ImmutableClassMatchRankingListModel(JSONNode node) {
			// The list exists before Parse runs, so Count and the indexer work even when parsing
			// stops early.
			this.mList = new List<IClassmatchRanking>();
			this.Parse(node);
		}

		public int Count {
			get {
				return this.mList.Count;
			}
		}

		public IClassmatchRanking this[int index] {
			get {
				return this.mList[index];
			}
		}

		public IEnumerator GetEnumerator() {
			return new ListEnumerator<IClassmatchRanking>(this.mList);
		}

		public override string ToString() {
			return string.Format("[ImmutableClassMatchRankingListModel: Count={0}]", this.Count);
		}

		/// <summary>
		/// This is called from the constructor, so an override runs before a subclass constructor
		/// body does.
		/// </summary>
		protected virtual IClassmatchRanking CreateRankingModel(JSONNode itemNode) {
			return new ImmutableClassMatchRankingModel(itemNode);
		}

		private void Parse(JSONNode node) {
			// A missing ranking value only logs a warning and leaves the list empty.
			if (!ValidateJSONValue(node, "ranking")) {
				Debug.LogWarning("Ranking list is empty.");
				return;
			}

			JSONArray arrayNode = node["ranking"].AsArray;
			foreach (JSONNode itemNode in arrayNode) {
				this.mList.Add(this.CreateRankingModel(itemNode));
			}
		}
	}
}
