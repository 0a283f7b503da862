using Ixdalor.Core.Base;
using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;
using System.Collections;
using System.Collections.Generic;

namespace Ixdalor.Ad
{
    /// <summary>
    /// The class that represents the advertisement loader.
    /// </summary>
    /// <remarks>
    /// <para>This class is a loader for the ad. You will use AdIconListView or AdPopupDialog class to display the image, you can dynamically generate notification using the advertisement of the data obtained by this loader.</para>
    /// </remarks>
    ///  <seealso cref="AdDataLoader"/>
    ///  <seealso cref="AdIconListView"/>
    ///  <seealso cref="AdPopupDialog"/>
    public class AdDataLoader
    {
        /// <summary>
        /// The delegate of the success in loading a new advertisement data.
        /// </summary>
        /// <param name="loader">The object that fired this event.</param>
        /// <param name="dataList">The successful ad data.</param>
        public delegate void ReceiveAds(AdDataLoader loader, List<AdData> dataList);

        /// <summary>
        /// The delegate of the event that failed to load a new ad data.
        /// </summary>
        /// <param name="loader">The object that fired this event.</param>
        /// <param name="error">The error causing the failure.</param>
        public delegate void FailedToReceiveAds(AdDataLoader loader, AdError error);

        /// <summary>
        /// This event is fired when the success of loading a new ad data.
        /// </summary>
        public event ReceiveAds OnReceiveAds;

        /// <summary>
        /// This event is fired when the failure of loading a new ad data.
        /// </summary>
        public event FailedToReceiveAds OnFailedToReceiveAds;

        /// <summary>
        /// Frame ids are stored as the decimal text of each FrameId value. Duplicates are kept and
        /// counted.
        /// </summary>
        private List<string> frameIds = new List<string>();

        /// <summary>Prepare a new AdDataLoader instance.</summary>
        public AdDataLoader()
        {
            // Ads are requested from index 1 unless StartIndex is changed before LoadAd.
            this.StartIndex = 1;
        }

        /// <summary>
        /// Gets or sets the startIndex.
        /// </summary>
        /// <remarks>Default is 1.</remarks>
        public int StartIndex{ get; set; }

        /// <summary>
        /// Adds the frame id to load ad.
        /// </summary>
        /// <param name="frameId">Frame id.</param>
        public void AddFrame(FrameId frameId)
        {
            this.frameIds.Add(((int)frameId).ToString());
        }

        /// <summary>
        /// Start to load the advertisement.
        /// This method returns nothing.
        /// </summary>
        /// <remarks>
        /// <para>You should be calling the this method after a new instance of AdDataLoader class is created.</para>
        /// <para>When the advertisement will be loaded correctly by this method, "OnReceiveAds" event is fired.</para>
        /// </remarks>
        public void LoadAd()
        {
            // Parameters are kept in key order. count always equals the number of AddFrame calls,
            // so with no frames the request asks for zero ads.
            SortedDictionary<string, object> epParam = new SortedDictionary<string, object>
            {
                { AdStrConst.appId, Platform.Instance.AppId },
                { AdStrConst.duid, Platform.Instance.DUID },
                { AdStrConst.deviceType, Platform.Instance.DeviceType },
                { AdStrConst.adType, AdStrConst.data },
                { AdStrConst.frameId, this.frameIds },
                { AdStrConst.startIndex, this.StartIndex },
                { AdStrConst.count, this.frameIds.Count },
                { AdStrConst.analytics, AnalyticsEvent.GetDefaultAnalyticsFields() }
            };
            // idfa and bundleVersion are sent only from iOS.
            if (Runtime.IsIOS ())
            {
                epParam.Add (AdStrConst.idfa, Platform.Instance.IDFA);
                epParam.Add (AdStrConst.bundleVersion, Platform.Instance.BundleVersion);
            }
            IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
            client.OnSuccess += delegate(Dictionary<string, object> response)
            {
                List<AdData> adDataList = this.GetAdDataList(response);
                // An empty result goes to OnFailedToReceiveAds as NO_FILL when that handler is
                // set. Without that handler, OnReceiveAds still fires with the empty list.
                if (adDataList.Count == 0 && this.OnFailedToReceiveAds != null)
                {
                    AdError error = new AdError
                    {
                        ErrorType = ErrorType.NO_FILL
                    };
                    this.OnFailedToReceiveAds(this, error);
                    return;
                }
                if (OnReceiveAds != null)
                {
                    this.OnReceiveAds(this, adDataList);
                }
            };
            client.OnError += delegate(HttpError error)
            {
                if (OnFailedToReceiveAds != null)
                {
                    this.OnFailedToReceiveAds(this, AdError.CreateAdError(error));
                }
            };
            // The literal method name matches AdStrConst.promotion_get. URLConfig.initialize must
            // have run first, or the URL is still null.
            client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, "promotion.get", epParam);
        }

        /// <summary>
        /// Only dictionary entries with a non-empty id become AdData. Other entries are skipped
        /// without error, and the list keeps the response order.
        /// </summary>
        private List<AdData> GetAdDataList(IDictionary response)
        {
            IDictionary result = DicUtil.GetDic(response, AdStrConst.result);
            IList adEntry = DicUtil.GetList(result, AdStrConst.entry);
            List<AdData> adDataList = new List<AdData>();
            foreach (object elem in adEntry)
            {
                AdData data;
                //empty element does not exist.
                if (elem is IDictionary && (!string.IsNullOrEmpty(DicUtil.GetStr((IDictionary)elem, "id", string.Empty))))
                {
                    data = new AdData((IDictionary)elem);
                    adDataList.Add(data);
                }
            }
            return adDataList;
        }

    }
	

}
