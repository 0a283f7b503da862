/*
 * Builds one gift-box row: a reward thumbnail, title, expiry text, remaining-time text, receive
 * button and a "new" badge. Three callbacks are wired: a background tap goes to baseCallback, the
 * receive button goes through the base class's SelectPositive, and a reward tap goes to
 * cardCallback. Each is checked for null at tap time. The three text fields are taken from
 * TTFCache when added and handed back to it when removed. Update needs the current time from the
 * caller, because the remaining-time text is computed from it.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// ギフトボックスのセル
    /// </summary>
    public class GiftBoxCell : AbstractCell
    {
        /// <summary>
        /// 未開封時の受け取り期限のタイトルテキスト
        /// </summary>
        private static readonly string CELL_DURATION_TITLE_UNOPENED = "受取期限";

        /// <summary>
        /// 開封時の受け取り期限のタイトルテキスト
        /// </summary>
        private static readonly string CELL_DURATION_TITLE_OPENED = "表示期限";

        /// <summary>
        /// Reward thumbnail; tapping it calls mCardCallback.
        /// </summary>
        private RewardThumbnail mReward_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        private UnityTTFBitmapTextField mDuration_txt;
        /// <summary>
        /// Remaining-time text, recomputed on every Update from the time passed in.
        /// </summary>
        private UnityTTFBitmapTextField mRestTime_txt;
        /// <summary>
        /// Created on the first AddNew; RemoveNew hides it, and only Destroy's RemoveNew(true)
        /// destroys it.
        /// </summary>
        private NewIcon mNew_mc;

        /// <summary>
        /// Background button over the asset's "base_mc" clip.
        /// </summary>
        private UIButton mButton;
        private UIShiftDownButton mReceiveButton;
        /// <summary>
        /// Receive button clip: frame 1 for an unopened gift, frame 2 for an opened one.
        /// </summary>
        private MovieClip mReceiveButton_mc;

        private Action<ITableCell> mBaseCallback;
        private Action<ITableCell> mCardCallback;

        /// <summary>
        /// ギフトボックスのセルを生成し、コンポーネントの作成を行う
        /// </summary>
        public GiftBoxCell() : this(null, null, null)
        {
            // NOP
        }

        /// <summary>
        /// ギフトボックスのセルを生成し、コンポーネントの作成を行う
        /// </summary>
        /// <param name="baseCallback">背景が押された場合のコールバック</param>
        /// <param name="selectCallback">受け取りボタンが押された場合のコールバック</param>
        /// <param name="cardCallback">カードが押された場合のコールバック</param>
        public GiftBoxCell(Action<ITableCell> baseCallback, Action<ITableCell> selectCallback, Action<ITableCell> cardCallback)
            : base(selectCallback)
        {
            mBaseCallback = baseCallback;
            mCardCallback = cardCallback;
            AddChildren();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            // Once the callbacks are cleared, the null-checking lambdas do nothing if invoked
            // afterwards.
            mBaseCallback = null;
            mCardCallback = null;

            DestroyButton();
            DestroyReceiveButton();
            RemoveTitle();
            RemoveDuration();
            RemoveRestTime();
            RemoveReward();
            // true both hides and destroys the badge, unlike the hide-only call made from Update.
            RemoveNew(true);
            // Detaches whatever children remain before the base class is destroyed.
            removeAllChildren();
            base.Destroy();
        }

        /// <summary>
        /// 情報の更新
        /// </summary>
        /// <param name="now">現在の時刻</param>
        /// <param name="gift">ギフト情報</param>
        public void Update(double now, IGift gift)
        {
            // The gift must not be null; every line reads from it.
            mReward_mc.Update(gift.Reward);
            mTitle_txt.text = gift.Title;

            // An opened gift shows frame 2 with the button disabled; an unopened one shows frame 1
            // with the button enabled.
            mReceiveButton_mc.gotoAndStop(gift.IsOpen() ? 2 : 1);
            mReceiveButton.Enabled = !gift.IsOpen();
            // The expiry label reads "表示期限" (display deadline) for an opened gift and "受取期限"
            // (receive deadline) otherwise.
            mDuration_txt.text = DateTimeUtils.CreateDurationText(gift.ExpireTime, gift.IsOpen() ? CELL_DURATION_TITLE_OPENED : CELL_DURATION_TITLE_UNOPENED);

            mRestTime_txt.text = DateTimeUtils.RestTime(now, gift.ExpireTime, false);

            // Toggles the badge on every Update, so a reused cell never keeps a stale badge.
            if (gift.IsNew)
            {
                AddNew();
            }
            else
            {
                RemoveNew();
            }
        }

        /// <summary>
        /// 子要素の追加
        /// </summary>
        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxCell");
            asset.stopAll();
            // AddAsset must run first; every following step reads mAsset_mc.
            AddAsset(asset);

            InitButton();
            InitReceiveButton();
            AddReward();
            AddTitle();
            AddDuration();
            AddRestTime();
        }

        /// <summary>
        /// ボタンの初期化
        /// </summary>
        private void InitButton()
        {
            var asset = mAsset_mc.AsMovieClip("base_mc");
            // mBaseCallback is null with the parameterless constructor, in which case a
            // background tap does nothing.
            mButton = new UIButton(asset, sender => { if (mBaseCallback != null) mBaseCallback(this); });
        }

        /// <summary>
        /// ボタンの破棄
        /// </summary>
        private void DestroyButton()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
        }

        /// <summary>
        /// 受け取りボタンの初期化
        /// </summary>
        private void InitReceiveButton()
        {
            mReceiveButton_mc = mAsset_mc.AsMovieClip("receive_btn");
            mReceiveButton = new UIShiftDownButton(mReceiveButton_mc, sender => SelectPositive());
            // This color applies while Update has the button disabled for an opened gift.
            mReceiveButton.DisabledColor = Color.white;
        }

        /// <summary>
        /// 受け取りボタンの破棄
        /// </summary>
        private void DestroyReceiveButton()
        {
            if (mReceiveButton != null)
            {
                mReceiveButton.Destroy();
                mReceiveButton = null;
            }
        }

        /// <summary>
        /// カード獲得理由サムネイルの追加
        /// </summary>
        private void AddReward()
        {
            // The three flags are passed as given to RewardThumbnail; only the tap callback is set
            // here.
            mReward_mc = new RewardThumbnail(true, false, false,
                () => { if (mCardCallback != null) mCardCallback(this); });
            mReward_mc.x = 48;
            mReward_mc.y = 0;
            mAsset_mc.addChild(mReward_mc);
        }

        /// <summary>
        /// カード獲得理由サムネイルの削除
        /// </summary>
        private void RemoveReward()
        {
            if (mReward_mc != null)
            {
                mReward_mc.Destroy();
                mAsset_mc.removeChild(mReward_mc);
                mReward_mc = null;
            }
        }

        /// <summary>
        /// ギフトタイトルの追加
        /// </summary>
        private void AddTitle()
        {
            // Guard against adding a second title field.
            if (mTitle_txt != null) return;

            TextFormat titleTextFormat = null;
            // A text format is built only when TTFCache reports no cached field for this key;
            // otherwise null is passed to TTFCache.Get.
            if (TTFCache.Empty(TTFCacheKey.GIFTBOX_CELL))
            {
                titleTextFormat = ReversidText.CreateFormat(
                    ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK,
                    34, TextFieldAlign.LEFT, true, 1.35f);
            }

            mTitle_txt = TTFCache.Get(TTFCacheKey.GIFTBOX_CELL, titleTextFormat);
            mAsset_mc.addChild(mTitle_txt);
            mTitle_txt.width = 461;
            mTitle_txt.height = 250;
            mTitle_txt.x = 265;
            mTitle_txt.y = 36;
            mTitle_txt.mouseEnabled = false;
        }

        /// <summary>
        /// ギフトタイトルの削除
        /// </summary>
        private void RemoveTitle()
        {
            if (mTitle_txt == null) return;
            mAsset_mc.removeChild(mTitle_txt);
            // The field is detached and handed back to TTFCache instead of being destroyed.
            TTFCache.Cache(mTitle_txt);
            mTitle_txt = null;
        }

        /// <summary>
        /// ギフトの受取期限テキストの追加
        /// </summary>
        private void AddDuration()
        {
            // Guard against adding a second field, as in AddTitle.
            if (mDuration_txt != null) return;
            mDuration_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            mDuration_txt.y = 200;
            mAsset_mc.addChild(mDuration_txt);
        }

        /// <summary>
        /// ギフトの受取期限テキストの削除
        /// </summary>
        private void RemoveDuration()
        {
            if (mDuration_txt == null) return;
            // Handed back to TTFCache, then detached from the asset.
            TTFCache.Cache(mDuration_txt);
            mAsset_mc.removeChild(mDuration_txt);
            mDuration_txt = null;
        }

        /// <summary>
        /// ギフトの残り時間テキストの追加
        /// </summary>
        private void AddRestTime()
        {
            if (mRestTime_txt != null) return;
            mRestTime_txt = CreateRestTimeText();
            // Shifts the text 10 px left of the x set by CreateRestTimeText.
            mRestTime_txt.x -= 10;
            mRestTime_txt.y = 200;
            mAsset_mc.addChild(mRestTime_txt);
        }

        /// <summary>
        /// ギフトの残り時間テキストの削除
        /// </summary>
        private void RemoveRestTime()
        {
            if (mRestTime_txt == null) return;
            TTFCache.Cache(mRestTime_txt);
            mAsset_mc.removeChild(mRestTime_txt);
            mRestTime_txt = null;
        }

        /// <summary>
        /// New表記の追加
        /// </summary>
        private void AddNew()
        {
            // The badge is built and placed only once; later calls just make it visible again.
            if (mNew_mc == null)
            {
                mNew_mc = new NewIcon(NewIconType.CELL, true);
                mAsset_mc.addChild(mNew_mc);
                Scale(mNew_mc, 0.8f);
                mNew_mc.x = 665;
                mNew_mc.y = -5;
            }
            mNew_mc.visible = true;
        }

        /// <summary>
        /// New表記を削除
        /// </summary>
        private void RemoveNew(bool isDestroy = false)
        {
            // Does nothing when the badge was never created.
            if (mNew_mc == null) { return; }
            mNew_mc.visible = false;
            if (isDestroy)
            {
                mNew_mc.Destroy();
                mNew_mc = null;
            }
        }
    }
}
