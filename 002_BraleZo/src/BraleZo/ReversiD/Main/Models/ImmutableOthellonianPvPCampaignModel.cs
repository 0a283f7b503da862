/*
 * Othellonian PvP campaign entry that reuses the shared campaign parsing and usability rules. It
 * adds only its Id from othellonian_pvp_cp_id and fixes its campaign type and tutorial bit.
 */
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableOthellonianPvPCampaignModel : AbstractPvPCampaignModel
    {
        public ImmutableOthellonianPvPCampaignModel(JSONNode node) : base(node)
        {
            CampaignType = PvPCampaignType.OTHELLONIAN;
            TutorialStatusBit = Common.TutorialStatusBit.OTHELLONIAN_PVP_CAMPAIGN;
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            Id = ParseJSONValue(node, "othellonian_pvp_cp_id", null as string);
        }
    }
}
