/*
 * Banner list whose entries are built as MutableBannerModel through the overridden factory.
 * CreateNewSessionList makes a new list that shares the banner list reference and collects only
 * in-session banners. On the way it refreshes each one's event area bonus list.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using SimpleJSON;

    public class MutableBannerListModel : ImmutableBannerListModel
    {
        public MutableBannerListModel(JSONNode node) : base(node)
        {
        }

        protected override ImmutableBannerModel CreateBannerModel(JSONNode node)
        {
            return new MutableBannerModel(node);
        }

        public MutableBannerListModel CreateNewSessionList()
        {
            MutableBannerListModel list = new MutableBannerListModel(null);
            list.mBanners = this.mBanners;
            foreach (ImmutableBannerModel banner in this.mBanners)
            {
                MutableBannerModel model = banner as MutableBannerModel;
                if (model.InSession)
                {
                    // The bonus refresh changes the shared area object, so it is also visible
                    // through this original list.
                    list.mBannersInSession.Add(model);
                    if (model.EventArea != null)
                    {
                        model.EventArea.UpdateBonusListInSession();
                    }
                }
            }
            return list;
        }
    }
}
