using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class RankingModel : ImmutableFriendModel, IRanking
	{
		public RankingModel(JSONNode node) : base(node)
		{
			Parse(node);
		}

		/// <summary>
		/// Gets the battle ranking.<br />
		/// 対人戦ランキングで使用する順位
		/// </summary>
		public long Ranking { get; private set; }
		/// <summary>
		/// Gets the point.<br />
		/// 対人戦ランキングで使用するPvPレートなど
		/// </summary>
		public long Point { get; protected set; }

		/// <summary>
		/// The base fields are parsed first, then the ranking fields. Missing values default to 0.
		/// </summary>
		protected override void Parse(JSONNode node)
		{
			// The constructor also runs the base parse through base(node). Because Parse is
			// virtual, the ranking fields may be read more than once.
			base.Parse(node);
			Ranking = ParseJSONValue<long>(node, "ranking", 0);
			Point = ParseJSONValue<long>(node, "point", 0);
		}

	}
}
