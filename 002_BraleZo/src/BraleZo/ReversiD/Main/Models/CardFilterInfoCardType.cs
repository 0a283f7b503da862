/*
 * Offers card-type options read from a JSON setting node and filters cards by the checked types.
 * The constructor keeps each child that has non-empty text, dropping the id "1" entry only in the
 * NORMAL state, and makes one enabled option per kept node. Option index i always refers to
 * mSettingList[i], whose "id" gives the numeric type passed to CardBoxMultiFilterHelper and
 * SelectMenuIconFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Models
{
	public class CardFilterInfoCardType : AbstractCardFilterInfo
	{
		/// <summary>
		/// Kept setting nodes, in source order; their positions must stay aligned with SecondList.
		/// </summary>
		private List<JSONNode> mSettingList;

		public CardFilterInfoCardType(string persistatnGroup, JSONNode settingNode, CardBoxStateType cardBoxState) : base(persistatnGroup)
		{
			this.mSettingList = new List<JSONNode>();
			settingNode.Childs.ToList<JSONNode>().ForEach(delegate(JSONNode node)
			{
				if (node != null && node["text"].Value != string.Empty)
				{
					if (cardBoxState == CardBoxStateType.NORMAL)
					{
						if (!this.IsReinforce(node))
						{
							this.mSettingList.Add(node);
						}
					}
					else
					{
						this.mSettingList.Add(node);
					}
				}
			});
			// Each option is created in the same order nodes were kept, so option indexes line up
			// with mSettingList.
			base.First = base.CreateFirst("印");
			int index = 0;
			this.mSettingList.ForEach(delegate(JSONNode node)
			{
				base.SecondList.Add(base.CreateSecond(index, true));
				index++;
			});
		}

		public List<int> GetCardTypeIdList()
		{
			List<int> list = new List<int>();
			int index = 0;
			this.mSettingList.ForEach(delegate(JSONNode node)
			{
				list.Add(this.GetCardTypeId(index));
				index++;
			});
			return list;
		}

		public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
		{
			List<int> list = new List<int>();
			base.GetCheckedIndexList().ForEach(delegate(int index)
			{
				list.Add(this.GetCardTypeId(index));
			});
			return CardBoxMultiFilterHelper.FilterByCardType(allCards, list);
		}

		public override DisplayObject CreateTitleIcon()
		{
			return SelectMenuIconFactory.CardType();
		}

		public override DisplayObject CreateSecondIconAt(int index)
		{
			return SelectMenuIconFactory.CardTypeAt(this.GetCardTypeId(index));
		}

		/// <summary>
		/// The option's text is also its key suffix, so changing an entry's text changes which
		/// saved state it maps to.
		/// </summary>
		protected override string GetPersistantKeySuffix(int index)
		{
			return (string)this.mSettingList[index]["text"];
		}

		protected override string GetSecondTitle(int index)
		{
			return this.mSettingList[index]["text"].Value;
		}

		/// <summary>
		/// Ids can arrive as "3.0"; removing ".0" gives "3", which parses to 3. A parse failure is
		/// logged and 0 is returned.
		/// </summary>
		private int GetCardTypeId(int index)
		{
			try
			{
				return int.Parse(this.mSettingList[index]["id"].Value.Replace(".0", string.Empty));
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			return 0;
		}

		/// <summary>
		/// Matches both textual forms of id 1, plain and with ".0".
		/// </summary>
		private bool IsReinforce(JSONNode node)
		{
			return node["id"].Value == "1" || node["id"].Value == "1.0";
		}
	}
}
