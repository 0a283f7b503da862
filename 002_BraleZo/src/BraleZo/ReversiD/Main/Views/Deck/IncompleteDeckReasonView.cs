/*
 * Shows the reasons a deck is incomplete, using assets from the DECK library, with an optional
 * footer that holds an edit button and a rule button. The constructor binds the fixed parts of the
 * asset and creates both footer buttons once. Each Update call stores the footer flag, the deck
 * and the reasons, rebuilds the reason cells and then runs Layout, which reads all three. A button
 * press passes the deck from the latest Update to the callback set through SetEditCallback or
 * SetRuleCallback, so the callbacks may be set before or after Update.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;

using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Deck
{
    public class IncompleteDeckReasonView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Called with mDeck when the edit button is pressed; while it is null, presses do nothing.
        /// </summary>
        Action<ImmutableCardDeckModel> mEditDeckCallback;

        Action<ImmutableCardDeckModel> mRuleCallback;

        /// <summary>
        /// Set by Update and read by Layout to show or hide the footer; while it is false, Layout
        /// does not read mDeck.
        /// </summary>
        bool mDisplayFooter;

        ImmutableCardDeckModel mDeck;

        /// <summary>
        /// Rebuilt into cells on each Update; an entry with no matching asset produces no cell.
        /// </summary>
        List<IncompleteDeckReason> mReasons;

        UIShiftDownButton mEditButton;

        UIShiftDownButton mRuleButton;

        UIShiftDownButton mClearDeckButton;

        //コンテナ
        MovieClip mContainer_mc;

        //タイトル
        MovieClip mTitle_mc;

        //表示する理由
        DisplayObjectContainer mReasons_mc;

        //フッター
        MovieClip mFooter_mc;

        //ベース
        MovieClip mBase_mc;


        //
        // public
        //

        public IncompleteDeckReasonView()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
            // The footer buttons were created by this view in InitFooterButtons, so it destroys
            // them here.
            mEditButton.Destroy();
            mRuleButton.Destroy();
        }

        /// <summary>
        /// 編集ボタンのコールバックを設定する
        /// </summary>
        /// <param name="editDeckCallbac">EditDeckCallbac.</param>
        public void SetEditCallback(Action<ImmutableCardDeckModel> editDeckCallbac)
        {
            mEditDeckCallback = editDeckCallbac;
        }

        /// <summary>
        /// レギュレーションのコールバックを設定する
        /// </summary>
        /// <param name="ruleCallback">デッキのレギュレーションボタンが押された</param>
        public void SetRuleCallback(Action<ImmutableCardDeckModel> ruleCallback)
        {
            mRuleCallback = ruleCallback;
        }

       
        //
        // Model に依存しているので注意
        //

        /// <summary>
        /// 表示を更新する
        /// </summary>
        /// <param name="displayFooter">フッタを表示する場合は <c>true</c></param>
        /// <param name="deck">デッキ情報. レギュレーションボタンの表示の出し分けに利用する</param>
        /// <param name="reasons">編集しなければならない理由</param>
        public void Update(bool displayFooter, ImmutableCardDeckModel deck, List<IncompleteDeckReason> reasons)
        {
            // Layout reads these fields and mReasons_mc, so they are stored and the cells rebuilt
            // before it runs; with displayFooter true, deck must be non-null because Layout reads
            // its regulation text.
            mDisplayFooter = displayFooter;
            mDeck = deck;
            mReasons = reasons;
            AddReasons();
            Layout();
        }

        // override

        protected override void Layout()
        {
            base.Layout();

            // 理由のレイアウト
            mReasons_mc.y = mTitle_mc.y + mTitle_mc.height + 30;

            if (!mDisplayFooter) {
                mFooter_mc.visible = false;
                mFooter_mc.x = 0;
                mFooter_mc.y = 0;
            } else {
                mFooter_mc.visible = true;

                // With no regulation text, the rule button is hidden and the edit button moves to
                // the left edge; otherwise the edit button sits 20 to the right of the rule
                // button, for example at x 220 when the rule button is 200 wide.
                if (string.IsNullOrEmpty(mDeck.TypeInfo.RegulationText)) {
                    mRuleButton.Asset.visible = false;
                    mEditButton.Asset.x = 0;
                } else {
                    mRuleButton.Asset.visible = true;
                    mEditButton.Asset.x = mRuleButton.Asset.width + 20;
                }

                mFooter_mc.x = 0;
                // Centres the footer in the container after the buttons are placed, so a container
                // 800 wide and a footer 400 wide give x 200; the footer then sits 40 below the
                // reasons.
                mFooter_mc.x = (mContainer_mc.width - mFooter_mc.width) * 0.5f;
                mFooter_mc.y = mReasons_mc.y + mReasons_mc.height + 40;
            }

            // 背景を利用してレイアウトの縦位置を調整
            mContainer_mc.y = (mBase_mc.height - mContainer_mc.height) * 0.45f;
        }

        /// <summary>
        /// 子オブジェクトの追加
        /// </summary>
        void AddChildren()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "IncompleteDeckReasonView");
            AddAsset(asset);

            mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");
            mTitle_mc = AsMovieClip(mContainer_mc, "title_mc");

            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");

            AddFooter();
        }

        /// <summary>
        /// 理由を追加する
        /// </summary>
        void AddReasons()
        {
            // Dropping the previous cell container first stops repeated Update calls from stacking
            // old reasons.
            RemoveReasons();

            mReasons_mc = new AppDisplayObjectContainer();
            mContainer_mc.addChild(mReasons_mc);

            float posY = 0;
            for (int i = 0, imax = mReasons.Count; i < imax; ++i)
            {
                var reason = mReasons[i];

                MovieClip cell = CreateReason(reason);
                // An unmapped reason is skipped without advancing posY, so it leaves no gap.
                if (cell == null) {
                    continue;
                }

                cell.y = posY;
                mReasons_mc.addChild(cell);
                // The next cell starts 20 below the bottom of all cells added so far; a first cell
                // 100 tall at y 0 puts the second at 120.
                posY = mReasons_mc.height + 20;
            }
        }

        /// <summary>
        /// 理由を生成する
        /// </summary>
        /// <returns>生成したセル</returns>
        /// <param name="reason">理由</param>
        MovieClip CreateReason(IncompleteDeckReason reason)
        {
            // Maps each handled reason to an asset name in the DECK library; any other value
            // leaves this null and returns no cell.
            string linkage = null;

            switch (reason) {
            case IncompleteDeckReason.SHORT_CARD:
                linkage = "IncompleteType_ShortCard";
                break;

            case IncompleteDeckReason.COST_OVER:
                linkage = "IncompleteType_CostOver";
                break;

            case IncompleteDeckReason.RULE_VIOLATION:
                linkage = "IncompleteType_DeckRule";
                break;
            }

            if (linkage == null) {
                return null;
            }

            return LinkageSWF.CreateMovieClip(LinkageSWF.DECK, linkage);
        }

        /// <summary>
        /// 理由を取り除く
        /// </summary>
        void RemoveReasons()
        {
            if (mReasons_mc != null)
            {
                // The cells are not removed one by one; they are detached together with their
                // container.
                mContainer_mc.removeChild(mReasons_mc);
                mReasons_mc = null;
            }
        }

        /// <summary>
        /// 編集ボタン
        /// </summary>
        void AddFooter()
        {
            mFooter_mc = AsMovieClip(mContainer_mc, "footer_mc");
            InitFooterButtons();
        }

        void InitFooterButtons()
        {
            MovieClip asset = null;

            // 編集
            asset = AsMovieClip(mFooter_mc, "edit_btn");
            // The handler reads mDeck and the callback when the button is pressed, so it uses the
            // deck from the latest Update and the latest callback.
            mEditButton = new UIShiftDownButton(asset, sender => {
                if(mEditDeckCallback != null) {
                    mEditDeckCallback(mDeck);
                }
            });

            //　レギュレーション
            asset = AsMovieClip(mFooter_mc, "rule_btn");
            mRuleButton = new UIShiftDownButton(asset, sender => {
                if(mRuleCallback!=null) {
                    mRuleCallback(mDeck);
                }
            });
        }
    }
}
