/*
 * Battle list that allows clearing its one-shot message and reward data. It re-exposes the
 * class-match bonus, banners and event list as the mutable types that the base Parse creates.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;

    public class MutableBattleListModel : ImmutableBattleListModel
    {
        public MutableBattleListModel(JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// After either clear, readers get null for that property.
        /// </summary>
        public void ClearGeneralMessageList()
        {
            this.GeneralMessageList = null;
        }

        public void ClearDistRewards()
        {
            base.DistRewards = null;
        }

        /// <summary>
        /// Returns the first event area whose IsCup is true, or null when there is none.
        /// </summary>
        public MutableBattleAreaModel GetCupBattleArea()
        {
            foreach (MutableBattleAreaModel model in this.EventList)
            {
                if (model.IsCup)
                {
                    return model;
                }
            }
            return null;
        }

        public MutableClassMatchBonusModel ClassMatchBonus
        {
            get
            {
                return (base.ClassMatchBonus as MutableClassMatchBonusModel);
            }
        }

        public MutableBannerListModel BannerList
        {
            get
            {
                return (base.BannerList as MutableBannerListModel);
            }
        }

        protected MutableBattleAreaListModel EventList
        {
            get
            {
                return (base.EventList as MutableBattleAreaListModel);
            }
        }
    }
}
