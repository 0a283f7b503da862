/*
 * Saves and clears cached game data. ClearAll resets the user-data caches first and the view
 * caches after them. ResetUserCache saves the card cache before it empties the API table and the
 * card-box state, so cached card data is written out before those caches are unset.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Services;
using UnityEngine;

namespace BraleZo.ReversiD.Main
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
            BraleZo.ReversiD.Caches.APICardCache.Save(true);
        }

        public static void ClearAll()
        {
            //ユーザーデータのクリア
            ResetUserCache();

            //ビューキャッシュのクリア
            ResetViewCache();
        }

        public static void ResetUserCache()
        {
            SaveUserCache();
            APICacheTable.UnsetAll();
            BraleZo.ReversiD.Caches.CardBoxStateCache.UnsetAll();
        }

        public static void ResetViewCache()
        {
            CardDetailViewController.ClearCache();
            CardThumbnail.ClearCache();
            // ImageStore is cleared only when its instance exists. The other view caches and
            // banner textures are cleared in every case.
            if (ImageStore.Instance != null) {
                ImageStore.Instance.ClearAll();
            }
            BattleTopBackgroundView.ClearLoadedTextures();
            BattleTopBannerView.ClearLoadedTextures();
        }
    }
}
