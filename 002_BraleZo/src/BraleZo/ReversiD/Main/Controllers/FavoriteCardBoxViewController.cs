/*
 * Lets the player pick up to six favorite cards from the card box and register them with the
 * server. The constructor takes two separate copies of the user's favorites. mRecoveryList keeps
 * the starting state, and mEdittingList changes with each tap. Every edit goes into the user model
 * at once through Update, so sorting and thumbnail marks follow live data. Dismiss puts
 * mRecoveryList back unless RegisterFavorites succeeded. Views are built only after the appear
 * task has loaded the bundles and the deck list, and Disappear removes the status view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using pumpkin;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class FavoriteCardBoxViewController : AbstractCardBoxViewController
    {
        /// <summary>
        /// Cap on mEdittingList. Check refuses a pick once the count reaches it, and IsMaxSelected
        /// uses it for the disabled marks and the message.
        /// </summary>
        public const int MAX_SELECT_CARDS = 6;

        Action mDismissCallback;
        /// <summary>
        /// Set only by a successful registration. Dismiss reads it to decide whether the live edits
        /// must be rolled back.
        /// </summary>
        bool mSetFavoriteSuccess;
        /// <summary>
        /// Snapshot of the favorites when the screen opened. ToList makes it a list of its own,
        /// apart from mEdittingList, so edits never change it.
        /// </summary>
        List<ImmutableCardModel> mRecoveryList;
        List<ImmutableCardModel> mEdittingList;

        FavoriteCardBoxStatusView mStatus_mc;
        
        public FavoriteCardBoxViewController(DisplayObjectContainer container, Action dismissCallback) : base( container, DeckType.NORMAL )
        {
            Content = Content.FAVORITE;
            Title = "お気に入り選択";
            mRecoveryList = UserManager.Instance.User.Favorite.ToList();
            mEdittingList = UserManager.Instance.User.Favorite.ToList();
            mDismissCallback = dismissCallback;
        }

        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );
            StartAppearTask();
        }

        public override void Disappear( bool animated )
        {
            base.Disappear( animated );
            RemoveStatusView();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.FAVORITE;
        }

        /// <summary>
        /// Rolls the user's favorites back to the snapshot when nothing was registered, then
        /// reports whether the stored favorites differ from the snapshot. It compares by UqId and
        /// by position, so the same cards in a new order count as a change. For example, a snapshot
        /// of A,B and saved favorites of B,A returns true at index 0.
        /// </summary>
        public bool Dismiss()
        {
            if( !mSetFavoriteSuccess )
            {
                UserManager.Instance.ChangeFavorites( mRecoveryList );
            }

            List<ImmutableCardModel> list = UserManager.Instance.User.Favorite.ToList();
            if( mRecoveryList.Count != list.Count )
            {
                return true;
            }

            for( int i = 0; i < mRecoveryList.Count; i++ )
            {
                if( mRecoveryList[i].UqId != list[i].UqId )
                {
                    return true;
                }
            }

            return false;
        }

        protected override bool ContentNavigationBarShadowRequired()
        {
            return false;
        }

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            return CardSortInfoFactory.GetFavoriteCardBox( CurrentCardBoxStateType );
        }

        /// <summary>
        /// Space under the card box, measured from the status view's top down to the stage bottom,
        /// less 10. mStatus_mc must exist by then, and AddViews adds it before the card box.
        /// </summary>
        protected override float GetCardBoxBottomMargin()
        {
            return LayoutUtils.STAGE_H - mStatus_mc.y - 10f;
        }

        protected override float GetContentBottomMargin()
        {
            return LayoutUtils.FOOTER_CLOSE_H;
        }

        /// <summary>
        /// A long press opens the card detail instead of toggling. A normal tap moves the card into
        /// or out of mEdittingList.
        /// </summary>
        protected override void OnSelectCard( CardThumbnail thumb )
        {
            if( thumb.IsLongTouch )
            {
                PresentCardDetail( thumb );
                return;
            }

            if( thumb.Checked )
            {
                Uncheck( thumb.Card );
            }
            else
            {
                Check( thumb.Card );
            }
        }

        protected override void DelegateAppearCard( int index, CardThumbnail thumb )
        {
            UpdateThumbnail( thumb );
        }

        /// <summary>
        /// Checked and IsFavoriteCard both come from membership in mEdittingList by UqId, so
        /// unsaved picks show at once.
        /// </summary>
        protected override void UpdateThumbnail( CardThumbnail thumb )
        {
            base.UpdateThumbnail( thumb );

            thumb.IsFavoriteCard = mEdittingList.Any( ( ImmutableCardModel card ) => ( card.UqId == thumb.Card.UqId ) );
            thumb.Checked        = mEdittingList.Any( ( ImmutableCardModel card ) => ( card.UqId == thumb.Card.UqId ) );

            // Once the limit is reached every unchecked thumbnail is marked MAX_SELECTED;
            // Check() still blocks the seventh pick.
            if( IsMaxSelected() && !thumb.Checked )
            {
                thumb.DisableReason = CardDisableReason.MAX_SELECTED;
            }
            else
            {
                thumb.DisableReason = CardDisableReason.OK;
            }
        }

        /// <summary>
        /// Locks the scene, then runs bundle loading, deck retrieval and view creation in order.
        /// The unlock sits in the last step, so the scene stays locked until the views exist. Any
        /// running appear task is stopped first so two never overlap.
        /// </summary>
        void StartAppearTask()
        {
            MainScene.Instance.Lock();

            StopAppearTask();
            mAppearTask = Routine.Serial(
                LoadSwfBundles( new string[][] { LinkageSWF.CARD_BOX, LinkageSWF.FAVORITE_SELECTION } ),
                RetrieveDeckList(),
                Routine.Func( () =>
                {
                    MainScene.Instance.Unlock();
                    AddViews();
                    UpdateMaxSelectMessage();
                } )
            );
            UnityUtils.StartCoroutine( mAppearTask );
        }

        void AddViews()
        {
            AddStatusView();
            AddTabView();
            AddCardBoxView();
        }

        void AddStatusView()
        {
            // The first callback registers the picks and the second clears them. Both act on
            // mEdittingList, which is the same list the status view is given.
            mStatus_mc = new FavoriteCardBoxStatusView( mEdittingList, ( FavoriteCardBoxStatusView sender ) =>
                {
                    RegisterFavorites();
                }, ( FavoriteCardBoxStatusView sender ) =>
                {
                    ClearSelectionCards();
                } );
            AddToBottomCenter( mStatus_mc, -15f );
        }

        void RemoveStatusView()
        {
            if( mStatus_mc == null )
            {
                return;
            }

            mStatus_mc.Destroy();
            mStatus_mc.parent.removeChild( mStatus_mc );
            mStatus_mc = null;
        }

        void PresentCardDetail( CardThumbnail thumb )
        {
            // When the detail closes, only the thumbnail at that card's index is reloaded.
            PresentPosessionCardDetail( thumb.Card as MutableCardModel, null, true, () =>
                {
                    mCardBoxView_mc.ReloadVisibleThumbnailAtIndex( thumb.Index );
                });

        }

        /// <summary>
        /// An empty selection is refused with an alert before any request. On success,
        /// mSetFavoriteSuccess stops Dismiss from rolling back, and the dismiss callback closes the
        /// screen. On failure the scene is unlocked and the edits stay, so the player can try
        /// again.
        /// </summary>
        void RegisterFavorites()
        {
            if( mEdittingList.Count == 0 )
            {
                AlertsFactory.CreateSelectFavoriteShort( CameraHelper.AlertLayer );
                return;
            }

            MainScene.Instance.Lock();

            CardBoxSetFavoriteAPI api = new CardBoxSetFavoriteAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender ) =>
                {
                    MainScene.Instance.Unlock();
                    mSetFavoriteSuccess = true;
                    UserManager.Instance.ChangeFavorites( mEdittingList );
                    mDismissCallback();
                }, ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, null, "閉じる" );
                } );
            api.Send( mEdittingList );
        }

        void ClearSelectionCards()
        {
            // Clears the picks without a server call. The rollback in Dismiss still applies until
            // a registration succeeds.
            mEdittingList.Clear();
            mStatus_mc.ClearAll();
            Update();
        }

        void Check( ImmutableCardModel card )
        {
            // Check is reached only for unchecked thumbnails, so a card is not added twice.
            if( mEdittingList.Count >= MAX_SELECT_CARDS )
            {
                AlertsFactory.CreateCantFavoriteForTooMany( CameraHelper.AlertLayer, MAX_SELECT_CARDS );
                return;
            }

            mEdittingList.Add( card );
            mStatus_mc.AddCard( card );
            Update();
        }

        void Uncheck( ImmutableCardModel card )
        {
            // Removes every entry with this UqId, which matches how UpdateThumbnail decides that a
            // card is checked.
            mEdittingList.RemoveAll( ( ImmutableCardModel item ) =>
                    {
                        return ( item.UqId == card.UqId );
                    } );
            mStatus_mc.RemoveCard( card );
            Update();
        }

        /// <summary>
        /// Pushes the edits into the user model. When the box is sorted by favorite, the order
        /// depends on the picks, so the whole box is re-sorted. Otherwise only the visible
        /// thumbnails are refreshed in place.
        /// </summary>
        void Update()
        {
            UserManager.Instance.ChangeFavorites( mEdittingList );

            if( GetCurrentCardSort() == CardSort.FAVORITE )
            {
                ResortCardBox();
            }
            else
            {
                CardThumbnail[] thumbs = mCardBoxView_mc.GetVisibleThumbnails();
                for( int i = thumbs.Length, j = 0; j < i; j++ )
                {
                    UpdateThumbnail( thumbs[j] );
                }
            }

            UpdateMaxSelectMessage();
        }

        void UpdateMaxSelectMessage()
        {
            // Shows the message key only at the cap: with six picks it is ErrorsMaxSelected_6.
            // Below the cap, null clears the message.
            mCardBoxView_mc.UpdateMessage( !IsMaxSelected() ? null : "ErrorsMaxSelected_" + MAX_SELECT_CARDS );
        }

        bool IsMaxSelected()
        {
            return mEdittingList.Count >= MAX_SELECT_CARDS;
        }
    }
}
