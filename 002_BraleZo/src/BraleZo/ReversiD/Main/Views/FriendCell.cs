/*
 * Renders one friend entry in a table: name status, last play time, rank, comment, leader card
 * thumbnail, new badge, win/battle history and, if the asset has room, a row of helper cards. The
 * constructor stores the callbacks and then calls the virtual AddChildren, which subclasses
 * override to swap the asset or the buttons. Update fills every view from an ImmutableFriendModel
 * and can be called again; each call rebuilds the leader thumbnail. FriendCellHelper holds one
 * thumbnail per tribe (GOD, DEMON, DRAGON) in a dictionary and shows or hides each from the helper
 * model. When a callback is null, the thumbnails it would serve are locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// フレンドセル
    /// </summary>
    public class FriendCell : AbstractCell
    {
        /// <summary>
        /// カード選択を行ったときに呼ばれるコールバックメソッド
        /// </summary>
        protected Action<ITableCell> mLeaderCardCallback;

        /// <summary>
        /// かばん持ち選択を行ったときに呼ばれるコールバックメソッド
        /// </summary>
        protected Action<ITableCell, ImmutableCardModel> mHelperCardCallback;

        // UI
        protected UIShiftDownButton mButton;
        /// <summary>
        /// Rank number; Update checks it for null before writing.
        /// </summary>
        protected BitmapFontDisplay mRank_txt;
        protected CellUserCommentText mComment_txt;
        protected CellLastPlayTimeText mLastPlayTime_txt;
        /// <summary>
        /// Leader card thumbnail; AddThumbnail replaces it on every Update, and it is null until
        /// the first Update.
        /// </summary>
        protected CardThumbnail mThumb_mc;
        /// <summary>
        /// The asset's "btn" child; the Enabled setter shows it only while enabled.
        /// </summary>
        protected MovieClip mCell_btn;
        /// <summary>
        /// The asset's "disabled_mc" overlay, shown while Enabled is false; AddDisable allows it to
        /// be missing.
        /// </summary>
        protected MovieClip mDisabled_mc;
        /// <summary>
        /// Created on the first AddNewIcon and afterwards only shown or hidden.
        /// </summary>
        protected NewIcon mNewIcon_mc;
        protected BattleHistoryLabel mHistory_mc;
        /// <summary>
        /// Set only when the asset has a "helper_mc" child; otherwise it stays null, and Update and
        /// RemoveHelper check for that.
        /// </summary>
        protected FriendCellHelper mHelper_mc;

        // 名前欄のステータスアイコンを扱うビュー
        UsernameStatusView mUsernameStatus_mc;

        /// <summary>
        /// フレンドセルを生成し、初期化を行う
        /// </summary>
        public FriendCell() :
            this(null, null, null)
        {
            //NOP
        }

        /// <summary>
        /// フレンドセルを生成し、初期化を行う
        /// </summary>
        /// <param name="leaderCardCallback">カード選択処理を行ったときのコールバック処理。null可</param>
        /// <param name="selecteCallback">選択処理を行ったときのコールバック処理。null可</param>
        /// <param name="helperCardCallback">かばん持ち選択処理を行ったときのコールバック処理。null可</param>
        public FriendCell(Action<ITableCell> leaderCardCallback, Action<ITableCell> selecteCallback,
            Action<ITableCell, ImmutableCardModel> helperCardCallback = null)
            : base(selecteCallback)
        {
            this.mLeaderCardCallback = leaderCardCallback;
            // The helper callback must be stored before AddChildren, because AddHelperIfExists
            // reads it while building the helper row.
            this.mHelperCardCallback = helperCardCallback;
            AddChildren();
            Layout();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            Friend = null;
            RemoveThumbnail();
            mUsernameStatus_mc.Destroy();
            mLastPlayTime_txt.Destroy();
            mComment_txt.Destroy();
            // Returns at once when no helper row was built.
            RemoveHelper();
            base.Destroy();
        }

        /// <summary>
        /// ボタンのアクティブ状態
        /// </summary>
        public virtual bool Enabled
        {
            get { return mButton.Enabled; }
            set
            {
                // The button clip and the disabled overlay are toggled in opposite directions, so
                // only one of them is visible at a time.
                mButton.Enabled = value;
                mCell_btn.visible = value;
                mDisabled_mc.visible = !value;
            }
        }

        /// <summary>
        /// 情報の更新を行う
        /// </summary>
        /// <param name="friend">フレンド情報</param>
        /// <param name="isLastHighestClassId">リストに表示されるクラス情報にランクマッチの最高クラスを使用するか</param>
        public virtual void Update(ImmutableFriendModel friend, bool isLastHighestClassId = true)
        {
            // Friend is set first, because every following step reads from it.
            this.Friend = friend;
            // The class id shown is LastHighestClassId by default, or ClassMatchClassId when
            // isLastHighestClassId is false.
            mUsernameStatus_mc.Update(
                this.Friend.CupTitleId,
                isLastHighestClassId ? friend.LastHighestClassId : this.Friend.ClassMatchClassId,
                this.Friend.LastClassRankId,
                this.Friend.IsFriend,
                this.Friend.Username,
                this.Friend.IsOfficial);

            var now = APIClock.Instance.Now;
            // ViaTime turns the gap between the APIClock time and LastPlayTime into text, and
            // "にプレイ" ("played") is appended.
            var text = DateTimeUtils.ViaTime(now, this.Friend.LastPlayTime) + "にプレイ";
            mLastPlayTime_txt.Text = text;

            if (mRank_txt != null)
            {
                // Concatenating with string.Empty turns the rank number into its text form.
                mRank_txt.String = this.Friend.Rank + string.Empty;
            }

            mComment_txt.Text = this.Friend.UserComment;

            // AddThumbnail removes the previous thumbnail first, so repeated updates never stack
            // thumbnails.
            AddThumbnail(this.Friend.LeaderCard);

            if (Friend.IsNew)
            {
                AddNewIcon();
            }
            else
            {
                RemoveNewIcon();
            }

            mHistory_mc.Update(Friend.BattleWonCount, Friend.BattleCount);
            // The history label is right-aligned to x = 917; for example, a TotalWidth of 120
            // places it at x = 797. TotalWidth is read after the label's Update.
            mHistory_mc.x = 917 - mHistory_mc.TotalWidth;

            if (mHelper_mc != null)
            {
                // Only runs when the asset has a helper area.
                mHelper_mc.Update(this.Friend.Helper);
            }
        }

        /// <summary>
        /// フレンド情報
        /// </summary>
        public ImmutableFriendModel Friend { get; private set; }

        /// <summary>
        /// アセットの作成
        /// </summary>
        protected virtual MovieClip CreateAsset()
        {
            // Default asset; FriendRequestCell overrides this to load a different clip.
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendCell");
        }

        /// <summary>
        /// ボタンの作成
        /// </summary>
        protected virtual void AddButton()
        {
            mCell_btn = mAsset_mc.AsMovieClip("btn");

            // A tap on the cell button goes to the base class's SelectPositive.
            mButton = new UIShiftDownButton(mCell_btn, sender => SelectPositive());
            mAsset_mc.addChild(mCell_btn);
        }

        /// <summary>
        /// 子要素の追加
        /// </summary>
        protected virtual void AddChildren()
        {
            // AddAsset must come first, because every following step reads mAsset_mc or one of its
            // child clips.
            AddAsset(CreateAsset());
            AddUsernameStatus();
            AddLastPlayTime();
            AddRank();
            // The cell's current width is passed as the comment's maximum width.
            AddComment(width);
            AddButton();
            AddDisable();
            AddHistory();
            AddHelperIfExists();
        }

        /// <summary>
        /// 名前欄のステータスの追加
        /// </summary>
        protected void AddUsernameStatus()
        {
            mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
            // Fixed pixel position inside the asset; the other Add methods place their views the
            // same way.
            mUsernameStatus_mc.x = 252f;
            mUsernameStatus_mc.y = 24f;
            mAsset_mc.addChild(mUsernameStatus_mc);
        }
        /// <summary>
        /// 順位の追加
        /// </summary>
        protected void AddRank()
        {
            mRank_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1);
            mRank_txt.Size = 44;
            mRank_txt.x = 466f;
            mRank_txt.y = 96.66667f;
            mAsset_mc.addChild(mRank_txt);
        }

        /// <summary>
        /// コメントの追加
        /// </summary>
        protected void AddComment(float maxWidth)
        {
            mComment_txt = new CellUserCommentText(maxWidth, 100);
            mComment_txt.x = 50f;
            mComment_txt.y = 222f;
            mAsset_mc.addChild(mComment_txt);
        }

        /// <summary>
        /// 最終プレイ日時の追加
        /// </summary>
        protected void AddLastPlayTime()
        {
            mLastPlayTime_txt = new CellLastPlayTimeText(380f);
            mLastPlayTime_txt.x = 547f;
            mLastPlayTime_txt.y = 100f;
            mAsset_mc.addChild(mLastPlayTime_txt);
        }

        /// <summary>
        /// サムネイルの追加
        /// </summary>
        protected void AddThumbnail(ImmutableCardModel card)
        {
            // Clears the old thumbnail so that each call leaves exactly one.
            RemoveThumbnail();

            // The callback is checked at tap time, so a null callback makes the tap do nothing.
            mThumb_mc = CardThumbnail.Create(sender =>
            {
                if (mLeaderCardCallback != null)
                {
                    mLeaderCardCallback(this);
                }
            }, false, false);

            // With no leader callback, the thumbnail is locked.
            if (mLeaderCardCallback == null)
            {
                mThumb_mc.Lock(true);
            }

            mThumb_mc.Update(card, CardSort.LEVEL);
            // Added to the cell itself rather than to mAsset_mc; RemoveThumbnail removes it from
            // the same parent.
            addChild(mThumb_mc);
            mThumb_mc.x = 48f;
            mThumb_mc.y = 3f;
        }

        /// <summary>
        /// サムネイルの削除
        /// </summary>
        protected void RemoveThumbnail()
        {
            if (mThumb_mc != null)
            {
                // The thumbnail is destroyed and detached, then the field is cleared so that a
                // second call is a no-op.
                mThumb_mc.Destroy();
                removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }

        /// <summary>
        /// 新着度アイコンの追加
        /// </summary>
        protected void AddNewIcon()
        {
            // Reuses the existing icon, so at most one is ever created per cell.
            if (mNewIcon_mc != null)
            {
                mNewIcon_mc.visible = true;
                return;
            }

            mNewIcon_mc = new NewIcon(NewIconType.CELL, true);
            mNewIcon_mc.x = 837f;
            mNewIcon_mc.y = -6f;

            mAsset_mc.addChild(mNewIcon_mc);
        }

        /// <summary>
        /// 新着度アイコンの削除
        /// </summary>
        protected void RemoveNewIcon()
        {
            // Only hides the icon; it stays in the asset so that AddNewIcon can show it again.
            if (mNewIcon_mc != null)
            {
                mNewIcon_mc.visible = false;
            }
        }

        /// <summary>
        /// ディセーブル状態ボタンの追加
        /// </summary>
        protected void AddDisable()
        {
            // May be null when the asset lacks "disabled_mc", so visibility is set only when it
            // exists.
            mDisabled_mc = mAsset_mc.AsMovieClip("disabled_mc");
            if (mDisabled_mc != null)
            {
                mDisabled_mc.visible = false;
            }
        }

        /// <summary>
        /// 対戦成績の追加
        /// </summary>
        protected void AddHistory()
        {
            mHistory_mc = new BattleHistoryLabel();
            mAsset_mc.addChild(mHistory_mc);
            mHistory_mc.y = 152;
        }

        /// <summary>
        /// ヘルパー（かばん持ち）領域が存在した場合は追加を行う
        /// </summary>
        private void AddHelperIfExists()
        {
            MovieClip helperAsset_mc = mAsset_mc.AsMovieClip("helper_mc");
            // Without a "helper_mc" area, no helper row is built and mHelper_mc stays null.
            if (helperAsset_mc == null) return;

            // The helper view is attached under "base_mc", not under mAsset_mc; RemoveHelper
            // detaches it through its parent, so it need not know which clip that is.
            MovieClip baseAsset_mc = mAsset_mc.AsMovieClip("base_mc");

            // A null cell callback becomes a null helper callback, which locks every helper
            // thumbnail. Otherwise the lambda adds this cell as the first argument.
            if (mHelperCardCallback == null)
            {
                mHelper_mc = new FriendCellHelper(helperAsset_mc, null);
            }
            else
            {
                mHelper_mc = new FriendCellHelper(helperAsset_mc, card =>
                    mHelperCardCallback(this, card));
            }
            baseAsset_mc.addChild(mHelper_mc);
        }

        private void RemoveHelper()
        {
            if (mHelper_mc == null)
            {
                return;
            }

            mHelper_mc.Destroy();
            // Detaches from whichever container holds the view, after Destroy.
            mHelper_mc.parent.removeChild(mHelper_mc);
            mHelper_mc = null;
        }
    }

    /// <summary>
    /// フレンドセル下部のヘルパー（かばん持ち）のデータ配置を行うクラス
    /// </summary>
    public class FriendCellHelper : AppDisplayObjectContainer
    {
        /// <summary>
        /// カードが押された場合のコールバック処理
        /// </summary>
        private Action<ImmutableCardModel> mHelperCardCallback;

        /// <summary>
        /// 神族ヘルパー
        /// 悪魔族ヘルパー
        /// 竜族ヘルパー
        /// </summary>
        private Dictionary<Tribe, CardThumbnail> mHelperDic = new Dictionary<Tribe, CardThumbnail>();

        /// <summary>
        /// ヘルパーセルを生成し、コンポーネントの作成を行う
        /// </summary>
        /// <param name="asset">ヘルパーセルに対応するSWFのMovieClop</param>
        /// <param name="helperCardCallback">カードが押された場合に呼ばれるコールバック処理</param>
        public FriendCellHelper(MovieClip asset, Action<ImmutableCardModel> helperCardCallback = null)
            : base(asset)
        {
            // Must be set before AddHelper, because CreateCardThumbnail reads it to decide whether
            // to lock each thumbnail.
            mHelperCardCallback = helperCardCallback;
            AddHelper();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            RemoveHelper();
            base.Destroy();
        }

        /// <summary>
        /// ヘルパー情報の更新
        /// </summary>
        /// <param name="helper">ヘルパーモデル</param>
        public virtual void Update(ImmutableHelperModel helper)
        {
            // Each tribe slot is updated on its own, so slots can be shown or hidden
            // independently.
            UpdateAt(Tribe.GOD, helper);
            UpdateAt(Tribe.DEMON, helper);
            UpdateAt(Tribe.DRAGON, helper);
        }

        /// <summary>
        /// ヘルパーに使用されるカードのサムネイルを作成する
        /// </summary>
        private void AddHelper()
        {
            // Slots sit 140 px apart (x = 125, 265, 405), ordered god, demon, dragon from left to
            // right.
            CreateCardThumbnail(Tribe.GOD, 125);
            CreateCardThumbnail(Tribe.DEMON, 265);
            CreateCardThumbnail(Tribe.DRAGON, 405);
        }

        /// <summary>
        /// 指定した種族のカードサムネイル作成
        /// </summary>
        /// <param name="tribe">種族</param>
        /// <param name="toX">位置調整用のxの値</param>
        private void CreateCardThumbnail(Tribe tribe, float toX)
        {
            Action<CardThumbnail> cardSelect = sender =>
            {
                // Checked at tap time; the tapped thumbnail's current Card is what gets reported.
                if (mHelperCardCallback != null)
                {
                    mHelperCardCallback(sender.Card);
                }
            };

            var thumb = CardThumbnail.Create(cardSelect, false, false);
            // With no callback, the thumbnail is locked.
            thumb.Lock(mHelperCardCallback == null);
            thumb.x = toX;
            thumb.y = 13;
            // Shrinks the thumbnail to 62% of its size to fit the helper row.
            Scale(thumb, 0.62f);
            mAsset_mc.addChild(thumb);

            // Indexer assignment overwrites any earlier thumbnail for the same tribe.
            mHelperDic[tribe] = thumb;
        }

        /// <summary>
        /// ヘルパーに使用されるカードのサムネイルを削除する
        /// </summary>
        private void RemoveHelper()
        {
            // ToList is needed because ForEach is defined on List, not on the dictionary's value
            // collection.
            mHelperDic.Values.ToList()
                .ForEach(card =>
                {
                    card.visible = true;
                    card.Destroy();
                });
            // Empties the map, so UpdateAt after this would throw on the missing key.
            mHelperDic.Clear();
        }

        /// <summary>
        /// 指定した種族ヘルパーモデル情報の更新
        /// </summary>
        /// <param name="tribe">種族</param>
        /// <param name="helper">ヘルパーモデル</param>
        private void UpdateAt(Tribe tribe, ImmutableHelperModel helper)
        {
            // The dictionary indexer throws for an unknown tribe; AddHelper fills all three tribes
            // that Update passes.
            var card = mHelperDic[tribe];
            if (helper == null)
            {
                // A null helper model hides the slot; since Update calls this once per tribe, all
                // three slots end up hidden.
                card.visible = false;
                return;
            }

            // A null card for this tribe means no helper of that tribe: the slot is hidden and its
            // thumbnail keeps its previous card.
            var helperCard = helper[tribe];
            var isUsing = helperCard != null;
            card.visible = isUsing;
            if (isUsing)
            {
                card.Update(helperCard, CardSort.GETTIME);
            }
        }
    }
}
