/*
 * Shows the battle top's banners in an endlessly looping, snapping scroll, and keeps a static
 * texture cache that every instance shares. Setup finds the InfiniteScroll and its ScrollRectSnap
 * and subscribes to ImageStore. It must run before UpdateBanners, which hands SetupBannerItem and
 * UpdateBannerItem to the scroll. Each time the scroll fills an item, UpdateBannerItem maps the
 * item's index onto the banner list and starts LoadBanner, which fills mLoadedTextures from
 * ImageStore or from an asset bundle. A URL image that is not ready stays in mLoadingBanners until
 * OnImageStore receives it, and Destroy drops the ImageStore subscription.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views.Battle {
    /**
	 * バトルトップのバナービュー
	 */
    public class BattleTopBannerView : UGUIView
    {
        #region [Variables]
        public bool SnapEnabled
        {
            // Reads false before Setup has found the snap component, and the setter does nothing
            // then, so callers can use this at any time.
            get { return mScrollSnap != null && mScrollSnap.enabled; }
            set
            {
                if (mScrollSnap == null)
                {
                    return;
                }
                mScrollSnap.enabled = value;
            }
        }

        private UnityAction<ITopBanner> mBannerSelectCallback = null;
        private List<ITopBanner> mBanners = new List<ITopBanner>();
        /// <summary>
        /// Holds banners whose image request is in flight. It is keyed by banner object, while the
        /// cache below is keyed by texture name, so two banners that share one image can each start
        /// a load.
        /// </summary>
        private HashSet<ITopBanner> mLoadingBanners = new HashSet<ITopBanner>();
        /// <summary>
        /// Static, so cached textures outlive any single view until ClearLoadedTextures runs; the
        /// keys come from GetTextureName.
        /// </summary>
        private static Dictionary<string, Texture> mLoadedTextures = new Dictionary<string, Texture>();
        private InfiniteScroll mInfiniteScroll = null;
        private ScrollRectSnap mScrollSnap = null;
        #endregion

        #region [Methods]
        /**
		 * セットアップ
		 * @param bannerSelectCallback バナー選択時のコールバック
		 */
        public void Setup(
            UnityAction<ITopBanner> bannerSelectCallback
        ) {
            base.Setup();

            mBannerSelectCallback = bannerSelectCallback;

            // InfiniteScrollの設定
            mInfiniteScroll = GetChildByName<InfiniteScroll>("ScrollRect");
            // The snap component sits on the same object as the scroll, and both stay null until
            // this point, which is why SnapEnabled checks for null.
            mScrollSnap = mInfiniteScroll.GetComponent<ScrollRectSnap>();

            // ここまでくると画像の差し替えは完了しているのでイベント登録を行う
            ImageStore.Instance.ImageStoreEvent += this.OnImageStore;
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Destroy()
        {
            // ImageStore is a shared instance that keeps a reference to this handler, so without
            // this call the view keeps receiving events after it is gone.
            ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
        }
        /**
		 * バナーの更新
		 * @param bannerList Bannerのリスト
		 */
        public void UpdateBanners( List<ITopBanner> bannerList )
        {
            // Keeps the caller's list object, so later changes to that list show up in
            // UpdateBannerItem and OnImageStore.
            this.mBanners = bannerList;

            // InfiniteScrollモードで更新
            mInfiniteScroll.Setup<BattleTopBannerItemView>(
                SetupBannerItem,
                UpdateBannerItem
            );

            mInfiniteScroll.enabled = true;

            // ページング用スナップを有効化
            mScrollSnap.Setup();
            mScrollSnap.enabled = true;
        }

        /// <summary>
        /// キャッシュされている画像を取得
        /// </summary>
        /// <returns></returns>
        public static bool TryGetLoadedTexture( string textureName, out Texture texture )
        {
            return mLoadedTextures.TryGetValue( textureName, out texture );
        }

        /// <summary>
        /// バナー情報からキャッシュされている画像を取得するための名前を取得
        /// バンドル名とアセット名・もしくはURLで管理している
        /// </summary>
        /// <returns>バンドル名かURLを返す</returns>
        public static string GetTextureName( ITopBanner banner )
        {
            // A bundle banner gets "bundle/asset", for example bundle "b" and asset "a" give
            // "b/a". The URL is the key only when the bundle name is null or empty.
            var textureName = !string.IsNullOrEmpty( banner.BannerBundleName ) ? ( banner.BannerBundleName + "/" + banner.BannerAssetName ) : banner.BannerUrl;
            return textureName;
        }
        /// <summary>
        /// キャッシュされている画像を消去
        /// </summary>
        public static void ClearLoadedTextures()
        {
            mLoadedTextures.Clear();
        }

        /// <summary>
        /// バナーアイテムのセットアップ（一度しか呼ばれないので各アイテムの初期化とか）
        /// </summary>
        private void SetupBannerItem( Component component )
        {
            var itemView = component as BattleTopBannerItemView;

            itemView.Setup( this.mBannerSelectCallback );
        }

        /// <summary>
        /// バナーアイテムの更新処理（InfiniteScrollに渡すやつ）
        /// </summary>
        /// <param name="index">インデックス的なやつ</param>
        /// <param name="component"></param>
        private void UpdateBannerItem( int index, Component component )
        {
            var itemView = component as BattleTopBannerItemView;

            // InfiniteScroll使う時に知っておかないといけないらしい
            if (mBanners.Count == 0 || (mBanners.Count == 1 && index != 0)) {
                itemView.gameObject.SetActive( false );
                return;
            }

            // ループ用に切り詰めた値(-1 % 6 = -1 的な事を書かないように)
            index = GetLoopIndex( index, mBanners.Count );

            var banner = this.mBanners[index];

            // Unity runs the coroutine up to its first yield right away. So a name that is already
            // cached, or an image ImageStore already holds, is in mLoadedTextures before
            // UpdateBanner below; any other texture arrives later.
            StartCoroutine( LoadBanner( banner ) );

            itemView.UpdateBanner( banner );
        }

        /// <summary>
        /// ループ用に切り詰めた値(-1 % 6 = -1 的な事を書かないように)
        /// </summary>
        private static int GetLoopIndex( int index, int max )
        {
            if (max == 0)
            {
                Debug.LogError( "ゼロで割れません！！" );
                return -1;
            }

            // The C# remainder keeps the sign of the dividend, so index -1 with max 6 gives -1
            // here and 5 after the correction, while index 7 gives 1.
            int idx = index % max;
            if (idx < 0)
            {
                idx += max;
            }
            return idx;
        }

        /// <summary>
        /// バナーを（サーバー、AssetBundle）画像取得
        /// </summary>
        /// <param name="banner"></param>
        /// <returns></returns>
        private IEnumerator LoadBanner( ITopBanner banner )
        {
            string textureName = GetTextureName( banner );

            // 同じ画像が取得済みもしくは取得中 ならキャッシュ使う
            if (mLoadedTextures.ContainsKey( textureName ) || this.mLoadingBanners.Contains( banner ))
            {
                yield break;
            }

            // Marked before any request is made, so repeated item updates during the load stop at
            // the check above.
            this.mLoadingBanners.Add( banner );

            // 外部URLなら
            if (string.IsNullOrEmpty( banner.BannerBundleName ))
            {
                // 画像をImageStoreから取得（較的新し目のやつ）
                var mat = ImageStore.Instance.GetImage( banner.BannerUrl );
                // When ImageStore does not have the image yet, the banner stays marked as loading
                // until OnImageStore fires for its URL, so no second request starts.
                if (mat != null)
                {
                    mLoadedTextures[ textureName ] = mat.mainTexture;
                    mLoadingBanners.Remove( banner );
                }

                yield break;
            }

            // バンドルからとるよ
            var req = AssetBundleUtils.LoadEventBanner( banner.BannerAssetName );
            yield return req;

            var texture = req.GetAsset<Texture>();
            if (texture != null)
            {
                mLoadedTextures[ textureName ] = texture;
            }
            // Removed even when the asset came back missing, so a later item update tries the load
            // again.
            mLoadingBanners.Remove( banner );
        }

        /// <summary>
        /// ImageStoreでの画像取得イベントが発生した時
        /// </summary>
        private void OnImageStore( object sender, ImageStoreEventArgs args )
        {
            // Only the first banner with a matching URL is updated, and events for URLs that are
            // not in the current list are ignored.
            var banner = this.mBanners.Find( b => b.BannerUrl == args.Url );
            if (banner == null)
            {
                return;
            }

            if (args.Mat != null)
            {
                var textureName = GetTextureName( banner );
                mLoadedTextures[textureName] = args.Mat.mainTexture;
            }

            // Cleared even when no material came back, which lets the next item update retry.
            mLoadingBanners.Remove(banner);
        }
        #endregion
    }
}
