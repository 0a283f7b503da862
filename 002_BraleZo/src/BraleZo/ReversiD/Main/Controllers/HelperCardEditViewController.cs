/*
 * Lets the user choose the helper card for one tribe from a card box filtered and sorted for that
 * tribe. The original card and the selected card both start as the user's current helper for the
 * tribe. A tap changes the selection, and the checkmarks and the status view follow it. A long
 * touch opens the owned-card detail, whose sale callback adjusts both cards and may leave the
 * screen. The status view button either pops when nothing changed or registers the selection
 * through the API and then pops.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// カードBOX 編集ビュー
    /// </summary>
    public class HelperCardEditViewController : AbstractCardBoxViewController
    {
        /// <summary>
        /// 指定先駒の種族
        /// </summary>
        Tribe mTargetTribe;

        /// <summary>
        /// オリジナルカード
        /// </summary>
        ImmutableCardModel mOriginalCard;

        /// <summary>
        /// 選択中カード
        /// </summary>
        ImmutableCardModel mSelectedCard;

        /// <summary>
        /// ステータス
        /// </summary>
        SwitchCardStatusView mStatus_mc;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="container"></param>
        /// <param name="deckValidator"></param>
        public HelperCardEditViewController(DisplayObjectContainer container, DeckValidator deckValidator, Tribe targetTribe)
            : base(container, DeckType.NORMAL, deckValidator)
        {
            // The tribe drives the title, the card box states, the filter and the registration
            // request.
            mTargetTribe = targetTribe;

            // ビューコンテンツタイプ設定
            Content = Content.CARD_BOX_HELPER_EDIT;
            
            // ナビゲーション設定
            Title = "助っ人駒指定[" + CommonDefinition.GetName(this.mTargetTribe) + "]";

            // ユーザに設定されている助っ人駒をオリジナルと選択中にする
            mOriginalCard = mSelectedCard = UserManager.Instance.User.Helper[this.mTargetTribe];
        }



        /// <summary>
        /// 画面表示時の処理
        /// </summary>
        /// <param name="animated"></param>
        public override void Appear(
            bool animated,
            Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null
        )
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Hides the detail part of the navigation bar, then builds the views asynchronously.
            NavigationController.NavigationBar.HiddenDetail = true;

            StartAppearTask();
        }



        /// <summary>
        /// カードボックス状態を作成する
        /// </summary>
        /// <param name="newCardBoxState"></param>
        /// <returns></returns>
        protected override ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
        {
            // Only the NORMAL and REINFORCE states are supported, both bound to the target tribe;
            // any other state logs an error and yields null.
            switch (newCardBoxState)
            {
                case CardBoxStateType.NORMAL: return new HelperEditCardBoxNormalState(mTargetTribe);
                case CardBoxStateType.REINFORCE: return new HelperEditCardBoxReinforceState(mTargetTribe);
                default:
                {
                    Debug.LogError("subcrass override.Invalid CardBoxStateType is " + newCardBoxState);
                    return null;
                }
            }
        }



        /// <summary>
        /// 現在のフィルタ情報リストを作成する
        /// </summary>
        /// <returns></returns>
        protected override CardFilterInfoList CreateCurrentFilterInfoList()
        {
            switch (CurrentCardBoxStateType)
            {
                case CardBoxStateType.NORMAL:
                case CardBoxStateType.REINFORCE:
                {
                    // Both supported states use the helper-edit filter, built from the checked
                    // filter indexes and the target tribe.
                    return CardFilterFactory.CreateHelperEdit(mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, mTargetTribe, CurrentCardBoxStateType);
                }
                default:
                {
                    Debug.LogError("subcrass override.Invalid CurrentCardBoxStateType is " + CurrentCardBoxStateType);
                    return null;
                }
            }
        }



        /// <summary>
        /// 現在のカードソート情報を作成する
        /// </summary>
        /// <returns></returns>
        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            return CardSortInfoFactory.GetHelperCardBox(this.CurrentCardBoxStateType);
        }



        /// <summary>
        /// 代理カードをビューに追加したときに呼ばれる
        /// </summary>
        /// <param name="index"></param>
        /// <param name="thumb"></param>
        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);

            // チェック状態を更新
            thumb.Checked = mSelectedCard != null && thumb.Card.UqId == mSelectedCard.UqId;
        }



        /// <summary>
        /// カードビューの下部マージンを取得する
        /// </summary>
        /// <returns></returns>
        protected override float GetCardBoxBottomMargin()
        {
            // This is the space from the status view's y to the stage bottom, less 93 scaled by
            // the resize factor; for example, with a stage height of 960, y = 800 and scale 1, it
            // gives 160 - 93 = 67. It reads mStatus_mc, which AddViews creates first.
            return LayoutUtils.STAGE_H - mStatus_mc.y - (93 * GetResizedScale());
        }



        /// <summary>
        /// カード選択時の処理
        /// </summary>
        /// <param name="thumb"></param>
        protected override void OnSelectCard(CardThumbnail thumb)
        {
            // The index is saved before the detail opens so the same thumbnail can be reloaded
            // when it closes.
            int index = thumb.Index;

            MutableCardModel card = thumb.Card as MutableCardModel;

            if (thumb.IsLongTouch)
            {
                // 所持カード詳細用ビューへ遷移
                PresentNavigatablePosessionCardDetail(
                    card,
                    null,
                    true,
                    mDeckValidator,
                    null,
                    (ImmutableCardModel saledCard) => {
                        if (saledCard != null)
                        {
                            // 売却データ削除
                            RemoveCard(saledCard);

                            // 助っ人駒に値する駒がいなくなるケースは画面遷移で対応
                            if (!this.mDeckValidator.CardBox.ExistTargetTribe(this.mTargetTribe))
                            {
                                // If no card of the tribe is left in the box, this screen has
                                // nothing to offer and pops.
                                NavigationController.PopViewController();
                                return;
                            }

                            // 売却時にもとのカードを売却していたらオリジナルカードを空に
                            if (mOriginalCard != null && saledCard.UqId == mOriginalCard.UqId)
                            {
                                // Selling the original card clears it, so the status view no
                                // longer shows it as the current helper.
                                mOriginalCard = null;
                            }

                            // 売却時に選択中のカードだったらオリジナルカードに戻す
                            if (mSelectedCard != null && saledCard.UqId == mSelectedCard.UqId)
                            {
                                // Selling the selected card reverts the selection to the original;
                                // for example, with A as original and B selected, selling B
                                // selects A, and selling A while A is selected leaves both null.
                                mSelectedCard = mOriginalCard;
                            }

                            UpdateStatus();
                            return;
                        }
                        else
                        {
                            // With no sale, only the touched thumbnail and the status view are
                            // redrawn.
                            mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                            UpdateStatus();
                        }
                    }
                );
            }
            else
            {
                // Tapping the card that is already selected changes nothing.
                if (mSelectedCard != null && card.UqId == mSelectedCard.UqId)
                {
                    return;
                }

                mSelectedCard = thumb.Card;
                UpdateStatus();
            }
        }



        #region ビュー

        /// <summary>
        /// ステータスビューをを追加する
        /// </summary>
        protected void AddStatusView()
        {
            mStatus_mc = new SwitchCardStatusView(() => {
                // 戻る又は助っ人駒情報の変更
                if (mSelectedCard == null || mOriginalCard != null && mSelectedCard.UqId == mOriginalCard.UqId)
                {
                    NavigationController.PopViewController();
                    return;
                }

                RegisterHelper();
            });
            AddToBottomCenter(mStatus_mc, 10);

            // オリジナルカードを指定
            mStatus_mc.SetOriginalCard(mOriginalCard);

            // デッキ情報は非表示にしておく
            mStatus_mc.HideDeckStatus(true);
        }



        #endregion

        #region 実行


        /// <summary>
        /// 登場時の処理を開始する
        /// </summary>
        void StartAppearTask()
        {
            MainScene.Instance.Lock();

            // Any earlier appear task is stopped before mAppearTask is replaced.
            StopAppearTask();

            mAppearTask = Routine.Serial(
                // カードBOX 画面を作成する
                Routine.Func(() => {
                    MainScene.Instance.Unlock();

                    // ビューを表示する
                    AddViews();

                    // ステータス部分を更新する
                    UpdateStatus();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }



        /// <summary>
        /// ビューを追加する
        /// </summary>
        void AddViews()
        {
            // The status view is created before the card box because GetCardBoxBottomMargin reads
            // its y position.
            AddStatusView();
            AddTabView();
            AddCardBoxView();
        }



        /// <summary>
        /// ステータス部分を更新する
        /// </summary>
        void UpdateStatus()
        {
            // カードボックスのカードビューを更新
            mCardBoxView_mc.ReloadVisibleThumbnails();

            mStatus_mc.SetOriginalCard(mOriginalCard);
            mStatus_mc.Update(mSelectedCard, 0, 0, 0, 0);
        }



        /// <summary>
        /// 助っ人駒を指定する
        /// </summary>
        void RegisterHelper()
        {
            MainScene.Instance.Lock();

            CardBoxSetHelperAPI api = new CardBoxSetHelperAPI(UserManager.Instance.Session);
            // On success the local helper is updated and the screen pops; on failure the scene is
            // unlocked and an alert appears while the screen stays open.
            api.RegisterCallback(
                (AppAPI sender) => {
                    UserManager.Instance.ChangeHelper(mSelectedCard);
                    NavigationController.PopViewController();
                },
                (AppAPI sender, APIError apiError) => {
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(mContainer_mc, apiError, null, "閉じる");
                }
            );
            // Only reached from the status button when mSelectedCard is non-null, so its UqId is
            // available.
            api.Send(this.mTargetTribe, mSelectedCard.UqId);
        }

        #endregion
    }
}
