/*
 * Reads the "helper_list" object of a JSON node into one list of helper models per tribe, plus a
 * sort-order string. The constructor creates the dictionary before calling Parse, because each
 * ParseByType call writes its tribe's list into it. Parse fills GOD, DEMON and DRAGON in turn. The
 * indexer then hands back the stored list for one of those three tribes.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleHelperListModel : AppModel
	{
		public ImmutableBattleHelperListModel(JSONNode node)
		{
			mHelperDic = new Dictionary<Tribe, List<ImmutableBattleHelperModel>>();
			Parse(node);
		}

		public string SortOrder
		{
			get;
			private set;
		}

		public List<ImmutableBattleHelperModel> this[Tribe type]
		{
			get
			{
				List<ImmutableBattleHelperModel> retValue = null;

				switch (type)
				{
					case Tribe.GOD:
						retValue = mHelperDic[Tribe.GOD];
						break;

					case Tribe.DEMON:
						retValue = mHelperDic[Tribe.DEMON];
						break;

					case Tribe.DRAGON:
						retValue = mHelperDic[Tribe.DRAGON];
						break;

					// Any other Tribe value logs an error and returns null, so callers may get
					// null here.
					default:
						Debug.LogError("不正な値");
						break;
				}

				return retValue;
			}
		}

		private Dictionary<Tribe, List<ImmutableBattleHelperModel>> mHelperDic;

		private void Parse(JSONNode node)
		{
			JSONNode listNode = node["helper_list"];
			SortOrder = ParseJSONValue<string>(listNode, "sort_order", string.Empty);

			ParseByType(listNode, Tribe.GOD);
			ParseByType(listNode, Tribe.DEMON);
			ParseByType(listNode, Tribe.DRAGON);
		}

		private void ParseByType(JSONNode node, Tribe type)
		{
			List<ImmutableBattleHelperModel> list = new List<ImmutableBattleHelperModel>();
			string key = ToKey(type);
			// The empty list is stored before the key is checked, so a tribe whose key is missing
			// still gets an empty list and the indexer does not throw for it.
			mHelperDic[type] = list;
			if (!ValidateJSONValue(node, key))
			{
				return;
			}
			foreach (JSONNode n in node[key].AsArray)
			{
				ImmutableBattleHelperModel model = new ImmutableBattleHelperModel(n);
				list.Add(model);
			}
			mHelperDic[type] = list;
		}

		private string ToKey(Tribe type)
		{
			Dictionary<Tribe, string> keys = new Dictionary<Tribe, string>();
			keys.Add(Tribe.GOD, "god");
			// DEMON is read from the JSON key "evil", not "demon".
			keys.Add(Tribe.DEMON, "evil");
			keys.Add(Tribe.DRAGON, "dragon");

			return keys[type];
		}
	}
}
