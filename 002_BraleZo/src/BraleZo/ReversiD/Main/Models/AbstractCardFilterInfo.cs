/*
 * Base for card filters: a subclass narrows a card list and passes its persistence group name to
 * the base.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public abstract class AbstractCardFilterInfo : AbstractFilterInfo
	{
		public abstract List<ImmutableCardModel> Filter(List<ImmutableCardModel> cards);

		public AbstractCardFilterInfo(string persistatnGroupName) : base(persistatnGroupName)
		{
		}
	}
}
