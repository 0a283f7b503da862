/*
 * Net cafe campaign entry that adds an Id and a Code read from JSON to the shared campaign fields,
 * and counts as usable only when that Code is present.
 */
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableNetCafeCampaignModel : AbstractPvPCampaignModel
    {
        public ImmutableNetCafeCampaignModel(JSONNode node) : base(node)
        {
            CampaignType = PvPCampaignType.NETCAFE;
            TutorialStatusBit = TutorialStatusBit.NETCAFE_CAMPAIGN;
        }

        public string Code { get; private set; }

        /// <summary>
        /// A campaign inside its battle window but with no netcafe_op_code in the JSON is still
        /// unusable.
        /// </summary>
        public override bool Usable()
        {
            return base.Usable() && Code != null;
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);
            Id = ParseJSONValue(node, "necafe_cp_id", null as string);
            Code = ParseJSONValue(node, "netcafe_op_code", null as string);
        }
    }
}
