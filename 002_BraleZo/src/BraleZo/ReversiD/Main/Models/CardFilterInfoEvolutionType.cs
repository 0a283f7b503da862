/*
 * Offers two fixed options, evolvable and combat-evolvable, and filters cards by the checked
 * evolution types. mList and mTitleList are parallel: option index i selects mList[i] for
 * filtering, icons and keys, and mTitleList[i] for its label.
 */
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class CardFilterInfoEvolutionType : AbstractCardFilterInfo
	{
		public CardFilterInfoEvolutionType(string persistatnGroup) : base(persistatnGroup)
		{
			// NORMAL is option 0 and COMBAT option 1; reorder this list and mTitleList together or
			// labels stop matching types.
			this.mList = new List<BraleZo.ReversiD.Common.EvolutionType>
			{
				BraleZo.ReversiD.Common.EvolutionType.NORMAL,
				BraleZo.ReversiD.Common.EvolutionType.COMBAT
			};
			this.mTitleList = new List<string>
			{
				"進化可能",
				"闘化可能"
			};
			base.First = base.CreateFirst("進化・闘化可能");
			int index = 0;
			// The loop variable is not used; it just makes one enabled option per list entry.
			this.mList.ForEach(delegate(BraleZo.ReversiD.Common.EvolutionType tribe)
			{
				base.SecondList.Add(base.CreateSecond(index, true));
				index++;
			});
		}

		public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
		{
			List<BraleZo.ReversiD.Common.EvolutionType> list = new List<BraleZo.ReversiD.Common.EvolutionType>();
			base.GetCheckedIndexList().ForEach(delegate(int index)
			{
				list.Add(this.mList[index]);
			});
			return BraleZo.ReversiD.Main.Helpers.CardBoxMultiFilterHelper.FilterByEvolutionType(allCards, list);
		}

		public override DisplayObject CreateTitleIcon()
		{
			// The group title always uses the NORMAL icon.
			return SelectMenuIconFactory.EvolutionTypeAt(BraleZo.ReversiD.Common.EvolutionType.NORMAL);
		}

		public override DisplayObject CreateSecondIconAt(int index)
		{
			return SelectMenuIconFactory.EvolutionTypeAt(this.mList[index]);
		}

		protected override string GetPersistantKeySuffix(int index)
		{
			// The key is the enum name, e.g. "COMBAT", so saved state follows the type rather than
			// its position.
			return this.mList[index].ToString();
		}

		protected override string GetSecondTitle(int index)
		{
			return this.mTitleList[index].ToString();
		}

		private readonly List<BraleZo.ReversiD.Common.EvolutionType> mList;

		private readonly List<string> mTitleList;
	}
}
