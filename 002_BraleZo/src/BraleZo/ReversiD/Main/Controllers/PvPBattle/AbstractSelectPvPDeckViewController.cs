/*
 * Base for the PvP deck selection screen. On the first Appear it fetches the deck list through
 * DeckListAPI with the scene locked. It keeps the result in mDeckValidator, so later Appears
 * rebuild the views without fetching again. AddViews builds a footer, whose select button calls
 * Next and whose cancel button calls CancelReady, and a deck carousel. Each swipe in the carousel
 * toggles the footer's select button and updates Controller.SelectedDeck. Subclasses override Next
 * to act on the chosen deck. mDestroy stops API callbacks that arrive after Destroy from touching
 * the screen.
 */
using UnityEngine;
using pumpkin.text;
using pumpkin.events;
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
    public abstract class AbstractSelectPvPDeckViewController : AbstractPvPReadyViewController
    {
        protected DeckType mDeckType;
        /// <summary>
        /// Null until the first successful fetch; Appear uses this to choose between fetching and
        /// only rebuilding the views.
        /// </summary>
        protected DeckValidator mDeckValidator;
        
        /// <summary>
        /// Built by AddSelectDeckViewController; Disappear and Destroy both destroy it and set it
        /// back to null.
        /// </summary>
        private SelectBattleDeckViewController mDeckController;
        private SelectDeckViewFooter mFooter_mc;
        
        /// <summary>
        /// Set at the start of Destroy so late DeckListAPI callbacks return before unlocking the
        /// scene or building views.
        /// </summary>
        private bool mDestroy;
        /// <summary>
        /// Stored so that a footer built later also gets the value; AddFooterView applies it when
        /// the value is non-empty.
        /// </summary>
        private string mSeClickEnabled;
        
        #region Constructor
        public AbstractSelectPvPDeckViewController(pumpkin.display.DisplayObjectContainer container, DeckType deckType = DeckType.NORMAL) : base(container)
        {
            Content = Content.PVP_SELECT_DECK;
            Title = "デッキ選択";
            mDeckType = deckType;
        }
        #endregion
        
        #region IViewController implements
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
            
            if (mDeckValidator == null)
            {
                RetrieveDeckList();
            }
            else
            {
                AddViews();
            }
        }
        
        public override void Disappear(bool animated)
        {
            // Views are torn down on every Disappear and rebuilt on the next Appear from the
            // cached mDeckValidator.
            base.Disappear(animated);
            
            RemoveFooterView();
            RemoveSelectDeckViewController();
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
        }
        
        public override void Destroy()
        {
            mDestroy = true;
            
            RemoveFooterView();
            RemoveSelectDeckViewController();
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
            
            base.Destroy();
        }
        #endregion
        
        #region Public functions
        /// <summary>
        /// Stores the value even when no footer exists yet; a null or empty value leaves any
        /// existing footer's setting unchanged.
        /// </summary>
        public void SetSeClickEnabled(string seClickEnabled)
        {
            mSeClickEnabled = seClickEnabled;
            
            if (!string.IsNullOrEmpty(mSeClickEnabled) && mFooter_mc != null)
            {
                mFooter_mc.SeClickEnabled = mSeClickEnabled;
            }
        }
        #endregion
        
        #region Virtual functions
        /// <summary>
        /// Runs when the footer's select button is pressed; this base version does nothing.
        /// </summary>
        protected virtual void Next()
        {
            // overrides
        }
        #endregion
        
        #region Private functions
        /// <summary>
        /// NORMAL decks jump to the card box deck formation, and CUP and CLASS_MATCH decks are
        /// broadcast to Controller for editing. Any other type is only logged. In every case the
        /// ready flow is closed afterwards, without the flag that CloseReady(true) passes.
        /// </summary>
        private void OnSelectEditIncompleteDek(int targetDeckNo)
        {
            if (mDeckType == DeckType.NORMAL)
            {
                JumpToCardBoxDeckFormation(targetDeckNo);
            }
            else if (mDeckType == DeckType.CUP)
            {
                Controller.BroadcastEditIncompleteEventDeck(targetDeckNo);
            }
            else if (mDeckType == DeckType.CLASS_MATCH)
            {
                Controller.BroadcastEditIncompleteEventDeck(targetDeckNo);
            }
            else
            {
                Debug.LogError("Invalid DeckType");
            }
            
            CloseReady(false);
        }

        private void AddFooterView()
        {
            RemoveFooterView();
            
            // The first callback is the select button and calls Next; the second is the cancel
            // button and calls CancelReady.
            mFooter_mc = new SelectDeckViewFooter(()=>
            {
                Next();
            }, ()=>
            {
                CancelReady();
            });
            
            if (!string.IsNullOrEmpty(mSeClickEnabled))
            {
                mFooter_mc.SeClickEnabled = mSeClickEnabled;
            }
            
            mView_mc.addChild(mFooter_mc);
        }
        
        private void RemoveFooterView()
        {
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        private void AddSelectDeckViewController()
        {
            RemoveSelectDeckViewController();

            // Trial decks are offered only when the ReadyType allows them; otherwise the carousel
            // gets null for its trial list.
            var isTrial = PvPReadyHelper.IsUsableTrialDeck(ReadyType);

            mDeckController = new SelectBattleDeckViewController(
                    CameraHelper.PvPReadyLayer,
                    false,
                    isTrial,
                    mDeckValidator.TargetDeckList,
                    isTrial ? mDeckValidator.TrialDeckList : null,
                    TargetBattleArea);

            // Deck numbers are 1-based, so deckNo 2 selects deckList[1]. An unusable deck disables
            // the select button but leaves the earlier Controller.SelectedDeck as it was.
            mDeckController.SwipeDeckCallback = (ICardDeckList deckList, bool usable, int deckNo) =>
            {
                mFooter_mc.SelectButtonEnabled = usable;

                if (usable)
                {
                    Controller.SelectedDeck = deckList[deckNo - 1];
                }
            };
            
            mDeckController.EditIncompleteDeckCallback = OnSelectEditIncompleteDek;
            
            // Fits the carousel between the navigation bar and the PvP ready footer.
            mDeckController.ContentDisplayRect = LayoutUtils.CalculateContentRect(
                    LayoutUtils.NAV_BAR_H,
                    LayoutUtils.PVP_READY_FOOTER_H);
            mDeckController.Appear(true);
        }
        
        private void RemoveSelectDeckViewController()
        {
            if (mDeckController != null)
            {
                mDeckController.Destroy();
                mDeckController = null;
            }
        }
        
        private void RetrieveDeckList()
        {
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, DeckValidator deckValidator) =>
            {
                // Both callbacks check mDestroy first, so after Destroy the scene lock taken in
                // RetrieveDeckList is not released here.
                if (mDestroy)
                {
                    return;
                }
                
                MainScene.Instance.Unlock();
                
                mDeckValidator = deckValidator;
                
                AddViews();
                
            }, (AppAPI sender, APIError apiError) =>
            {
                if (mDestroy)
                {
                    return;
                }
                
                MainScene.Instance.Unlock();
                
                // On a fetch error, closing the alert closes the ready flow; no views are built.
                AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, apiError, (IAlert alert, int index) =>
                {
                    CloseReady(false);
                    
                }, "閉じる");
            });
            
            // The lock is released by whichever callback runs, unless the controller was destroyed
            // first.
            MainScene.Instance.Lock(true);
            api.Send(mDeckType, false, true);
        }

        private void AddViews()
        {
            // A missing target deck list shows an alert naming the deck type and closes the ready
            // flow when it is dismissed; the footer and carousel are not built.
            if (mDeckValidator.TargetDeckList == null)
            {
                Alert.Create(CameraHelper.PvPReadyLayer, null, "バトルに必要なデッキを取得できませんでした。\n[" + mDeckType + "]",
                      (IAlert alert, int index) =>
                      {
                          CloseReady(false);
                      }, "閉じる", "sfx_sys005");

                return;
            }
            
            AddFooterView();
            AddSelectDeckViewController();
        }
        
        /// <summary>
        /// Unlike the footer's cancel button, which calls CancelReady, the back key calls
        /// CloseReady(false), and only when HardKeyBackable permits it.
        /// </summary>
        private void OnBackEvent(object sender, HardKeyBackEventArgs args)
        {
            if (HardKeyBackable.BackablePvPReadyNavigation())
            {
                CloseReady(false);
            }
        }
        #endregion
    }
}
