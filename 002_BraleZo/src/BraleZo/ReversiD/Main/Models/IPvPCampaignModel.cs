/*
 * A PvP campaign: its type, id, name, battle time window, and banner and page URLs, with a banner
 * model, a usability check and whether a badge is needed.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IPvPCampaignModel
    {
        /// <summary>互助会参照 表示の種類 ※削除厳禁</summary>
        PvPCampaignType CampaignType { get; }
        string Id { get; }
        string Name { get; }
        double BattleFromTime { get; }
        double BattleToTime { get; }
        /// <summary>表示の種類 ※使われていない</summary>
        string UIFlag { get; }
        string BannerURL { get; }
        string CampaignURL { get; }
        /// <summary>使われていない</summary>
        TutorialStatusBit TutorialStatusBit { get; }
        IBanner GetBannerModel();
        bool Usable();
        bool RequiredDisplayBadge();
    }
}
