/*
 * Lets the player pick the base card to power up. On Appear the deck list is fetched only if it is
 * not already loaded; the validator is then wrapped in a PowerUpValidator, views are added, and a
 * card named in the navigation options is opened directly. Each thumbnail carries a reason it
 * cannot be powered up. A tap goes through a confirmation alert before pushing
 * PowerUpViewController, while a long touch opens the card detail screen instead.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class PowerUpCardBoxViewController : AbstractCardBoxViewController
    {
        /// <summary>
        /// Rebuilt from mDeckValidator on every appearance and passed to both the detail screen and
        /// the power-up screen.
        /// </summary>
        private PowerUpValidator mPowerUpValidator;
        /// <summary>
        /// Set only when the power-up screen is pushed, after the check alert allows it.
        /// </summary>
        private MutableCardModel mSelectedCard;

        public PowerUpCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            Content = Content.CARD_BOX_POWER_UP_TOP;
			Title = "強化 ベース駒選択";
        }

		/*=================================================*/
		/* override
		/*=================================================*/
		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear (animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

		/*=================================================*/
		/* for templete method pattern
		/*=================================================*/

		protected override CardSortInfo CreateCurrentCardSortInfo()
        {
	        return CardSortInfoFactory.GetPowerUpCardBox(CurrentCardBoxStateType);
        }

		protected override void OnSelectCard(BraleZo.ReversiD.Main.Views.CardThumbnail thumb)
        {
            int index = thumb.Index;
            var card = thumb.Card;
            
			// 表示されている駒を長押しした場合は駒の詳細を表示
			// スクロール中の場合はタップイベントではなくロングタッチイベントが呼ばれる
			if (thumb.IsLongTouch)
			{
                PresentNavigatablePosessionCardDetail(card as MutableCardModel, null, true, mPowerUpValidator.DeckValidator, (toContent, targetCard) =>
				{
                    // ignored
				}, (saledCard) =>
				{
					// A sold card shifts later indexes, so all visible thumbnails reload;
					// otherwise only the pressed one reloads.
					if (saledCard != null)
					{
						RemoveCard(saledCard);
						mCardBoxView_mc.ReloadVisibleThumbnails();
					}
					else
					{
                        mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
					}
				});

				return;
			}
			
            PushPowerUpTopViewControllerIfPossible(card);
        }

		protected override void DelegateAppearCard(int index, BraleZo.ReversiD.Main.Views.CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);
            // The disable reason is worked out again each time a thumbnail appears, so its state
            // follows the current card data.
            thumb.DisableReason = PowerUpValidator.GetPowerUpDisableReason(thumb.Card); 
		}

		// コントロールを表示する前のタスク開始時に呼ばれる
		private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
        
            
            // 以前に走っていたタスクを停止する
            StopAppearTask();

            // When the deck list is already loaded, an empty routine takes its place and the final
            // step runs at once.
            mAppearTask = Routine.Serial(
                
                mDeckValidator == null ? RetrieveDeckList() : Routine.Empty(),
                Routine.Func(() =>
                    {
                        MainScene.Instance.Unlock();
                        
                        // Must come after the deck list step, since the validator wraps
                        // mDeckValidator.
                        mPowerUpValidator = new PowerUpValidator(mDeckValidator);
        
                        AddViews();
                        // Called here and again from the Lilia panel callback; once a card has
                        // been pushed the options are cleared, so the second call returns early.
                        CheckNavigationOptions();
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

			ShowLiliaNavPanelIfRequired(LiliaStatusBit.POWER_UP, () =>
			{
				CheckNavigationOptions();
			});
        }
        
        private void CheckNavigationOptions()
        {
            // Nothing to open when no card id was requested.
            if (CurrentNavigationOptions == null || CurrentNavigationOptions.CardUqId == null)
            {
                return;
            }

            // A negative index means the card is not in the box; the options are then left in
            // place.
            int index = mDeckValidator.CardBox.SearchIndexByUqId(CurrentNavigationOptions.CardUqId);
            if (index < 0)
            {
                return;
            }
            
            var card = mDeckValidator.CardBox[index];
            PushPowerUpTopViewControllerIfPossible(card);
            
            // Cleared so later checks do not push the power-up screen a second time.
            CurrentNavigationOptions = null;
        }
        
        private void PushPowerUpTopViewControllerIfPossible(ImmutableCardModel card)
        {
            // The helper decides whether a warning is needed, and the screen is pushed only when
            // the callback receives true.
            PowerUpValidator.ShowDisablePowerUpCheckAlertIfRequired(CameraHelper.AlertLayer, card, (possible) =>
                {
					if (!possible) return;

					// The cast yields null when the card is not a MutableCardModel.
					mSelectedCard = card as MutableCardModel;
                    var nextScreen = new PowerUpViewController(mContainer_mc, mPowerUpValidator, mSelectedCard);
                    NavigationController.PushViewController(nextScreen);
                }
            );
        }
    }
}
