/*
 * Base for PvP campaign entries read from a server JSON node. The constructor runs the virtual
 * Parse, which reads the name, battle window, UI flag and URLs; subclasses extend it to add their
 * Id and other fields. Usable checks the battle window with APIClock, and the badge check adds a
 * tutorial comparison on top. GetBannerModel copies the same fields into a banner.
 */
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
    public abstract class AbstractPvPCampaignModel : AppModel, IPvPCampaignModel
    {
        /// <summary>
        /// Parse is virtual and called here, so a subclass override runs before that subclass's
        /// constructor body. That is why subclasses set CampaignType and TutorialStatusBit after
        /// base(node) returns.
        /// </summary>
        public AbstractPvPCampaignModel(JSONNode node)
        {
            Parse(node);
        }

        public PvPCampaignType CampaignType { get; protected set; }

        public string Id { get; protected set; }

        public string Name { get; private set; }

        public double BattleFromTime { get; private set; }

        public double BattleToTime { get; private set; }

        public string UIFlag { get; private set; }

        public string BannerURL { get; private set; }

        public string CampaignURL { get; private set; }

        public TutorialStatusBit TutorialStatusBit { get; protected set; }

        public virtual bool Usable()
        {
            return APIClock.Instance.IsInSession(BattleFromTime, BattleToTime);
        }

        /// <summary>
        /// With no tutorial bit, the badge follows Usable alone. Otherwise it also hides once the
        /// value TutorialHelper.ValueAt gives for that bit equals UIFlag; e.g. UIFlag "2" with a
        /// stored "2" gives false.
        /// </summary>
        public virtual bool RequiredDisplayBadge()
        {
            if (TutorialStatusBit == TutorialStatusBit.NULL)
            {
                return Usable();
            }
            else
            {
                return Usable() && (TutorialHelper.ValueAt(TutorialStatusBit) != UIFlag);
            }
        }

        public virtual IBanner GetBannerModel()
        {
            var model = new BannerModel();
            model.BannerUrl = this.BannerURL;
            model.WebUrl = this.CampaignURL;
            model.ToTime = this.BattleToTime;
            model.FromTime = this.BattleFromTime;
            model.Description = Name;

            return model;
        }

        protected virtual void Parse(JSONNode node)
        {
            Name = ParseJSONValue(node, "name", null as string);
            BattleFromTime = ParseJSONValue(node, "battle_from_time", 0.0);
            BattleToTime = ParseJSONValue(node, "battle_to_time", 0.0);
            UIFlag = ParseJSONValue(node, "ui_flag", null as string);
            BannerURL = ParseJSONValue(node, "banner_url", null as string);
            CampaignURL = ParseJSONValue(node, "cp_url", null as string);
        }
    }
}
