/*
 * Splits one battle list response into quest areas, event areas, class-match bonus, banners,
 * general messages and distribution rewards. Sub-models receive null when the node is null. The
 * event list, bonus and banners are created as their mutable types, so MutableBattleListModel can
 * downcast them.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;
    using System.Collections.Generic;

    public class ImmutableBattleListModel : AppModel
    {
        public ImmutableBattleListModel(JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// Keeps the event areas that EventBattleHelper reports as in session now, in list order.
        /// The foreach casts each element to T, so an element of another type throws
        /// InvalidCastException.
        /// </summary>
        public List<T> GetEventListInSession<T>() where T: ImmutableBattleAreaModel
        {
            List<T> list = new List<T>();
            foreach (T local in this.EventList)
            {
                if (EventBattleHelper.IsEventInSessionNow(local))
                {
                    list.Add(local);
                }
            }
            return list;
        }

        private void Parse(JSONNode node)
        {
            this.QuestList = new ImmutableBattleAreaListModel(BattleAreaType.QUEST, (node != null) ? node["list"] : null);
            this.EventList = new MutableBattleAreaListModel(BattleAreaType.EVENT, (node != null) ? node["eventlist"] : null);
            this.ClassMatchBonus = new MutableClassMatchBonusModel((node != null) ? node["class_match"] : null);
            this.BannerList = new MutableBannerListModel((node != null) ? node["bannerlist"] : null);
            this.GeneralMessageList = new GeneralMessageListModel(node);
            this.DistRewards = new ImmutableDistRewardsModel(node);
        }

        /// <summary>
        /// True when the quest list reports no area in progress.
        /// </summary>
        public bool CompletedAllQuests
        {
            get
            {
                return (this.QuestList.ProgressArea == null);
            }
        }

        public ImmutableBattleAreaListModel QuestList { get; private set; }

        public ImmutableClassMatchBonusModel ClassMatchBonus { get; private set; }

        public ImmutableBannerListModel BannerList { get; private set; }

        public GeneralMessageListModel GeneralMessageList { get; protected set; }

        public ImmutableDistRewardsModel DistRewards { get; protected set; }

        /// <summary>
        /// Declared with the immutable type but built as MutableBattleAreaListModel in Parse.
        /// </summary>
        protected ImmutableBattleAreaListModel EventList { get; private set; }
    }
}
