/*
 * Shows the user's stock decks in a scrollable list under a header that offers sorting, as a
 * screen inside a navigation stack. Each time it appears it locks the scene, loads SWF bundles and
 * fetches the deck list once. That list is cached in mStockDeckList until Destroy. It then unlocks
 * the scene, builds the header and list view, applies the sort stored in UserPrefs and restores
 * any scroll offset saved before a detail screen was pushed. Cells read mStockDeckList by
 * position, so every reorder or removal is followed by OnUpdateStockDeckList to resync the header
 * count and cell count.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StockDeckListViewController : StockDeckBaseViewController
	{
		private List<StockDeckModel> mStockDeckList;
		protected StockDeckListHeader mHeader_mc;
		private ListView<StockDeckCell> mStockDeckListView_mc;
		private StockDeckSort mCurrentSort;
		private StockDeckSortViewController mSortViewController;

		public StockDeckListViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback) : base(container, deckValidator, targetCardDeck, dismissCallback)
		{
			Content = Content.STOCK_DECK_LIST;
		}

		/// <summary>
		/// Ranks for the TRIBE sort: a deck's key is its DeckMaster's index here, so DECK sorts
		/// first and UNKNOWN last, while a value missing from the list gets IndexOf -1 and sorts
		/// ahead of all.
		/// </summary>
		private static readonly List<DeckMaster> DECKMASTER_ORDER = new List<DeckMaster>
		{
			DeckMaster.DECK,
			DeckMaster.COMBINATION,
			DeckMaster.CONTROL,
			DeckMaster.BEATDOWN,
			DeckMaster.UNKNOWN
		};

		/// <summary>
		/// Ranks for the SAVED_GROUP sort, used the same way: NORMAL first, CUP last, and an
		/// unlisted type at -1 before all.
		/// </summary>
		private static readonly List<DeckType> DECKTYPE_ORDER = new List<DeckType>
		{
			DeckType.NORMAL,
			DeckType.CLASS_MATCH,
			DeckType.CUP
		};

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// Stops a pending appear routine so its final step cannot add views after they have
			// been removed.
			StopAppearTask();
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			mStockDeckList = null;
			base.Destroy();
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);

			// Cancels an earlier routine so two appearances cannot both add the header and list.
			StopAppearTask();

			mAppearTask =
			Routine.Serial(
				LoadSwfBundles(new string[][] { LinkageSWF.STOCKDECK, LinkageSWF.CARD_BOX, LinkageSWF.DECK }),
				RetrieveStockDeckList(),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddViews();
					// Sorting also sets the cell count and scrolls to top, so the saved offset is
					// applied afterwards.
					SortStockDeckList(UserPrefs.GetStockDeckSort());
					// Before any detail screen has been pushed, this is still float.MaxValue.
					mStockDeckListView_mc.ScrollY = mScrollYHistory;
				})
				);
			UnityUtils.StartCoroutine(mAppearTask);
		}

		private IEnumerator RetrieveStockDeckList()
		{
			// The list is fetched only once per controller, so returning from a detail screen
			// reuses the cached list, including any removals.
			if (mStockDeckList != null)
			{
				yield break;
			}
			bool waiting = true;
			var session = UserManager.Instance.Session;
			var api = new StockDeckListAPI(session);
			api.RegisterCallback((sender, stockDeckList) =>
			{
				waiting = false;
				mStockDeckList = stockDeckList;
			}, (sender, apiError) =>
			{
				OnAPIError(apiError);
			});
			api.Send();
			// Polls once per frame, and only the success callback clears waiting; the error
			// callback just passes the error to OnAPIError.
			while (waiting) { yield return null; }
		}

		private void AddViews()
		{
			AddHeader();
			AddStockDeckListView();
		}

		private void RemoveViews()
		{
			DestroySortViewController();
			RemoveHeader();
			RemoveStockDeckListView();
		}

		private void AddHeader()
		{
			mHeader_mc = new StockDeckListHeader(OnClickSort);
			mView_mc.addChild(mHeader_mc);
		}

		private void RemoveHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mView_mc.removeChild(mHeader_mc);
				mHeader_mc = null;
			}
		}

		private void AddStockDeckListView()
		{
			RemoveStockDeckListView();

			// The list starts below the header without its shadow, and is inserted at child index
			// 0 so the header draws above it.
			var top = mHeader_mc.y + mHeader_mc.HeightExludeShadow;
			var tableRect = LayoutUtils.CalculateContentRect(top, LayoutUtils.FOOTER_CLOSE_H);

			var emptyDisplayObject = LinkageSWF.CreateMovieClip(LinkageSWF.STOCKDECK, "EmptyMessage");
			mStockDeckListView_mc = new ListView<StockDeckCell>(emptyDisplayObject, CreateStockDeckCell, UpdateStockDeckCell);
			mStockDeckListView_mc.UpdateTableRect(tableRect, -4, 44f, 30f);
			mView_mc.addChildAt(mStockDeckListView_mc, 0);
		}

		/// <summary>
		/// Each callback looks up its deck by sender.Index at click time, so after a resort the
		/// cell acts on whatever deck now holds that position.
		/// </summary>
		private StockDeckCell CreateStockDeckCell()
		{
			var cell = new StockDeckCell(
				(sender) => {
					var deckLeaderCard = mStockDeckList[sender.Index].LeaderCard;
					if (deckLeaderCard != null)
					{
						var card = (deckLeaderCard as ImmutableCardModel).CopyAsMutableCardModel();
						PresentOthersCardDetail(card);
					}
				},
				(sender) => {
					// A rename changes order only under the ALPHABET sort; under any other sort
					// the cells are refreshed without scrolling.
					ShowChangeDeckNameAlert(mStockDeckList[sender.Index], (result) => {
						if (result)
						{
							if (mCurrentSort == StockDeckSort.ALPHABET)
							{
								SortStockDeckList(mCurrentSort);
							}
							else
							{
								OnUpdateStockDeckList(false);
							}
						}
					});
				},
				(sender) => {
					// A comment change affects no sort key, so it only refreshes the cells.
					ShowChangeDeckCommentAlert(mStockDeckList[sender.Index], (result) => {
						if (result)
						{
							OnUpdateStockDeckList(false);
						}
					});
				},
				(sender) => {
					SwitchFavorite(mStockDeckList[sender.Index]);
				},
				(sender) => {
					StartRemoveStockDeck(mStockDeckList[sender.Index]);
				},
				(sender) => {
					StartApplyStockDeck(mStockDeckList[sender.Index]);
				},
				(sender) => {
					PushStockDeckDetailViewController(mStockDeckList[sender.Index]);
				}
				);
			return cell;
		}

		private void UpdateStockDeckCell(StockDeckCell cell)
		{
			cell.Update(mStockDeckList[cell.Index]);
			// Loading needs a target deck to load into, so the button is disabled when none was
			// given.
			cell.LoadButtonEnabled = !(mTargetCardDeck == null);
		}

		private void RemoveStockDeckListView()
		{
			if (mStockDeckListView_mc != null)
			{
				mStockDeckListView_mc.Destroy();
				mView_mc.removeChild(mStockDeckListView_mc);
				mStockDeckListView_mc = null;
			}
		}

		private void StartApplyStockDeck(StockDeckModel stockDeck)
		{
			// After applying, the deck is dropped from the local list exactly as after a removal.
			ShowApplyStockDeckAlert(stockDeck, () => OnRemovedStockDeck(stockDeck));
		}

		private void StartRemoveStockDeck(StockDeckModel stockDeck)
		{
			ShowConfirmRemoveStockDeckAlert(stockDeck, () => OnRemovedStockDeck(stockDeck));
		}

		private void OnRemovedStockDeck(StockDeckModel stockDeck)
		{
			// Removes by reference, then shrinks the cell count while keeping the scroll position.
			mStockDeckList.Remove(stockDeck);
			OnUpdateStockDeckList(false);
		}

		private void SwitchFavorite(StockDeckModel stockDeck)
		{
			SwitchFavoriteStockDeck(stockDeck, () => {
				// Only the FAVORITE sort depends on the flag, so only it triggers a resort.
				if (mCurrentSort == StockDeckSort.FAVORITE)
				{
					SortStockDeckList(mCurrentSort);
				}
				else
				{
					OnUpdateStockDeckList(false);
				}
			});
		}

		private void OnClickSort()
		{
			mSortViewController = new StockDeckSortViewController(CameraHelper.ModalLayer, mCurrentSort);
			mSortViewController.Appear(true);
			// Reads the chosen sort back from UserPrefs rather than from the popup, and resorts
			// only when it differs from the current one.
			mSortViewController.CompleteCallback = () => {
				var newSort = UserPrefs.GetStockDeckSort();
				if (newSort != mCurrentSort)
				{
					SortStockDeckList(newSort);
				}
				DestroySortViewController();
			};
		}

		private void DestroySortViewController()
		{
			if (mSortViewController != null)
			{
				mSortViewController.Destroy();
				mSortViewController = null;
			}
		}

		/// <summary>
		/// Replaces mStockDeckList with a newly ordered copy. For FAVORITE, descending on the bool
		/// puts favorites first, then names ascend, and among equal names the newest save comes
		/// first.
		/// </summary>
		private void SortStockDeckList(StockDeckSort newSort, bool scrollToTop = true)
		{
			mCurrentSort = newSort;
			switch (mCurrentSort)
			{
				case StockDeckSort.SAVE_DATE:
					mStockDeckList = mStockDeckList.OrderByDescending(stockDeck => stockDeck.SaveTime).ToList();
					break;
				case StockDeckSort.FAVORITE:
					mStockDeckList = mStockDeckList.OrderByDescending(stockdeck => stockdeck.Favorite).ThenBy(stockDeck => stockDeck.DeckName).ThenByDescending(stockDeck => stockDeck.SaveTime).ToList();
					break;
				case StockDeckSort.TRIBE:
					mStockDeckList = mStockDeckList
						.OrderBy(stockDeck => DECKMASTER_ORDER.IndexOf(stockDeck.DeckMaster))
						.ThenBy(stockDeck => stockDeck.DeckName)
						.ThenByDescending(stockDeck => stockDeck.SaveTime)
						.ToList();
					break;
				case StockDeckSort.LEADER:
					// Highest rarity, level and reference number come first, and ties go to the
					// earliest GetTime; every key calls GetLeaderCard again.
					mStockDeckList = mStockDeckList
						.OrderByDescending(stockDeck => stockDeck.GetLeaderCard().Rarity)
						.ThenByDescending(stockDeck => stockDeck.GetLeaderCard().Level)
						.ThenByDescending(stockDeck => stockDeck.GetLeaderCard().ReferenceNo)
						.ThenBy(stockDeck => stockDeck.GetLeaderCard().GetTime)
						.ToList();
					break;
				case StockDeckSort.SAVED_GROUP:
					mStockDeckList = mStockDeckList
						.OrderBy(stockDeck => DECKTYPE_ORDER.IndexOf(stockDeck.Type))
						.ThenBy(stockDeck => stockDeck.DeckName)
						.ThenByDescending(stockDeck => stockDeck.SaveTime)
						.ToList();
					break;
				case StockDeckSort.ALPHABET:
					mStockDeckList = mStockDeckList.OrderBy(stockDeck => stockDeck.DeckName).ThenByDescending(stockDeck => stockDeck.SaveTime).ToList();
					break;
			}
			// Needs the header to exist, which holds because sorting only runs after AddViews.
			mHeader_mc.SetStockDeckSort(mCurrentSort);
			OnUpdateStockDeckList(scrollToTop);
		}

		private void OnUpdateStockDeckList(bool scrollToTop = true)
		{
			mHeader_mc.SetNumber(mStockDeckList.Count);
			mStockDeckListView_mc.UpdateCellCount(mStockDeckList.Count);
			if (scrollToTop)
			{
				mStockDeckListView_mc.ScrollToTop();
			}
		}

		/// <summary>
		/// float.MaxValue marks that no scroll offset has been saved yet.
		/// </summary>
		private float mScrollYHistory = float.MaxValue;
		private void PushStockDeckDetailViewController(StockDeckModel stockDeck)
		{
			if (mStockDeckListView_mc != null)
			{
				mScrollYHistory = mStockDeckListView_mc.ScrollY;
			}
			// The detail screen gets a callback that drops the deck from the cached list, and the
			// list is not refetched on return, so the removal shows up here.
			var controller = new StockDeckDetailViewController(mContainer_mc, mDeckValidator, mTargetCardDeck, stockDeck, () => { mStockDeckList.Remove(stockDeck); }, mDismissCallback);
			NavigationController.PushViewController(controller);
		}
	}
}
