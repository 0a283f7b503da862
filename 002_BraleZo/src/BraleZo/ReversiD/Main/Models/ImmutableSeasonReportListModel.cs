/*
 * Builds a read-only, indexable list of season reports, one ImmutableSeasonReportModel per element
 * of season_list, in array order.
 */
namespace BraleZo.ReversiD.Main.Models {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SimpleJSON;
	using BraleZo.ReversiD.Models;

	public class ImmutableSeasonReportListModel : AppModel, IEnumerable {
		private List<ISeasonReport> mList;

		public ImmutableSeasonReportListModel(JSONNode node) {
			this.Parse(node);
		}

		public Int32 Count {
			get {
				return this.mList.Count;
			}
		}

	public ISeasonReport this[Int32 index] {
			get {
				return this.mList[index];
			}
		}

		public IEnumerator GetEnumerator() {
			return new ListEnumerator<ISeasonReport>(this.mList);
		}

		private void Parse(JSONNode node) {
			// The list is created before the null check, so a null node gives an empty list rather
			// than a null one, and Count returns 0.
			this.mList = new List<ISeasonReport>();
			if (node == null) {
				return;
			}

			JSONNode list = node["season_list"];
			for (Int32 i = 0, iLen = list.Count; i < iLen; i++) {
				this.mList.Add(new ImmutableSeasonReportModel(list[i]));
			}
		}
	}
}
