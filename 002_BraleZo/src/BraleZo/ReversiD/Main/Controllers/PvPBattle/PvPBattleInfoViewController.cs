/*
 * Pre-battle info screen for a PvP match. Appear keeps the device awake, plays a sound, vibrates
 * and fetches the deck lists. On success it picks the last used deck, trial or own, and falls back
 * to the first usable own deck and then to the first trial deck. It then shows PvPBattleInfoView
 * with a countdown. The view can open a deck carousel. Its confirm button commits the carousel's
 * deck through SelectDeckComplete. The ready button, or the countdown running out, goes through
 * SelectReadyComplete, which hands the deck to Controller and Ready. mDestroy makes API callbacks
 * that arrive after Destroy do nothing.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class PvPBattleInfoViewController : AbstractPvPReadyViewController
    {
        /// <summary>
        /// Default countdown length in seconds; it seeds mTimeoutSeconds, which AddInfoView passes
        /// to StartCountDown.
        /// </summary>
        public const int TIMEOUT_SECONDS_BATTLE_INFO = 30;

        private Action mErrorCallback;
        private CardDeckListModel mMyDeckList;
        private CardDeckListModel mTrialDeckList;
        private CardDeckModel mSelectedDeck;
        /// <summary>
        /// Passed unchanged to PvPBattleInfoView.
        /// </summary>
        private string mBoardId;
        private ImmutablePvPBattleOpponentModel mOpponent;
        private SelectBattleDeckViewController mDeckController;
        private PvPBattleInfoView mInfoView_mc;
        /// <summary>
        /// Set at the start of Destroy and checked by both deck fetch callbacks before they unlock
        /// the scene or build views.
        /// </summary>
        private bool mDestroy;
        private int mTimeoutSeconds = TIMEOUT_SECONDS_BATTLE_INFO;

        #region Constructor
        public PvPBattleInfoViewController(pumpkin.display.DisplayObjectContainer container, PvPReadyType type, string boardId, ImmutablePvPBattleOpponentModel opponent) : base(container)
        {
            Content = Content.PVP_BATTLE_READY;
            Title = "バトル準備";
            ReadyType = type;
            mBoardId = boardId;
            mOpponent = opponent;
        }
        #endregion
        
        #region Override method
        /// <summary>
        /// Appear
        /// </summary>
        /// <param name="animated">アニメーションするか</param>
        /// <param name="destinationContent">隠れている場合の表示用パラメーター</param>
        /// <param name="navigationOptions">ナビゲーション情報</param>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            AudioManager.PlayAudioEvent("sfx_sys060_s");
            
            VibrateService.Start(1);
            
            RetrieveDeckList();
        }

        /// <summary>
        /// Disappear
        /// </summary>
        /// <param name="animated">アニメーションするか</param>
        public override void Disappear(bool animated)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            
            RemoveInfoView();
            
            base.Disappear(animated);
        }
        
        /// <summary>
        /// Destroy
        /// </summary>
        public override void Destroy()
        {
            mDestroy = true;

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            
            RemoveSelectDeckViewController();
            RemoveInfoView();

            base.Destroy();
        }
        #endregion
        
        #region Private method
        private void AddInfoView()
        {
            RemoveInfoView();
            
            mInfoView_mc = new PvPBattleInfoView(ReadyType, mOpponent, mBoardId,
                    (bool isTimeout) =>
                    {
                        // A timeout, or no open carousel, means the player is ready, so
                        // SelectReadyComplete runs. With the carousel open, the button only
                        // confirms a deck. If the countdown ends while the carousel is open,
                        // SelectReadyComplete still first commits the shown deck through
                        // SelectDeckComplete.
                        if (mDeckController == null || isTimeout)
                        {
                            SelectReadyComplete();
                        }
                        else
                        {
                            SelectDeckComplete();
                        }
                    }, () =>
                    {
                        // Shows the opponent's leader card detail using a mutable copy of the card
                        // model.
                        PresentOthersCardDetail(mOpponent.LeaderCard.CopyAsMutableCardModel());
                    }, (int count) =>
                    {
                    }, () =>
                    {
                        AddSelectDeckViewController();
                    });
            
            mView_mc.addChild(mInfoView_mc);
            
            // The view shows the deck picked in OnDeckRetriveSuccess before the countdown starts.
            mInfoView_mc.ChangeDeck(mSelectedDeck);
            mInfoView_mc.StartCountDown(mTimeoutSeconds);
        }
        
        private void RemoveInfoView()
        {
            if (mInfoView_mc != null)
            {
                mInfoView_mc.Destroy();
                mView_mc.removeChild(mInfoView_mc);
                mInfoView_mc = null;
            }
        }

        private void AddSelectDeckViewController()
        {
            RemoveSelectDeckViewController();

            mDeckController = new SelectBattleDeckViewController(
                    CameraHelper.PvPReadyLayer,
                    false,
                    PvPReadyHelper.IsUsableTrialDeck(ReadyType),
                    mMyDeckList,
                    mTrialDeckList,
                    (BattleAreaModel)null);

            // With these settings the carousel neither saves the deck number on swipe nor allows
            // editing incomplete decks; the last used deck is saved only in SelectDeckComplete.
            mDeckController.IsDisposeDeckSWFOnDestroy = false;
            mDeckController.IsSaveDeckNoOnSwipe = false;
            mDeckController.IsIncompleteDeckEditabled = false;

            mDeckController.ContentDisplayRect = LayoutUtils.CalculateContentRect(
                    LayoutUtils.NAV_BAR_H,
                    LayoutUtils.PVP_READY_FOOTER_H);
            mDeckController.Appear(true);

            if (mInfoView_mc != null)
            {
                // Hides the plate and swaps in the deck-complete button while the carousel is
                // open; RemoveSelectDeckViewController swaps the ready-complete button back.
                mInfoView_mc.PlateHidden = true;
                mInfoView_mc.ShowDeckCompleteButton();
            }
        }
        
        private void RemoveSelectDeckViewController()
        {
            if (mDeckController != null)
            {
                mDeckController.Destroy();
                mDeckController = null;
            }

            // Restores the ready-complete button whenever this runs, even if no carousel existed.
            if (mInfoView_mc != null)
            {
                mInfoView_mc.ShowReadyCompleteButton();
            }
        }
        
        private void RetrieveDeckList()
        {
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, DeckValidator deckValidator) =>
            {
                OnDeckRetriveSuccess(deckValidator);
                    
            }, (AppAPI sender, APIError apiError) =>
            {
                OnDeckRetrieveError(apiError);
            });
            
            MainScene.Instance.Lock(true);
            // Trial decks are requested only when the ReadyType allows them, matching the check in
            // OnDeckRetriveSuccess.
            api.Send(DeckType.NORMAL, false, PvPReadyHelper.IsUsableTrialDeck(ReadyType));
        }

        private void OnDeckRetriveSuccess(DeckValidator deckValidator)
        {
            if (mDestroy)
            {
                return;
            }

            MainScene.Instance.Unlock();

            mMyDeckList = deckValidator.GetDeckListModel(DeckType.NORMAL);

            if (PvPReadyHelper.IsUsableTrialDeck(ReadyType))
            {
                mTrialDeckList = deckValidator.TrialDeckList;
            }

            // Decides from the trial list, which may be null, whether the trial list or the own
            // list was shown last.
            DeckType deckType = DeckHelper.GetDisplayDeckType(mTrialDeckList);

            if (deckType == DeckType.TRIAL_DECK)
            {
                Debug.Log("最後にお試しデッキを使用(表示)した。");

                int lastDeckNo = DeckHelper.GetLastDeckNo(mTrialDeckList);
                // Last deck numbers are 1-based; a last number of 3 selects index 2.
                mSelectedDeck = mTrialDeckList[lastDeckNo - 1];
            }
            else
            {
                Debug.Log("最後にマイデッキを使用(表示)した。");

                int lastDeckNo = DeckHelper.GetLastDeckNo(mMyDeckList);
                mSelectedDeck = mMyDeckList[lastDeckNo - 1];
            }

            // If the deck shown last is unusable, it falls back to the first usable own deck,
            // which is saved as last used. Failing that, it falls back to trial deck 1, whose
            // trial id is saved. If there are no trial decks either, only an error is logged.
            if (!mSelectedDeck.Usable())
            {
                // 未使用チェックの結果が表示されているカードセットは
                // おかしな状態にあるので、使用可能なデッキを探して表示する。
                Debug.LogWarning("デッキ不成立なので、マイデッキの使用可能デッキを探す.");

                mSelectedDeck = mMyDeckList.GetFirstUsableDeck();

                if (mSelectedDeck == null)
                {
                    if (mTrialDeckList == null || mTrialDeckList.DeckCount == 0)
                    {
                        Debug.LogError("お試しデッキが存在しない。ロジックかマスター設定がおかしい。");
                    }
                    else
                    {
                        Debug.LogWarning("マイデッキがすべて不成立なので、お試しデッキ1を採用する。");
                        mSelectedDeck = mTrialDeckList[0];

                        DeckHelper.SaveLastUseTrialDeckId(mSelectedDeck.TrialDeckId);
                    }
                }
                else
                {
                    Debug.LogWarning("マイデッキの使用可能デッキが見つかった。");
                    DeckHelper.SaveLastUseDeckNo(mMyDeckList, mSelectedDeck.No);
                }
            }

            Debug.Log("デッキ情報: " + mSelectedDeck);
            AddInfoView();
        }

        private void OnDeckRetrieveError(APIError apiError)
        {
            if (mDestroy)
            {
                return;
            }

            MainScene.Instance.Unlock();

            AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, apiError, (IAlert alert, int index) =>
            {
                // Closing the alert fails the ready flow with API_ERROR, unlike the deck selection
                // screen, which only closes it.
                FailReady(PvPFailureReason.API_ERROR);

            }, "閉じる");
        }
                
        private void SelectDeckComplete()
        {
            if (mDeckController == null)
            {
                return;
            }

            CardDeckListModel deckList = mDeckController.GetCurrentDeckList();
            // The displayed deck number is 1-based, hence no - 1 when indexing.
            int no = mDeckController.GetDisplayDeckNo();
            CardDeckModel deck = deckList[no - 1];

            // A usable deck becomes the selection and is saved as last used, by trial id or deck
            // number depending on the list. An unusable one shows the plate again and keeps the
            // earlier selection.
            if (deck.Usable())
            {
                mSelectedDeck = deckList[no - 1];

                if (deckList.IsTrial)
                {
                    DeckHelper.SaveLastUseTrialDeckId(mSelectedDeck.TrialDeckId);
                }
                else
                {
                    DeckHelper.SaveLastUseDeckNo(deckList, mSelectedDeck.No);
                }

                // 選択中のデッキ番号を画面に反映させておく(控器の初期表示の為)
                deckList.ChangeLastUseDeckNo(mSelectedDeck.No);

                mInfoView_mc.ChangeDeck(mSelectedDeck);

                mDeckController.Destroy();
            }
            else
            {
                mInfoView_mc.PlateHidden = false;
            }

            // The carousel is removed whether or not the deck was usable, which also restores the
            // ready-complete button.
            RemoveSelectDeckViewController();
        }
        
        private void SelectReadyComplete()
        {
            // Commits any open carousel choice first, so a countdown that ends mid-selection still
            // uses the shown deck if it is usable.
            SelectDeckComplete();
            
            mInfoView_mc.PlateHidden = false;
            // The info view is locked before the deck goes to Ready, so the player cannot change
            // the deck any more.
            mInfoView_mc.Lock();
            
            if (Controller == null)
            {
                // With no Controller the deck is never handed to Ready; only this error is logged.
                Debug.LogError("Controller is null");
            }
            else
            {
                Controller.SelectedDeck = mSelectedDeck;
                Ready.SetOwnDeck(Controller.SelectedDeck);
            }
        }
        #endregion
    }
}
