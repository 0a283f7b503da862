/*
 * Shows a card reference list. The first Appear fetches the list from the server while the scene
 * is locked, and keeps it for reuse. Later appearances rebuild the ReferenceView from that kept
 * list without a new request. Disappear and Destroy tear the view down. The view's select and
 * appear delegates look up entries by index in the kept list. Cards with an id open a modal detail
 * controller, and thumbnails for cards without an id are disabled.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using LayoutUtils = BraleZo.ReversiD.Utils.LayoutUtils;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class ReferenceViewController : AppViewController
    {
        //=========================================================================================
        // Member
        //=========================================================================================
        private ImmutableCardReferenceListModel mReferenceList;
        /// <summary>
        /// The view currently on screen, or null; AddReferenceView replaces it and
        /// RemoveReferenceView destroys, detaches and nulls it.
        /// </summary>
        private ReferenceView mReferenceView_mc;


        //=========================================================================================
        // Constructor / Destructor
        //=========================================================================================
        public ReferenceViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.CARD_BOX_REFERENCE;
            Title = "図鑑";
        }


        //=========================================================================================
        // Public Methods
        //=========================================================================================
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // After a failed fetch this stays null, so reappearing retries the request instead of
            // building a view from nothing.
            if (mReferenceList == null) {
                RetrieveReferenceList();
            } else {
                AddReferenceView();
            }
        }

        public override void Disappear(bool animated)
        {
            RemoveReferenceView();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveReferenceView();

            base.Destroy();
        }


        /// <summary>
        /// The index is used straight on mReferenceList, so this relies on the table built from
        /// mReferenceList.CardBox keeping the same order as the list.
        /// </summary>
        private void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumbnail)
        {
            ImmutableCardModel card = mReferenceList[index].Card;
            // Only cards that have an id can open the detail modal, because it is opened by id;
            // cards without one just get an alert.
            if (card.HasId) {
                PresentModalReferenceCardDetailView(card.Id);
            } else {
                AlertsFactory.CreateUnknownReferenceCard(CameraHelper.AlertLayer);
            }
        }
        private void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumbnail)
        {
            bool hasId = mReferenceList[index].Card.HasId;
            // Enabled follows HasId, so cards the user has no id for appear disabled.
            thumbnail.Enabled = hasId;
        }
        //=========================================================================================
        // Get/Callback
        //=========================================================================================
        private void RetrieveReferenceList()
        {
            // retrieve list
            var api = new CardBoxReferenceAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutableCardReferenceListModel reference) => {
                // The success path builds the view at once but keeps input locked until
                // UNLOCK_DELAY_TIME has passed; the error path below unlocks immediately.
                Timer.SetTimeout(UNLOCK_DELAY_TIME, () => MainScene.Instance.Unlock());
                mReferenceList = reference;
                AddReferenceView();
            },(AppAPI sender, APIError apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
            });
            // The lock is taken before Send, so the Unlock in either callback always follows a
            // matching Lock.
            MainScene.Instance.Lock(true);
            api.Send();
        }

        //=========================================================================================
        // View Methods
        //=========================================================================================
        private void AddReferenceView()
        {
            // Removing first means repeated calls never leave two views stacked in mView_mc.
            RemoveReferenceView();

            mReferenceView_mc = new ReferenceView(LayoutUtils.TAB_BAR_H);
            mView_mc.addChild(mReferenceView_mc);
            // The delegates are assigned before BuildTable, so they are already set while the
            // table is built.
            mReferenceView_mc.DelegateSelectCard = DelegateSelectCard;
            mReferenceView_mc.DelegateAppearCards = DelegateAppearCards;

            mReferenceView_mc.BuildTable(mReferenceList.CardBox, CardFilter.ALL);
        }

        private void RemoveReferenceView()
        {
            if (mReferenceView_mc != null) {
                // The old view is destroyed, then detached from mView_mc, then the field is
                // nulled, so a second call is a no-op.
                mReferenceView_mc.Destroy();
                mView_mc.removeChild(mReferenceView_mc);
                mReferenceView_mc = null;
            }
        }

        //=========================================================================================
        // Modal View Methods
        //=========================================================================================

        private void PresentModalReferenceCardDetailView(string cardId, Action closeCallback=null)
        {
            // The variable is declared before the constructor call so the close lambda can capture
            // it and hand this same instance to DestroyPresentModalCardDetailView.
            CardDetailViewController controller = null; 
            controller = new CardDetailViewController(CameraHelper.ModalLayer, cardId, (CardDetailViewController sender) => {
                DestroyPresentModalCardDetailView(controller, closeCallback);
            });
            controller.Appear(true);
        }
    }
}
