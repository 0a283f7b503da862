/*
 * Shows one corner icon for leader, helper and favourite status. When more than one applies, it
 * cycles through them in that order with a fading alpha. The Is*Card setters add or remove a type
 * in a sorted list, and each icon clip is created lazily and cached by type. Update starts a
 * per-frame handler that takes a shared counter and alpha from CardThumbnailAnimationSync, so
 * every thumbnail shows the same icon phase at the same time. Reset and Destroy stop the handler
 * and drop all icons and types.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;
    using UnityEngine;

    /// <summary>
    /// 点滅アイコン表示
    /// リーダー -> ヘルパー -> お気に入り
    /// 上記の順で、切り替わりながら表示される
    /// </summary>
    public class CardThumbnailBlinkIcon : AppDisplayObjectContainer
    {
        private enum BlinkIconType
        {
            UNKNOWN = 0,
            LEADER_CARD,    // リーダー
            HELPER_CARD,    // ヘルパー
            FAVORITE_CARD,  // お気に入り
        }

        /// <summary>
        /// Position in mTypeList of the icon now shown. It is recomputed each frame from the shared
        /// counter.
        /// </summary>
        private int mCurrentTypeIndex = 0;
        /// <summary>
        /// Active icon types, kept sorted by enum value so the cycle order stays leader, helper,
        /// favourite.
        /// </summary>
        private List<BlinkIconType> mTypeList = new List<BlinkIconType>();
        private Dictionary<BlinkIconType, MovieClip> mIconCacheList = new Dictionary<BlinkIconType, MovieClip>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CardThumbnailBlinkIcon()
            : base()
        {
            // The asset clip is made non-interactive, so the icons do not take touches meant for
            // the thumbnail.
            this.AddChildren();
        }

        #region Properties

        /// <summary>
        /// リーダーカードかそうでないか
        /// </summary>
        public bool IsLeaderCard
        {
            get { return this.mTypeList.Contains(BlinkIconType.LEADER_CARD); }
            set { this.UpdateAt(BlinkIconType.LEADER_CARD, value); }
        }

        /// <summary>
        /// ヘルパーカードかそうでないか
        /// </summary>
        public bool IsHelperCard
        {
            get { return this.mTypeList.Contains(BlinkIconType.HELPER_CARD); }
            set { this.UpdateAt(BlinkIconType.HELPER_CARD, value); }
        }

        /// <summary>
        /// お気に入りカードかそうでないか
        /// </summary>
        public bool IsFavoriteCard
        {
            get { return this.mTypeList.Contains(BlinkIconType.FAVORITE_CARD); }
            set { this.UpdateAt(BlinkIconType.FAVORITE_CARD, value); }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy() {
            this.removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            this.ResetAllIcons();

            base.Destroy();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Reset() {
            // Stops the cycling and removes every cached icon clip. The thumbnail calls this when
            // it is destroyed before reuse.
            this.removeEventListener(CEvent.ENTER_FRAME, OnUpdate);

            this.ResetAllIcons();
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update() {
            // Shows the current icon at once, then registers the frame handler. Removing it first
            // keeps repeated calls from adding the handler twice.
            this.ChangeIconDisplay();
            this.removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            this.addEventListener(CEvent.ENTER_FRAME, OnUpdate);
        }

        #endregion

        /// <summary>
        /// 子オブジェクト追加
        /// </summary>
        private void AddChildren() {
            this.AddAsset(null);
            this.AssetAsMovieClip.mouseEnabled = false;
        }

        /// <summary>
        /// 経過フレーム側の更新処理
        /// </summary>
        private void OnUpdate(CEvent e) {
            int typeLength = this.mTypeList.Count;
            if (typeLength == 0) {
                return;
            }

            // For example, with a shared count of 7 and two active types, the index is 7 % 2 = 1,
            // so the second type in sorted order is shown. The icon is only rebuilt when the index
            // changes, and on other frames only the alpha moves.
            int typeIndex = CardThumbnailAnimationSync.Count % typeLength;
            if (this.mCurrentTypeIndex != typeIndex) {
                this.mCurrentTypeIndex = typeIndex;
                this.ChangeIconDisplay();
            } else {
                this.UpdateIconAlpha();
            }
        }

        /// <summary>
        /// アイコン側のアルファ値を計算して更新する
        /// </summary>
        private void UpdateIconAlpha() {
            float alpha = 1f;
            // A single active type stays fully opaque. Only a cycling set takes the shared
            // blinking alpha.
            if(this.mTypeList.Count > 1) {
                alpha = CardThumbnailAnimationSync.CurrentAlpha;
            }
            this.mAsset_mc.alpha = alpha;
        }

        /// <summary>
        /// アイコンの表示切り替え更新
        /// </summary>
        private void ChangeIconDisplay() {
            this.UpdateIconAlpha();
            this.HideAllIcons();

            // After a type is removed the stored index can point past the end of the list. Then
            // nothing is shown until the next frame recomputes the index.
            if(this.mTypeList.Count <= this.mCurrentTypeIndex) {
                return;
            }

            this.ShowIconAt(this.mTypeList[this.mCurrentTypeIndex]);
        }

        /// <summary>
        /// アイコンの表示状態の更新
        /// </summary>
        private void UpdateAt(BlinkIconType iconType, bool enable) {
            if(enable) {
                this.AddAt(iconType);
            } else {
                this.RemoveAt(iconType);
            }
        }
        /// <summary>
        /// アイコン追加
        /// </summary>
        private void AddAt(BlinkIconType icon) {
            // Adding an existing type leaves the list unchanged, but the display is still
            // refreshed.
            if(!this.mTypeList.Contains(icon)) {
                this.mTypeList.Add(icon);
                this.mTypeList.Sort();
            }
            this.ChangeIconDisplay();
        }

        /// <summary>
        /// アイコン削除
        /// </summary>
        private void RemoveAt(BlinkIconType icon) {
            if(this.mTypeList.Contains(icon)) {
                this.mTypeList.Remove(icon);
                this.mTypeList.Sort();
            }
            // Hides the removed type's clip directly, since ChangeIconDisplay may return before
            // anything else is touched.
            this.HideIconAt(icon);
            this.ChangeIconDisplay();
        }

        /// <summary>
        /// キャッシュ済みアイコンを返す
        /// </summary>
        private MovieClip GetIconAt(BlinkIconType icon) {
            if(this.mIconCacheList.ContainsKey(icon)) {
                return this.mIconCacheList[icon];
            }
            return null;
        }

        /// <summary>
        /// 指定したアイコンを表示する
        /// </summary>
        private void ShowIconAt(BlinkIconType type) {
            switch(type) {
                case BlinkIconType.HELPER_CARD:
                    this.ShowHelperIcon();
                    break;
                case BlinkIconType.LEADER_CARD:
                    this.ShowLeaderIcon();
                    break;
                case BlinkIconType.FAVORITE_CARD:
                    this.ShowFavoriteIcon();
                    break;
            }
        }
        /// <summary>
        /// リーダーアイコンの表示処理
        /// </summary>
        private void ShowLeaderIcon() {
            // On first use the clip is created from the piece library, placed at (9, 8) and
            // cached. Later calls only make it visible again. The helper and favourite methods
            // follow the same pattern.
            var icon = this.GetIconAt(BlinkIconType.LEADER_CARD);
            if(icon != null) {
                icon.visible = true;
                return;
            }

            icon = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceLeaderCard");
            this.mAsset_mc.addChild(icon);
            icon.x = 9;
            icon.y = 8;
            this.mIconCacheList[BlinkIconType.LEADER_CARD] = icon;
        }

        /// <summary>
        /// ヘルパーアイコンの表示処理
        /// </summary>
        private void ShowHelperIcon() {
            var icon = this.GetIconAt(BlinkIconType.HELPER_CARD);
            if(icon != null) {
                icon.visible = true;
                return;
            }

            icon = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceHelperCard");
            this.mAsset_mc.addChild(icon);
            icon.x = 9;
            icon.y = 8;
            this.mIconCacheList[BlinkIconType.HELPER_CARD] = icon;
        }

        /// <summary>
        /// お気に入りアイコンを表示する
        /// </summary>
        private void ShowFavoriteIcon() {
            var icon = this.GetIconAt(BlinkIconType.FAVORITE_CARD);
            if(icon != null) {
                icon.visible = true;
                return;
            }

            icon = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceFavoriteCard");
            this.mAsset_mc.addChild(icon);
            icon.x = 9;
            icon.y = 8;
            this.mIconCacheList[BlinkIconType.FAVORITE_CARD] = icon;
        }

        /// <summary>
        /// 指定したアイコンを非表示する
        /// </summary>
        private void HideIconAt(BlinkIconType icon) {
            var iconMC = this.GetIconAt(icon);
            if(iconMC != null) {
                iconMC.visible = false;
            }
        }

        /// <summary>
        /// 表示済みのアイコンを全て非表示
        /// </summary>
        private void HideAllIcons() {
            // The keys are copied to a list before being walked.
            this.mIconCacheList.Keys.ToList().ForEach(icon => {
                this.HideIconAt(icon);
            });
        }

        /// <summary>
        /// 表示済みのアイコンを全てリセット
        /// </summary>
        private void ResetAllIcons() {
            // Detaches each cached clip from the asset and then forgets both the clips and the
            // active types, so the next Show builds new clips.
            this.mIconCacheList.Keys.ToList().ForEach(icon => {
                var iconMC = this.GetIconAt(icon);
                if(iconMC != null) {
                    this.mAsset_mc.removeChild(iconMC);
                }
            });
            this.mIconCacheList.Clear();
            this.mTypeList.Clear();
        }
    }
}
