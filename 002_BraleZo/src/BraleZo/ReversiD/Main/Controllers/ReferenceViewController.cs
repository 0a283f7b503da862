/*
 * Shows the card reference book as a card-box table. On appear it loads the card-box SWF bundle
 * and fetches the reference list from the server if it is not already held. It then builds a
 * CardBoxView whose card list, sort, thumbnails and enabled state all come from delegate methods
 * that read that list. Entries whose card has no Id are shown disabled, and tapping them raises an
 * unknown-card alert instead of opening the reference detail.
 */
namespace BraleZo.ReversiD.Main.Controllers
{
    using System.Collections;
    using System.Collections.Generic;
    
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;

    public class ReferenceViewController : AppViewController
    {
        /// <summary>
        /// Null until fetched. Table indices are used directly as indices into this list.
        /// </summary>
        private ImmutableCardReferenceListModel mReferenceList;

        public ReferenceViewController (pumpkin.display.DisplayObjectContainer container) : base(container)
        {
            this.Content = Content.REFERENCE;
            this.Title = "図鑑";
        }

        public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            this.StartAppearTask();
        }

        public override void Disappear (bool animated)
        {
            this.RemoveReferenceView();
            base.Disappear(animated);
        }

        public override void Destroy ()
        {
            this.RemoveReferenceView();
            base.Destroy();
        }


        #region AppearTask

        private void StartAppearTask ()
        {
            // Any earlier appear task is stopped before the scene is locked and the new routine is
            // assigned.
            this.StopAppearTask();
            MainScene.Instance.Lock(true);

            // The bundle is loaded first, then the list is fetched. The view is built last because
            // its delegates read mReferenceList.
            this.mAppearTask = Routine.Serial(
                this.LoadSwfBundles(
                    LinkageSWF.CARD_BOX
                ),
                this.RetrieveReferenceList(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    this.AddReferenceView();
                })
            );
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private IEnumerator RetrieveReferenceList()
        {
            // A list that is already held is reused, so re-appearing does not refetch it.
            if (this.mReferenceList != null)
            {
                yield break;
            }

            var api = new CardBoxReferenceAPI(UserManager.Instance.Session);

            api.RegisterCallback(
                (sender, reference) =>
                {
                    this.mReferenceList = reference;
                },
                (sender, apiError) =>
                {
                    // The alert gets no close callback, so the controller stays. The list remains
                    // null and the loop below keeps yielding.
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer,
                        apiError,
                        null,
                        "閉じる"
                    );
                }
            );
            MainScene.Instance.Lock(true);
            api.Send();
            // Polls each frame until the success callback stores the list.
            while (this.mReferenceList == null)
            {
                yield return null;
            }
        }

        #endregion


        #region ReferenceView

        CardBoxView mReferenceView_mc;

        private void AddReferenceView ()
        {
            this.RemoveReferenceView();
            // Sized to the area between the tab bar and the navigation bar, with the header
            // hidden.
            this.mReferenceView_mc = new CardBoxView(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR);
            this.mReferenceView_mc.HeaderHidden = true;
            this.mView_mc.addChild(this.mReferenceView_mc);
            this.mReferenceView_mc.DelegateAppearCard = this.DelegateAppearCard;
            this.mReferenceView_mc.DelegateCardList = this.DelegateCardList;
            this.mReferenceView_mc.DelegateCardSort = this.DelegateCardSort;
            this.mReferenceView_mc.DelegateCreateCard = this.DelegateCreateCard;
            // The table is built only after all four delegates are assigned.
            this.mReferenceView_mc.BuildTable(false);
        }

        private void RemoveReferenceView ()
        {
            if (this.mReferenceView_mc != null) {
                this.mReferenceView_mc.Destroy();
                this.mView_mc.removeChild(this.mReferenceView_mc);
                this.mReferenceView_mc = null;
            }
        }

        private void OnSelectCard (CardThumbnail thumbnail)
        {
            int tableIndex = thumbnail.Index;
            // The thumbnail's table index selects the entry in the reference list.
            ImmutableCardModel card = this.mReferenceList[tableIndex].Card;
            // An Id opens the reference detail for that card; no Id shows the unknown-card alert.
            if (card.HasId) {
                this.PresentReferenceCardDetail(card.Id);
            }
            else {
                AlertsFactory.CreateUnknownReferenceCard(
                    CameraHelper.AlertLayer,
                    null
                );
            }
        }

        private void DelegateAppearCard (int index, CardThumbnail thumbnail)
        {
            bool isHaving = this.mReferenceList[index].Card.HasId;
            // The same HasId test disables thumbnails for cards the player has no entry for.
            thumbnail.Enabled = isHaving;
        }

        private List<ImmutableCardModel> DelegateCardList ()
        {
            return this.mReferenceList.CardList;
        }

        private CardSort DelegateCardSort()
        {
            // The reference table is always sorted by reference number.
            return CardSort.REF_NO;
        }

        private CardThumbnail DelegateCreateCard(int index)
        {
            // Each thumbnail hides its name and routes taps to OnSelectCard.
            return new ReferenceThumbnail(
                (sender) =>
                {
                    this.OnSelectCard(sender);
                },
                /* wantsShowName= */ false
            );
        }

        #endregion
    }
}
