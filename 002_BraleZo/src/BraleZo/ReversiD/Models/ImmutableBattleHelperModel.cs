/*
 * Extends the friend model with a helper relation, a helper token and an optional helper card. The
 * JSON-node constructor runs the base constructor and then Parse. Parse calls base.Parse first and
 * then reads the helper fields. The Newtonsoft constructor sets only Relation and HelperToken, so
 * HelperCard stays null on that path.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using Newtonsoft.Json;
using SimpleJSON;


namespace BraleZo.ReversiD.Models
{
	// ヘルパー検索とヘルパー個体に対するモデルクラスです.
	// FriendListに機能追加をしていますが、FriendListの機能は削らないままです.

	public class ImmutableBattleHelperModel : ImmutableFriendModel
	{
		public ImmutableBattleHelperModel(JSONNode node)
			: base(node)
		{
			Parse(node);
		}

		[JsonConstructor]
		public ImmutableBattleHelperModel(ulong userId,
			string username,
			ImmutableCardModel leaderCard,
			int battleWonCount,
			HelperRelation relation,
			string helperToken,
			double lastPlayTime,
			int rank,
			CupTitleId cupTitleId,
			ClassMatchId classMatchClassId,
			bool isFriend,
			string lastClassRankId,
			ClassMatchId lastHighestClassId,
			bool isOfficial) :
			base(userId,
				username,
				leaderCard,
				battleWonCount,
				lastPlayTime,
				rank,
				cupTitleId,
				classMatchClassId,
				isFriend,
				lastClassRankId,
				lastHighestClassId,
				isOfficial)
		{
			Relation = relation;
			HelperToken = helperToken;
		}

		public HelperRelation Relation
		{
			get;
			private set;
		}

		public string HelperToken
		{
			get;
			private set;
		}

		public ImmutableCardModel HelperCard
		{
			get;
			private set;
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			HelperToken = ParseJSONValue<string>(node, "helper_token", string.Empty);
			Relation = ParseEnum<HelperRelation>(node, "relation", HelperRelation.UNKNOWN);
			// IsFriend is overwritten from the relation, so whatever the base parse set for it is
			// replaced.
			IsFriend = Relation == HelperRelation.FRIEND;

			// NOTE: CardModelはcard_uqidがないとIDがNULLのカードとなるのです
			// 強制的にCardModelのうち、card_uqidを追加してからParseします
			if (ValidateJSONValue(node, "helper_card"))
			{
				// This writes into the caller's node, so later readers of that JSON also see the
				// added card_uqid.
				node["helper_card"]["card_uqid"] = "helper";
				HelperCard = new ImmutableCardModel(node["helper_card"]);
			}
		}
	}
}
