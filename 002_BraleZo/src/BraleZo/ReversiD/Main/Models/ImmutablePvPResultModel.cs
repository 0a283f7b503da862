/*
 * Parses a result node into a before/after VC pair, defaulting to 0, and one
 * ImmutablePvPCampaignModel per child of the campaign node.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePvPResultModel : AppModel
	{
		public ImmutablePvPResultModel(JSONNode node)
		{
			Parse(node);
		}

		#region PropertiesDeclaration

		public ImmutableBeforeAfterModel<int> VC { get; private set; }
		public List<ImmutablePvPCampaignModel> Campaign { get; private set; }

		#endregion PropertiesDeclaration

		public override string ToString ()
		{
			return string.Format ("[ImmutablePvPResultModel: VC={0},]", VC);
		}

		#region PrivateMethodsDeclaration

		void Parse(JSONNode node)
		{
			VC = new ImmutableBeforeAfterModel<int>(node, "vc", 0);
    		// Keeps the children's order. A campaign node with no children gives an empty list
    		// rather than null.
    		Campaign = (from json in node["campaign"].Childs select new ImmutablePvPCampaignModel(json)).ToList();
		}

		#endregion PrivateMethodsDeclaration
	}
}
