/*
 * Holds one campaign entry as type, text and VC, parsed once from a JSON node, with empty strings
 * and 0 as defaults. ImmutablePvPResultModel builds its Campaign list from these.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePvPCampaignModel : AppModel
	{
		public ImmutablePvPCampaignModel(JSONNode node)
		{
			Parse(node);
		}

		#region PropertiesDeclaration

		public string Type { get; private set; }
		public string Text { get; private set; }
		public int VC { get; private set; }

		#endregion PropertiesDeclaration

		public override string ToString ()
		{
			// Only VC appears in the string; Type and Text are left out.
			return string.Format ("[ImmutablePvPCampaignModel: VC={0},]", VC);
		}

		#region PrivateMethodsDeclaration

		void Parse(JSONNode node)
		{
			Type = ParseJSONValue<string>(node, "type", string.Empty);
			Text = ParseJSONValue<string>(node, "text", string.Empty);
			VC = ParseJSONValue<int>(node, "vc", 0);
		}

		#endregion PrivateMethodsDeclaration
	}
}
