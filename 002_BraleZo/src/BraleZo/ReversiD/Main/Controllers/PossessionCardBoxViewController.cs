/*
 * Shows the player's owned cards for the NORMAL deck type, filling in the template hooks of
 * AbstractCardBoxViewController. On Appear it locks the scene and runs a serial routine that
 * retrieves the deck list, then unlocks and adds the tab and card box views. Selecting a thumbnail
 * opens the card detail screen, and when it closes, a sold card is removed from the box and the
 * visible thumbnails reload. If nothing was sold, only the selected thumbnail reloads.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class PossessionCardBoxViewController : AbstractCardBoxViewController
    {
        public PossessionCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            Content = Content.CARD_BOX_POSSESSION;
            Title = "所持駒";
        }

		/*=================================================*/
		/* override
		/*=================================================*/

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) 
        {
            base.Appear (animated, destinationContent, navigationOptions);

            NavigationController.NavigationBar.HiddenDetail = true;

            StartApperTask();
        }

        public override void Disappear(bool animated) 
        {
            base.Disappear (animated);
        }

        public override void Destroy() 
        {
            base.Destroy();
        }
        
        /*=================================================*/
        /* for templete method pattern
        /*=================================================*/

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
	        // Sort settings depend on which card box state tab is current.
	        return CardSortInfoFactory.GetPosessionCardBox(CurrentCardBoxStateType);
        }

        protected override void OnSelectCard(BraleZo.ReversiD.Main.Views.CardThumbnail thumb)
        {
	        PresentCardDetail(thumb);
        }

        protected override void DelegateAppearCard(int index, BraleZo.ReversiD.Main.Views.CardThumbnail thumb) 
        {
			// Thumbnails here need only the shared update, with no disable reason or extra marks.
			UpdateThumbnail(thumb);
        }

		private void StartApperTask()
        {
			// Input stays locked until the deck list arrives and the views are added.
			MainScene.Instance.Lock(true);
        
            // 以前に走っていたタスクを停止する
            StopAppearTask();

            // Views are added only after the deck list step finishes, because the card box reads
            // mDeckValidator.
            mAppearTask = Routine.Serial(
                RetrieveDeckList(),
                Routine.Func(() =>
                    {
                        MainScene.Instance.Unlock();
        
                        AddViews();
                    }
                )
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }
        
        // 必要な情報が揃ったら呼ぶメソッド
        private void AddViews()
        { 
		    AddTabView();
		    AddCardBoxView();
        }

		private void PresentCardDetail(BraleZo.ReversiD.Main.Views.CardThumbnail thumb)
        {
            PresentNavigatablePosessionCardDetail(thumb.Card as MutableCardModel, null, true, mDeckValidator, (toContent, targetCard) =>
            {
                // 何もしない
            }, (saledCard) =>
            {
                // Removing a sold card shifts the indexes of later thumbnails, so every visible
                // one reloads; otherwise only the tapped index can have changed.
                if (saledCard != null)
                {
                    RemoveCard(saledCard);
                    mCardBoxView_mc.ReloadVisibleThumbnails();
                }
                else
                {
                    mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
                }
            });
        }
	}
}
