/*
 * Filters cards by tribe, offering GOD, DEMON and DRAGON as three second-level options. An
 * option's index selects its tribe, icon, persistence key suffix and title, so mTribeList and
 * mTitleList must stay parallel. Filter passes the checked tribes to FilterByTribe.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// Tribe is like Element.
	/// </summary>
	public class CardFilterInfoTribe : AbstractCardFilterInfo
	{
		readonly List<Tribe> mTribeList = new List<Tribe>
		{
			Tribe.GOD,
			Tribe.DEMON,
			Tribe.DRAGON,
		};

		readonly List<string> mTitleList = new List<string>
		{
			"神属性",
			"魔属性",
			"竜属性",
		};

		public CardFilterInfoTribe(string persistatnGroup)
			: base(persistatnGroup)
		{
			this.First = this.CreateFirst("属性");

			int index = 0;
			mTribeList.ForEach(tribe =>
			{
				this.SecondList.Add(this.CreateSecond(index, true));
				++index;
			});
		}

		public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
		{
			var list = new List<Tribe>();

			this.GetCheckedIndexList().ForEach(index =>
			{
				list.Add(mTribeList[index]);
			});

			// The list may be empty when nothing is checked. Unlike the skill filter, this class
			// has no shortcut for that case and hands the empty list to the helper as is.
			return Helpers.CardBoxMultiFilterHelper.FilterByTribe(allCards, list);
		}

		public override pumpkin.display.DisplayObject CreateTitleIcon()
		{
			return SelectMenuIconFactory.Tribe();
		}

		public override pumpkin.display.DisplayObject CreateSecondIconAt(int index)
		{
			return SelectMenuIconFactory.TribeAt(mTribeList[index]);
		}

		protected override string GetPersistantKeySuffix(int index)
		{
			return mTribeList[index].ToString();
		}

		protected override string GetSecondTitle(int index)
		{
			return mTitleList[index].ToString();
		}
	}
}
