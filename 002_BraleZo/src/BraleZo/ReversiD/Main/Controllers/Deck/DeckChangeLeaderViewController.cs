/*
 * Shows one deck from the shared deck list and lets the user choose its leader. A tap copies the
 * deck, moves the leader to the tapped card and sends the copy with SetDeckAPI. Only after the
 * server accepts does the shared list, and the validator if there is one, take the copy, and the
 * controller pops itself. A long touch opens the card detail modal and redraws the deck when it
 * closes. The special-info sync engine runs from Appear until Disappear or Destroy. The navigation
 * bar's style, subtitle and icon switch on whether the deck list is normal.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using AppDisplayObjectContainer = BraleZo.ReversiD.Views.AppDisplayObjectContainer;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
    public class DeckChangeLeaderViewController : AppViewController
    {
        //=========================================================================================
        // Member
        //=========================================================================================
        private MutableCardDeckListModel mDeckList;
        /// <summary>
        /// May be null; every use is guarded or handed to the detail modal as is.
        /// </summary>
        private DeckValidator mDeckValidator;
        private int mTargetDeckIndex;
        
        public DeckViewLeader mDeckView_mc;


        //=========================================================================================
        // Constructor / Destructor
        //=========================================================================================
        public DeckChangeLeaderViewController(AppDisplayObjectContainer container, MutableCardDeckListModel deckList, DeckValidator deckValidator, int deckNo, 
            float deckViewWidth, Vector2 deckViewPosition, float assetY) : base(container)
        {
            Content = Content.DECK_CHANGE_LEADER;
            Title = "リーダー変更";

            mDeckList = deckList;
            mDeckValidator = deckValidator;
            // deckNo counts from 1, so deck 1 maps to index 0; deckNo must be at least 1 and
            // within the list.
            mTargetDeckIndex = deckNo - 1;
        }


        //=========================================================================================
        // Public Methods
        //=========================================================================================
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // The sync engine is started before base.Appear and before the deck view is built.
            CardThumbnailSpecialInfo.StartSyncEngine();

            base.Appear(animated, destinationContent, navigationOptions);

            AddChangeLeaderView();
        }

        public override void Disappear(bool animated)
        {
            RemoveChangeLeaderView();
            // The view is removed before the engine is stopped, and both happen before the base
            // tears down.
            CardThumbnailSpecialInfo.StopSyncEngine();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveChangeLeaderView();
            CardThumbnailSpecialInfo.StopSyncEngine();

            base.Destroy();
        }


        //=========================================================================================
        // Preferences
        //=========================================================================================
        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Normal deck lists get the normal bar; any other list gets the event style, subtitle
            // and icon.
            if (mDeckList.IsNormal) {
                return NavigationBarStyle.NORMAL;
            } else {
                return NavigationBarStyle.EVENT;
            }
        }
        public override string PreferredNavigationBarSubTitle()
        {
            if (mDeckList.IsNormal) {
                return null;
            } else {
                return "イベント";
            }
        }
        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            if (mDeckList.IsNormal) {
                return NavigationBarTitleIcon.NONE;
            } else {
                return NavigationBarTitleIcon.UNIT;
            }
        }


        //=========================================================================================
        // Api
        //=========================================================================================
        private void RegisterEditDeck(MutableCardDeckModel editDeck)
        {
            // editDeck is a copy, so the shared list stays as it was unless this request succeeds.
            var api = new SetDeckAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutableCardDeckModel deck) {
                MainScene.Instance.Unlock();

                // The shared list takes the edited deck only after the server has accepted it.
                mDeckList.ChangeCardDeck(editDeck);

                if (mDeckValidator != null) {
                    mDeckValidator.ChangeCardDeck(editDeck);
                }

                // On success the screen closes, returning to the previous controller.
                NavigationController.PopViewController();
                    
            }, delegate (AppAPI sender, APIError apiError) {
                MainScene.Instance.Unlock();

                // ここ特殊処理！！
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                    if (APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
                        NavigationController.PopViewController();
                    } 
                }, "閉じる");
            });
            // The lock is taken before Send so each callback's Unlock matches it.
            MainScene.Instance.Lock(true);
            api.Send(editDeck);
        }


        //=========================================================================================
        // View Methods
        //=========================================================================================
        private void AddChangeLeaderView()
        {
            RemoveChangeLeaderView();

            // deck
            mDeckView_mc = new DeckViewLeader(delegate (DeckView sender, int selectedIndex, bool isLongTouch) {
                if (isLongTouch) {
                    // 長押しの場合はモーダルを表示
                    ImmutableCardModel card = mDeckList[mTargetDeckIndex][selectedIndex];
                    CardSpecialInfo specialInfo = mDeckList.GetCardSpecialInfo(card);
                    PresentModalCardDetailView(card as MutableCardModel, specialInfo, true, mDeckValidator, delegate {
                        // The deck view is redrawn from the shared list after the modal closes,
                        // picking up any change made there.
                        mDeckView_mc.Update(mDeckList[mTargetDeckIndex]);
                    });
                } else {
                    // change leader card
                    MutableCardDeckModel editDeck = mDeckList[mTargetDeckIndex].MutableCopy();
                    string cardUqId = editDeck[selectedIndex].UqId;
                    editDeck.ChangeLeaderCard(cardUqId);
                    RegisterEditDeck(editDeck);
                }
            });
            mView_mc.addChild(mDeckView_mc);
            // The view is fitted into the standard deck display rectangle before its first Update.
            mDeckView_mc.ContainInRect(DeckHelper.GetStandardDisplayRect());

            mDeckView_mc.Update(mDeckList[mTargetDeckIndex]);
        }
        /// <summary>
        /// Safe to call repeatedly: the view is destroyed, detached and nulled once, and later
        /// calls do nothing.
        /// </summary>
        private void RemoveChangeLeaderView()
        {
            if (mDeckView_mc != null) {
                mDeckView_mc.Destroy();
                mView_mc.removeChild(mDeckView_mc);
                mDeckView_mc = null;
            }
        }
    }
}
