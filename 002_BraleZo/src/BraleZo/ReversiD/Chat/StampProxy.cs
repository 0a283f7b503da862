/*
 * Builds chat stamp lists from a JSON node holding an "owner" and an "opponent" array of pages,
 * where each page has a "set_no" and a "stamp" array. InjectStampTo is the entry point. It stores
 * the node, appends the chosen side's stamps to OwnerStampList and records each page's slot count.
 * It then rebuilds AvailableStampList from both sides, merged by Id through StampComparer.
 * GetStamp searches that merged list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Chat
{
	public class StampProxy
	{
		
		public List<IStamp>	OwnerStampList {get;private set;}

		[JsonIgnore]
		public JSONNode		StampNode {get; private set;}

		public			List<IStamp>	AvailableStampList {get;private set;}

		/// <summary>
		/// Per-page slot counts, including slots without a stamp_id; null until InjectStampTo runs,
		/// so PageNum and MaxStampNum need that call first.
		/// </summary>
		int[]			setCount;
		[JsonIgnore]
		public int		PageNum {
			get {
				return setCount.Length;
}
		}
		[JsonIgnore]
		public int		MaxStampNum {
			get {
				// Starting at 0 makes the result 0 when there are no pages; counts {4, 6} give 6.
				int		ret = 0;
				for (int i = 0; i < PageNum; i++) {
					ret = Mathf.Max (ret, setCount [i]);
}
				return ret;
}
		}

		public StampProxy()
		{
			OwnerStampList = new List<IStamp>();
			AvailableStampList = new List<IStamp>();
		}

		[JsonConstructor]
		public StampProxy(List<IStamp> ownerStampList, List<IStamp> availableStampList, JSONNode stampNode)
		{
			OwnerStampList = ownerStampList;
			AvailableStampList = availableStampList;
			StampNode = stampNode;
		}

		public void InjectStampTo(JSONNode node, bool owner = true) {
			StampNode = node;
			JSONNode setNode = owner ? node ["owner"] : node ["opponent"];
			// Appends to the existing list; nothing clears it first.
			SetStampList (OwnerStampList, setNode);
			SetCount (setNode);

			SetAvailableStampList (node);
		}

		public void SetStampList(List<IStamp> list, JSONNode node) {
			int 		maxPage 	= node.AsArray.Count;
			for (int page = 0; page < maxPage; page++) {
				JSONNode	setNode = node [page];
				int			maxItem = setNode ["stamp"].AsArray.Count;
				for (int item = 0; item < maxItem; item++) {
					// Entries with an empty stamp_id are skipped, but item still counts them, so
					// the stored index is the slot position within the page.
					if (!string.IsNullOrEmpty ((string)setNode ["stamp"] [item] ["stamp_id"])) {
						// set_no is read as a float and truncated to int.
						list.Add (new StampJsonVO (setNode["stamp"] [item], (int)setNode ["set_no"].AsFloat, item));
}
}
}

}

		private void SetAvailableStampList(JSONNode node) {
			List<IStamp>	ownerList = new List<IStamp>();
			List<IStamp>	oppList = new List<IStamp>();
			SetStampList (ownerList, node ["owner"]);
			SetStampList (oppList, node ["opponent"]);
			// Concat puts owner stamps first, so Distinct keeps the owner copy when both sides
			// share an Id.
			AvailableStampList = ownerList.Concat (oppList).Distinct (new StampComparer ()).Where (x => !string.IsNullOrEmpty (x.Id)).ToList ();

}

		private void SetCount(JSONNode node) {
			int			maxPage = node.AsArray.Count;
			setCount = new int[maxPage];
			for (int page = 0; page < maxPage; page++) {
				JSONNode	setNode = node [page];
				setCount [page] = setNode ["stamp"].AsArray.Count;
}
}

		public IStamp	GetStamp(string id) {
			if (string.IsNullOrEmpty(id)) {
				return null;
}
			// Case-insensitive; the first match wins.
			return AvailableStampList.FirstOrDefault (x => x.Id.Equals (id, StringComparison.OrdinalIgnoreCase));
}


		public void Dispose() {
			if (OwnerStampList != null) {
				OwnerStampList.Clear ();
				OwnerStampList = null;
}
			if (AvailableStampList != null) {
				AvailableStampList.Clear ();
				AvailableStampList = null;
}
			setCount = null;
			StampNode = null;
		}

	}

}

namespace BraleZo.ReversiD.Chat {
	public class StampJsonVO:IStamp {

		public StampJsonVO(JSONNode json, int page, int index) {
				if (!string.IsNullOrEmpty ((string)json ["behaviour"])) {
					// Matched in upper case; an unknown behaviour leaves Action at its default
					// value.
					if (Enum.IsDefined (typeof(BattleUIAction), json ["behaviour"].Value.ToUpper ())) {
						Action = (BattleUIAction)Enum.Parse (typeof(BattleUIAction), json ["behaviour"].Value.ToUpper ());
					}
					}
				if (!string.IsNullOrEmpty ((string)json ["stamp_id"])) {
					Id = json ["stamp_id"].Value;
}
				// set_no is 1-based here: set_no 1 with item 3 gives {0, 3}.
				SetIndex = new int[]{page - 1, index};

		}

		[JsonConstructor]
		public StampJsonVO(int stampPage, string id, int[] setIndex, BattleUIAction action) {
			Id = id;
			SetIndex = setIndex;
			Action = action;
		}

		public string Id {get; private set;}

		public BattleUIAction Action {get;private set;}

		public int[] SetIndex {get;private set;}

		public override string ToString ()
		{
			return string.Format ("[StampJsonVO: Id={0}, Action={1}, SetIndex=[{2},{3}]]", Id, Action, SetIndex [0], SetIndex[1]);
		}
	}

	class StampComparer : EqualityComparer<IStamp> {
		public override bool Equals (IStamp x, IStamp y)
		{
			// Either side null means unequal, even when both are null.
			if (x == null || y == null) {
				return false;
			}
			if (object.Equals (x, y)) {
				return true;
			}
			return x.Id == y.Id;
			}

		public override int GetHashCode (IStamp obj)
		{
			// A null Id hashes to 0, matching Equals, which compares by Id.
			return obj.Id == null ? 0 : obj.Id.GetHashCode ();
		}
	}

}
