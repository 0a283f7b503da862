/*
 * Caches the battle-list API response under the BATTLE_LIST key. Retrieve sends BattleListAPI with
 * the current session and reports the result to the base class through Success or Fail. The static
 * ClearCache removes the stored entry under the same key string.
 */
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
    public sealed class BattleListAPICache : APICache<MutableBattleListModel>
    {
        // ===========================================================
        // Constant
        // ===========================================================

        private const APICacheKey KEY = APICacheKey.BATTLE_LIST;

        // ===========================================================
        // Constructor
        // ===========================================================

        public BattleListAPICache()
        {
            // This key string must match the one ClearCache removes, which is why both come from
            // KEY.
            mAPIKey = KEY.ToString();
            // The interval is 120 × 1000 = 120000. GetClassInfoAPICache uses 300000, so
            // battle-list entries go stale sooner.
            mCacheInterval = 120L * 1000L;
        }

        // ===========================================================
        // Methods
        // ===========================================================

        public static void ClearCache()
        {
            // Static, so callers can drop the cached list without an instance.
            APICacheTable.Unset(KEY.ToString());
        }

        // ===========================================================
        // Methods for/from SuperClasses
        // ===========================================================

        protected override void Retrieve()
        {
            // Uses the session held by UserManager at the moment the cache asks for fresh data.
            BattleListAPI api = new BattleListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, battles) => {
                // The second argument to Success is true, the same as in GetClassInfoAPICache.
                Success(battles, true);
            }, (sender, apiError) => {
                Fail(apiError);
            });
            api.Send();
        }
    }
}
