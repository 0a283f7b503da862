/*
 * Kinds of PvP campaign, with UNKNOWN as the zero default value.
 */
namespace BraleZo.ReversiD.Common
{
    public enum PvPCampaignType
    {
        UNKNOWN,
        NETCAFE,
        OTHELLONIAN,
    }
}
