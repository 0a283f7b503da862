/*
 * Shows the player's helper card for each of three tribes in a scrolling list and lets them view
 * that card or pick a different one. On appear it locks the scene and runs a serial routine: load
 * the tribe cell assets, fetch the deck list once into mDeckValidator, then unlock and build the
 * list. Each cell's index selects a tribe from TRIBE_ORDER, and that tribe selects the user's
 * helper card. Tapping the card opens its detail screen, and the change button pushes an edit
 * screen only if the player owns a card of that tribe. The list is torn down on Disappear and
 * Destroy, so each appearance builds it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
// ReSharper disable RedundantAssignment

namespace BraleZo.ReversiD.Main.Controllers
{
	public class HelperCardListViewController : AppViewController
    {
        public HelperCardListViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.CARD_BOX_HELPER_LIST;
            Title = "助っ人駒指定";
        }

        /// <summary>
        /// Row order of the list: cell index 0 is GOD, 1 is DEMON and 2 is DRAGON; the cell count
        /// and every index lookup below depend on this array.
        /// </summary>
        private static readonly Tribe[] TRIBE_ORDER = {Tribe.GOD, Tribe.DEMON, Tribe.DRAGON};
        
        /// <summary>
        /// Set by RetrieveDeckList and kept across appearances, so a later Appear reuses it and
        /// makes no second API call.
        /// </summary>
        private DeckValidator mDeckValidator;
        private ListView<HelperCardCell> mHelperCardListView_mc = null;

		/*=================================================*/
		/* override
		/*=================================================*/

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
			
            NavigationController.NavigationBar.HiddenDetail = true;

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // Stopping the routine first keeps its last step from adding a list view after this
            // one has been removed.
            StopAppearTask();

            RemoveListView();

            base.Disappear (animated);
        }

        public override void Destroy()
        {
            RemoveListView();
            
            base.Destroy ();
        }

		/*=================================================*/
		/* others
		/*=================================================*/

		private void StartAppearTask()
        {
            // Input stays locked until the routine's last step, or the deck-list error handler,
            // unlocks it.
            MainScene.Instance.Lock(true);

            // Cancelling an earlier routine keeps two routines from each building a list view.
            StopAppearTask();

            // Order matters: cells need the tribe cell assets and mDeckValidator before the list
            // creates them.
            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL),
                RetrieveDeckList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();

                    AddListView();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }
        
        private void AddListView()
        {
            // 以前に生成した一覧を破棄する
            RemoveListView();

            mHelperCardListView_mc = new ListView<HelperCardCell>(
                null,
                CreateHelperCardCell,
                UpdateHelperCardCell
            );
            mHelperCardListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f);
            
            var selectHelperText = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "HelperSelectText");
            mHelperCardListView_mc.AddScrollViewChild(selectHelperText, 40f, 40f);
            
            // One cell per tribe, so cell indexes run from 0 to 2 and always fall inside
            // TRIBE_ORDER.
            mHelperCardListView_mc.UpdateCellCount(TRIBE_ORDER.Length);
            
            mView_mc.addChild(mHelperCardListView_mc);
        }

        private void RemoveListView()
        {
            // The null check lets Disappear and Destroy both call this without removing the view
            // twice.
            if (mHelperCardListView_mc != null)
            {
	            mHelperCardListView_mc.Destroy();
	            mView_mc.removeChild(mHelperCardListView_mc);
                mHelperCardListView_mc = null;
            }
        }

        private HelperCardCell CreateHelperCardCell()
        {
            HelperCardCell cell = new HelperCardCell(OnSelectHelperLeaderCard, OnSelectChangeHelper);

            return cell;
        }

        private void UpdateHelperCardCell(HelperCardCell cell)
        {
            Tribe tribe = TRIBE_ORDER[cell.Index];
            // Can be null when no helper is set for the tribe; the cell receives it as is.
            var card = UserManager.Instance.User.Helper[tribe];
            cell.Update(tribe, card);
        }

        private void OnSelectHelperLeaderCard(ITableCell sender, bool isLongTouch)
        {
            Tribe tribe = TRIBE_ORDER[sender.Index];
            var targetCard = UserManager.Instance.User.Helper[tribe];
            // With no helper set for this tribe, the tap does nothing.
            if (targetCard != null)
            {
                var card = targetCard.CopyAsMutableCardModel();
                PresentNavigatablePosessionCardDetail(card, null, true, mDeckValidator, null, (saledCard) =>
                {
                    // A null result means the card was not sold, so the copy becomes the helper; a
                    // sold card is instead dropped from the validator's data. Either way the
                    // visible rows are reloaded to show the new state.
                    if (saledCard == null)
                    {
                        UserManager.Instance.ChangeHelper(card);
                        mHelperCardListView_mc.ReloadVisibleCells();
                    }
                    else
                    {
                        mDeckValidator.RemoveCardByUqId(card.UqId);
                        mHelperCardListView_mc.ReloadVisibleCells();
                    }
                });
            }
        }

        private void OnSelectChangeHelper(ITableCell sender)
        {
            var tribe = TRIBE_ORDER[sender.Index];

            // Ownership is checked against the fetched card box; without a card of this tribe an
            // alert is shown and the edit screen is not pushed.
            bool exist = mDeckValidator.CardBox.ExistTargetTribe(tribe);
            if (!exist)
            {
                string message = CommonDefinition.GetName(tribe) + "属性の駒を所持していないため、指定することができません。";
                Alerts.Alert.Create(CameraHelper.AlertLayer, null, message, null, closeLabel: "閉じる");
                return;
            }
            
            var nextScreen = new HelperCardEditViewController(NavigationController.ContentView, mDeckValidator, tribe);
            NavigationController.PushViewController(nextScreen);
        }

        private IEnumerator RetrieveDeckList()
        {
            // The deck list is fetched at most once per controller instance.
            if (mDeckValidator != null) yield break;
		
		    bool waiting = true;
        
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, deckValidator) => {
                    mDeckValidator = deckValidator;
                    waiting = false;
                },
                (sender, apiError) => {
                    // On failure the scene is unlocked here, because the routine never reaches its
                    // own Unlock; closing the error alert pops this screen.
                    MainScene.Instance.Unlock();

				    Alerts.AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
                        NavigationController.PopViewController();
                    });
                }
            );
            api.Send(DeckType.NORMAL, true, true);
        
            // Yields one frame at a time until the success callback clears waiting.
            while (waiting)
            {
                yield return null;
            }
        }
	}
}
