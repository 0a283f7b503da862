/*
 * Keeps one bonus list per menu highlight target, parsed from server JSON, and turns the lists
 * into highlight flags for menu items and tabs. Update replaces all lists and notifies at once.
 * Run does an initial check and subscribes to the APIClock tick; each tick then re-filters every
 * list by the current time and raises the change event for targets whose active state flipped.
 * Stop unsubscribes. Composite properties OR the per-target flags, so a tab lights up when any of
 * its sub-items does. Parse and Check rewrite the shared static dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class MenuHighlightScheduler
    {
        /// <summary>
        /// Holds only targets whose parsed list is not always empty. A target missing here reads as
        /// disabled.
        /// </summary>
        private static Dictionary<MenuHighlightTarget, ImmutableBonusListModel> mDic =
            new Dictionary<MenuHighlightTarget, ImmutableBonusListModel>();

        /// <summary>
        /// A scratch map reused by every Check to collect the targets reported in the next event.
        /// </summary>
        private static Dictionary<MenuHighlightTarget, bool> mUpdateDic =
            new Dictionary<MenuHighlightTarget, bool>();

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check even when nobody
        /// has registered.
        /// </summary>
        private static event EventHandler<MenuHighlightEventArgs> MenuHighlighChangeEvent = (sender, e) => { };

        public static bool PowerUpEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.POWER_UP); }
        }

        public static bool EvolutionEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.EVOLUTION); }
        }

        public static bool SaleEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.SALE); }
        }

        public static bool EvoItemEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.EVOITEM); }
        }

        public static bool QuestEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.QUEST); }
        }

        public static bool EventEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.EVENT); }
        }

        public static bool PvPClassMatchEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_CLASS_MATCH); }
        }

        public static bool PvPColosseumEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_COLOSSEUM); }
        }

        public static bool PvPQuickEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_QUICK); }
        }

        public static bool PvPNearEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_NEAR); }
        }

        public static bool PvPIdEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_ID); }
        }

        public static bool PvPFriendEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.PVP_FRIEND); }
        }

        public static bool PvPFriendSearchEnabled
        {
            get { return PvPNearEnabled || PvPIdEnabled || PvPFriendEnabled; }
        }

        public static bool PvPPracticeBattleEnabled
        {
            // Example: if only PVP_QUICK is active, this is true, and so are VsPlayerEnabled and
            // TabBattleEnabled, while PvPFriendSearchEnabled stays false.
            get { return PvPNearEnabled || PvPIdEnabled || PvPFriendEnabled || PvPQuickEnabled; }
        }

        public static bool VsCpuEnabled
        {
            get { return EventEnabled || QuestEnabled; }
        }

        public static bool VsPlayerEnabled
        {
            get { return PvPColosseumEnabled || PvPClassMatchEnabled || PvPPracticeBattleEnabled; }
        }

        public static bool GachaEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.GACHA); }
        }

        public static bool TabShopEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.SHOP); }
        }

        public static bool TabCardBoxEnabled
        {
            get { return PowerUpEnabled || EvolutionEnabled || SaleEnabled || EvoItemEnabled; }
        }

        public static bool TabBattleEnabled
        {
            get { return VsCpuEnabled || VsPlayerEnabled; }
        }

        public static bool TabGachaEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.GACHA); }
        }

        public static bool TabMenuEnabled
        {
            get { return EnabledAt(MenuHighlightTarget.MENU); }
        }

        /// <summary>
        /// Replaces every list from the new JSON and forces a notification for all targets that
        /// Parse keeps. A target the new data leaves empty is dropped from mDic, so it is absent
        /// from the event and reads false afterwards.
        /// </summary>
        public static void Update(JSONNode newJSON)
        {
            Parse(newJSON);
            Check(true);
        }

        /// <summary>
        /// Checks once without forcing, then re-checks on every APIClock tick until Stop is called.
        /// </summary>
        public static void Run()
        {
            Check(false);
            APIClock.Instance.RegisterTickEvent(OnTick);
        }

        public static void Stop()
        {
            APIClock.Instance.UnregisterTickEvent(OnTick);
        }

        public static void RegisterEvent(EventHandler<MenuHighlightEventArgs> action)
        {
            // Removing the handler first keeps it from being attached twice, so registering the
            // same delegate repeatedly still calls it once per event.
            UnregisterEvent(action);
            MenuHighlighChangeEvent += action;
        }

        public static void UnregisterEvent(EventHandler<MenuHighlightEventArgs> action)
        {
            MenuHighlighChangeEvent -= action;
        }

        public static void Check()
        {
            Check(true);
        }

        // forceUpdate が true なら比較に関係なく必ずイベント実行
        private static void Check(bool forceUpdate)
        {
            mUpdateDic.Clear();

            // The keys are copied to a list so that entries of mDic can be replaced inside the
            // loop.
            mDic.Keys.ToList().ForEach(key =>
            {
                var oldList = mDic[key];
                var currentExists = oldList.Exist;
                // CreateNewList derives a list for the current server time. Only its Exist value
                // is compared with the stored list's.
                var newList = oldList.CreateNewList(APIClock.Instance.Now);
                var existsAfterFilter = newList.Exist;

                // When nothing flipped and no force is requested, the old list stays in mDic. For
                // example, a bonus whose window ends at this tick goes from Exist true to false,
                // is reported as false, and its filtered list is stored.
                if (currentExists != existsAfterFilter || forceUpdate)
                {
                    mUpdateDic[key] = existsAfterFilter;
                    mDic[key] = newList;
                }
            });

            if (mUpdateDic.Count > 0)
            {
                MenuHighlighChangeEvent(null, new MenuHighlightEventArgs(mUpdateDic));
            }
        }

        private static void Parse(JSONNode node)
        {
            mDic.Clear();
            mUpdateDic.Clear();

            // Walks the enum values from POWER_UP up to 15 and looks each up in the JSON by its
            // lower-cased name, so POWER_UP reads the key power_up. A null node yields lists built
            // from null.
            for (var i = (int)MenuHighlightTarget.POWER_UP; i < 16; i++)
            {
                var target = (MenuHighlightTarget)i;
                var key = target.ToString().ToLower();

                var newList = new ImmutableBonusListModel(
                    APIClock.Instance.Now,
                    node != null ? node[key] : null);

                if (!newList.IsAlwaysEmpty)
                {
                    mDic[target] = newList;
                }
            }
        }

        private static ImmutableBonusListModel GetBonusListAt(MenuHighlightTarget target)
        {
            if (! mDic.ContainsKey(target))
            {
                return null;
            }

            return mDic[target];
        }

        /// <summary>
        /// An unknown target gets null from GetBonusListAt and therefore reads false.
        /// </summary>
        private static bool EnabledAt(MenuHighlightTarget target)
        {
            var listModel = GetBonusListAt(target);
            return listModel != null ? listModel.Exist : false;
        }

        private static void OnTick(object sender, APIClockEventArgs args)
        {
            Check(false);
        }
    }
}
