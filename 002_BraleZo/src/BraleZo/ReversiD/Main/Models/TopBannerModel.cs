/*
 * Reads one top banner from JSON and decides where tapping it leads. Parse reads the shared
 * fields, then the banner type picks one helper to set the transition type and content target.
 * Gacha and cup banners transition, the training-match incentive banner takes both its URLs from
 * StaticData and opens a web view, and a notice reads its own content type and URL. Any other type
 * leaves TransitionType and ContentUrl unset. IsInSession checks a time the caller supplies
 * against the stored window.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class TopBannerModel : AppModel, ITopBanner
    {
        public TopBannerModel(JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// タイプ
        /// </summary>
        public TopBannerType Type { get; private set; }

        /// <summary>
        /// From時刻.
        /// </summary>
        private double FromTime;

        /// <summary>
        /// To時刻.
        /// </summary>
        private double ToTime;

        /// <summary>
        /// バナーURL.
        /// </summary>
        public string BannerUrl { get; private set; }

        public string BannerBundleName { get; private set; }
        public string BannerAssetName { get; private set; }

        /// <summary>
        /// 遷移タイプ
        /// </summary>
        public TopBannerTransitionType TransitionType { get; private set; }

        /// <summary>
        /// コンテンツURL.
        /// </summary>
        public string ContentUrl { get; private set; }

        /// <summary>
        /// バナー表示中であるか(date)
        /// .
        /// </summary>
        /// <returns><c>true</c> if this instance is in session; otherwise, <c>false</c>.</returns>
        public bool IsInSession(double now)
        {
            bool b = false;

            // A to_time of 0, which is also the default when missing, means no end. With from 100
            // and to 0 the banner shows for any now of 100 or more; with from 100 and to 200 it
            // shows only for now in 100..200 inclusive.
            if (this.ToTime == 0)
            {
                b = (this.FromTime <= now);
            }
            else
            {
                b = (this.FromTime <= now && this.ToTime >= now);
            }

            return b;
        }

        private void Parse(JSONNode node)
        {
            // トップバナー情報
            this.Type = ParseEnum(value: node["type"], defaultValue: TopBannerType.UNKNOWN);
            this.FromTime = ParseJSONValue<double>(node: node, key: "from_time", defaultValue: 0);
            this.ToTime = ParseJSONValue<double>(node: node, key: "to_time", defaultValue: 0);
            this.BannerUrl = ParseJSONValue<string>(node: node, key: "banner_url");

            switch (this.Type)
            {
                case TopBannerType.GACHA:
                    ParseGacha(node);
                    break;
                case TopBannerType.TRAINING_MATCH_INCENTIVE:
                    ParseTrainingMatchIncentive(node);
                    break;
                case TopBannerType.NOTICE:
                    ParseNotice(node);
                    break;
                case TopBannerType.CUP:
                    ParseCup(node);
                    break;
            }
        }
        private void ParseGacha(JSONNode node)
        {
            this.TransitionType = TopBannerTransitionType.TRANSITION;
        }
        private void ParseTrainingMatchIncentive(JSONNode node)
        {
            // Replaces the banner_url read earlier in Parse with the URL from StaticData.
            this.BannerUrl = StaticData.Instance.TrainingMatchIncentiveHomeBannerURL;
            this.ContentUrl = StaticData.Instance.TrainingMatchIncentiveURL;
            this.TransitionType = TopBannerTransitionType.WEBVIEW;
        }
        private void ParseNotice(JSONNode node)
        {
            // The "content" key decides the transition, falling back to NONE when it cannot be
            // read.
            this.TransitionType = ParseEnum(value: node["content"], defaultValue: TopBannerTransitionType.NONE);
            this.ContentUrl = ParseJSONValue<string>(node: node, key: "url");
        }
        private void ParseCup(JSONNode node)
        {
            // {{baid}}_home
            var battleArea = BattleAreaModel.Create(node: node);
            // The battle area is built from the same node only to take its Id. Id "abc" gives
            // asset "abc_home" in bundle "eventbanner/abc_home", and the Id itself becomes
            // ContentUrl.
            this.BannerAssetName = battleArea.Id + "_home";
            this.BannerBundleName = "eventbanner/" + this.BannerAssetName;
            this.TransitionType = TopBannerTransitionType.TRANSITION;
            this.ContentUrl = battleArea.Id;
        }
    }
}
