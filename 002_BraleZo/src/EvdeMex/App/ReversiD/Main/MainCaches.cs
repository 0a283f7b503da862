using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Views.Battle;
using EvdeMex.App.ReversiD.Services;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main
{
    public class MainCaches
    {
        public MainCaches()
        {
        }

        /// <summary>
        /// ゲームデータ全般をセーブ
        /// </summary>
        public static void SaveUserCache()
        {
            // カードのキャッシュをセーブ
            EvdeMex.App.ReversiD.Caches.APICardCache.Save(true);
        }

        /// <summary>
        /// Saves the card cache before clearing, so cached card data is written out and not lost.
        /// </summary>
        public static void ClearAll()
        {
            //ユーザーデータのクリア
            ResetUserCache();

            //ビューキャッシュのクリア
            ResetViewCache();
        }

        /// <summary>
        /// Saving must come before UnsetAll, or the cached cards are dropped unsaved.
        /// </summary>
        public static void ResetUserCache()
        {
            SaveUserCache();
            APICacheTable.UnsetAll();
            EvdeMex.App.ReversiD.Caches.CardBoxStateCache.UnsetAll();
        }

        public static void ResetViewCache()
        {
            CardDetailViewController.ClearCache();
            CardThumbnail.ClearCache();
            // ImageStore may not exist yet, for example during early startup, so it is
            // null-checked.
            if (ImageStore.Instance != null) {
                ImageStore.Instance.ClearAll();
            }
            BattleTopBackgroundView.ClearLoadedTextures();
            BattleTopBannerView.ClearLoadedTextures();
        }
    }
}
