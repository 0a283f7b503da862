/*
 * Caches the class-info API response under GET_CLASS_INFO. Retrieve sends GetClassInfoAPI with the
 * current session and passes the result to Success, or the error to Fail.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Caches
{
    public sealed class GetClassInfoAPICache : APICache<ImmutableClassMatchModel>
    {
        // ===========================================================
        // Constructor
        // ===========================================================
        
        public GetClassInfoAPICache()
            : base()
        {
            mAPIKey = APICacheKey.GET_CLASS_INFO.ToString();
            // The interval is 5 × 60 × 1000 = 300000, compared with 120000 for the battle list.
            mCacheInterval = 5 * 60 * 1000;
        }

        // ===========================================================
        // Methods for/from SuperClasses
        // ===========================================================

        protected override void Retrieve()
        {
            GetClassInfoAPI api = new GetClassInfoAPI(Main.Models.UserManager.Instance.Session);
            api.RegisterCallback((sender, info) => {
                // Success and Fail are inherited from APICache.
                Success(info, true);
            }, (sender, apiError) => {
                Fail(apiError);
            });
            api.Send();
        }
    }
}
