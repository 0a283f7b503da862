/*
 * Holds the parameter keys, JSON-RPC method names and fixed values that the ad classes put into
 * request parameters and read back from replies, so that the request side and the parsing side
 * spell them the same way.
 */
namespace Ixdalor.Ad {
    
    
    /// <summary>
    /// These are const fields, so each value is copied into its callers when they compile, and
    /// changing one needs those callers rebuilt.
    /// </summary>
    internal class AdStrConst {
        
        public const string promotion_get = "promotion.get";
        
        public const string promotion_fireClick = "promotion.fireClick";
        
        /// <summary>
        /// AdOfferwall.GetNumberOfAds calls this method and reads result.count from the reply as
        /// the ad count, with 0 if it is missing.
        /// </summary>
        public const string promotionCount_get = "promotionCount.get";
        
        public const string textDialog = "textDialog";
        
        /// <summary>
        /// AdDataLoader sends this as adType to get raw ad data; offerWall is the adType sent when
        /// counting offerwall ads.
        /// </summary>
        public const string data = "data";
        
        public const string offerWall = "offerWall";
        
        public const string appId = "appId";
        
        public const string duid = "duid";

        /// <summary>
        /// idfa and bundleVersion are added to the request parameters only when running on iOS.
        /// </summary>
        public const string idfa = "idfa";
        
        public const string deviceType = "deviceType";
        
        public const string adType = "adType";

        public const string bundleVersion = "bundleVersion";
        
        public const string analytics = "analytics";
        
        public const string trackingId = "trackingId";
        
        public const string campaignId = "campaignId";
        
        public const string id = "id";
        
        public const string adId = "adId";
        
        /// <summary>
        /// AdDataLoader sends this key with a list of frame numbers, while AdOfferwall sends it
        /// with a single frame number as a string.
        /// </summary>
        public const string frameId = "frameId";
        
        public const string title = "title";
        
        public const string description = "description";
        
        public const string index = "index";
        
        public const string iconUrl = "iconUrl";
        
        public const string iconSize = "iconSize";
        
        public const string width = "width";
        
        public const string height = "height";
        
        public const string proceedButonLabel = "proceedButtonLabel";
        
        public const string cancelButtonLabel = "cancelButtonLabel";
        
        /// <summary>
        /// A promotion.get reply is read as result.entry, a list in which each dictionary with a
        /// non-empty id becomes one AdData.
        /// </summary>
        public const string result = "result";
        
        public const string entry = "entry";
        
        public const string startIndex = "startIndex";

        /// <summary>
        /// AdDataLoader sets count to the number of frames it has added.
        /// </summary>
        public const string count = "count";

    }
}
