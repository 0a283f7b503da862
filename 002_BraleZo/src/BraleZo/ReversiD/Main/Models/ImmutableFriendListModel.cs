/*
 * Builds a read-only friend list from the JSON array under a key, "friend" by default or a name
 * the caller supplies. It exposes a count, an indexer and enumeration over the same list.
 * Subclasses override CreateFriendModel to build a derived friend type for each array item.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// エナジーフレンドリスト
	/// </summary>
	public class ImmutableFriendListModel : AppModel, IEnumerable
	{
		protected List<ImmutableFriendModel> mList = new List<ImmutableFriendModel>();

		public ImmutableFriendListModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableFriendListModel(JSONNode node, string nodename)
		{
			Parse(node, nodename);
		}

		/// <summary>
		/// フレンド数
		/// </summary>
		public int Count
		{
			get { return mList.Count; }
		}

		/// <summary>
		/// index番目のフレンド情報を返す
		/// </summary>
		/// <param name="index">リスト内の位置</param>
		public ImmutableFriendModel this[int index]
		{
			// Same bounds as the list: an index below 0 or at Count or above throws.
			get { return mList[index]; }
		}
		
		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableFriendModel>(mList);
		}

		/// <summary>
		/// Called from the base constructor for each item, so an override runs before the derived
		/// constructor body.
		/// </summary>
		protected virtual ImmutableFriendModel CreateFriendModel(JSONNode itemNode)
		{
			return new ImmutableFriendModel(itemNode);
		}
		
		private void Parse(JSONNode node, string keyname = "friend")
		{
			// A missing or invalid key leaves the list empty instead of failing construction.
			if (!ValidateJSONValue(node, keyname))
			{
				return;
			}

			JSONArray array = node[keyname].AsArray;
			foreach (JSONNode itemNode in array)
			{
				mList.Add(CreateFriendModel(itemNode));
			}
		}
	}
}
