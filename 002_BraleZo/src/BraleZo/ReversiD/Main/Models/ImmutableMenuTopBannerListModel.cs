/*
 * Holds the menu-top banners parsed from JSON: a list of banners, each unlocked after a time
 * threshold, plus an optional fixed banner that is the fallback when no threshold has been passed.
 */
using UnityEngine;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableMenuTopBannerListModel : AppModel
    {
        private List<ImmutableMenuTopBannerModel> mList = new List<ImmutableMenuTopBannerModel>();

        private ImmutableMenuTopBannerModel mRegacyBanner;

        public ImmutableMenuTopBannerListModel(JSONNode node)
        {
            Parse(node);
        }

        public ImmutableMenuTopBannerModel GetCurrentBanner(double joinTime, double now)
        {
            // Takes the banner with the largest DayThreshold whose threshold lies strictly before
            // now; with 1-day and 7-day banners and 3 days elapsed, the 1-day one wins. joinTime
            // and now must be milliseconds, like DayThreshold.
            var banner = mList
                .OrderByDescending(bnr => bnr.DayThreshold)
                .FirstOrDefault(bnr => now > joinTime + bnr.DayThreshold);

            // 日数によるバナーがなければ固定バナーの設定有無
            if (banner == null)
            {
                // Null when the node had no "menuTopBanner" and no threshold was passed.
                banner = mRegacyBanner;
            }

            return banner;
        }

        private void Parse(JSONNode node)
        {
            // 既存（常に表示）のバナー
            if (node["menuTopBanner"] != null)
            {
                mRegacyBanner = new ImmutableMenuTopBannerModel(node["menuTopBanner"]);
            }

            foreach (JSONNode bannerNode in node["menu_banner"].AsArray)
            {
                var bannerModel = new ImmutableMenuTopBannerModel(bannerNode);
                mList.Add(bannerModel);
            }
        }
    }
}
