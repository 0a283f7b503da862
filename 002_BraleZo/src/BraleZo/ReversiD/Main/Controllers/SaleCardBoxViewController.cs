/*
 * Drives the bulk sale screen over the card box: a tap toggles a card in or out of the sale list,
 * and a long press opens its detail. mSaleCards is the single record of the selection; Check and
 * Uncheck keep it, the status view and the visible thumbnails in step, and UpdateThumbnail derives
 * each thumbnail's checked state and disable reason from it. Appear fetches the deck list, then
 * adds the status view, tabs and card box, and can preselect a card named in the navigation
 * options. ConfirmSale sends the list, then on success removes the sold cards from the box and
 * clears the selection.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	///     一括売却画面コントローラー
	/// </summary>
	/// <remarks>
	///     カードボックスから一括売却画面に遷移し、
	///     登録デッキ内カードを除いたカードリストを作成、一括売却処理を行う
	/// </remarks>
	public class SaleCardBoxViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// When the selection reaches this count the card box shows the "ErrorsMaxSelected_16"
		/// message; for example, 15 selected shows none and the 16th shows it.
		/// </summary>
		private const float MAX_SALE_COUNT = 16;
		/// <summary>
		/// Cards chosen for sale, matched against other cards by UqId rather than by reference.
		/// </summary>
		private readonly List<ImmutableCardModel> mSaleCards = new ImmutableCardModel[0].ToList();

		/// <summary>
		///     売却カード上限数表示のためのビュー
		/// </summary>
		private SaleStatusView mStatus_mc;

		/// <summary>
		///     画面を生成し、擬似的な初期化引数を与える
		/// </summary>
		/// <param name="container">表示コンテナ</param>
		public SaleCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL, null)
		{
			Content = Content.CARD_BOX_SALE;
			Title = "売却";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);

			RemoveStatusView();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		///     スクロールビューの下端マージン（売却枚数表示エリアを考慮）を取得する
		/// </summary>
		/// <returns>下端マージン</returns>
		protected override float GetCardBoxBottomMargin()
		{
			// Depends on mStatus_mc's position, which is why AddViews adds the status view before
			// the card box.
			return LayoutUtils.STAGE_H - mStatus_mc.y - 10;
		}

		/// <summary>
		///     現在のカードボックスの状態から並び替え、絞込みの条件を作成
		/// </summary>
		/// <returns></returns>
		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			return CardSortInfoFactory.GetSaleCardBox(CurrentCardBoxStateType);
		}

		/// <summary>
		///     サムネイルが選択された際の処理
		/// </summary>
		/// <param name="thumb">選択されたサムネイル</param>
		protected override void OnSelectCard(CardThumbnail thumb)
		{
			// カード詳細の表示
			if (thumb.IsLongTouch)
			{
				// A long press only shows details and never toggles the sale selection.
				PresentCardDetail(thumb);
				return;
			}

			// カードの売却・売却メッセージの送信
			if (thumb.Checked)
			{
				// A checked card is removed from the sale list; an unchecked one goes through the
				// validator before it can be added.
				Uncheck(thumb.Card);
			}
			else
			{
				ConfirmThenCheck(thumb.Card);
			}
		}

		/// <summary>
		///     サムネイルが表示領域に登場する際の処理の処理
		/// </summary>
		/// <param name="index">表示インデックス</param>
		/// <param name="thumb">表示中サムネイル</param>
		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			UpdateThumbnail(thumb);
		}

		/// <summary>
		///     画面構築タスクの開始
		/// </summary>
		private void StartAppearTask()
		{
			MainScene.Instance.Lock();

			// Any earlier appear task is stopped so two chains cannot build the views twice.
			StopAppearTask();

			mAppearTask = Routine.Serial(
				RetrieveDeckList(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();

					AddViews();
					// Runs after AddViews so the card box and status view exist when the card is
					// looked up and checked.
					CheckNavigationOptions();
				}));

			UnityUtils.StartCoroutine(mAppearTask);
		}

		/// <summary>
		///     画面構築処理
		/// </summary>
		private void AddViews()
		{
			AddStatusView();
			AddTabView();
			AddCardBoxView();
		}

		/// <summary>
		///     売却枚数表示のビューを生成
		/// </summary>
		private void AddStatusView()
		{
			mStatus_mc = new SaleStatusView(
				sender => ConfirmSale(),
				sender => ClearSaleCards());
			AddToBottomCenter(mStatus_mc, 10);
		}

		/// <summary>
		///     売却枚数表示のビューを破棄
		/// </summary>
		private void RemoveStatusView()
		{
			if (mStatus_mc == null) return;

			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

		/// <summary>
		///     遷移オプションの識別カードをチェックする
		/// </summary>
		private void CheckNavigationOptions()
		{
			// クエリの取得
			var options = CurrentNavigationOptions;
			var cardUqId = options.CardUqId;
			// Without a card id in the options nothing is preselected and the options are kept.
			if (cardUqId == null) return;

			// 識別カードの決定
			// （仮加工の選択肢から除外されたカードのように存在しないカードを選択している可能性もある）
			var index = mDeckValidator.CardBox.SearchIndexByUqId(cardUqId);
			// A negative index means the card is not in the box, so the options are left
			// untouched.
			if (index < 0) return;
			var card = mDeckValidator.CardBox[index];

			// 識別カードの売却処理
			ConfirmThenCheck(card, false);

			// 状態をクリア
			CurrentNavigationOptions = null;
		}

		private void ConfirmSale()
		{
			var helper = new CardSaleDelegate();
			helper.ComfirmSaleCards(
				mSaleCards,
				distRewards =>
				{
					// Only on success are the sold cards removed from the box; the cancel and
					// error callbacks leave the selection as it was.
					foreach (var card in mSaleCards)
						RemoveCard(card);
					ClearSaleCards();
				},
				() => { },
				apiError => { });
		}

		private void ClearSaleCards()
		{
			mSaleCards.Clear();
			// Visible thumbnails are reloaded and the status view reset so no card still shows as
			// checked.
			mCardBoxView_mc.ReloadVisibleThumbnails();
			mStatus_mc.ClearAll();
		}

		/// <summary>
		///     カード詳細の表示
		/// </summary>
		/// <param name="thumb">対象のサムネイル</param>
		private void PresentCardDetail(CardThumbnail thumb)
		{
			PresentNavigatablePosessionCardDetail(
				thumb.Card as MutableCardModel, null, true, mDeckValidator,
				(content, card) => { },
				saledCard =>
				{
					// 加工時に売却が行われたケース
					if (saledCard != null)
					{
						// A card sold from the detail screen is dropped from both the sale list
						// and the card box.
						Uncheck(saledCard);
						RemoveCard(saledCard);
						mCardBoxView_mc.ReloadVisibleThumbnails();
						return;
					}

					// 加工で削除されたので、表示を更新
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);

					// プロテクションカードに加工して
					// プロテクションカードを売却リストに追加した場合
					// 売却不可となったので、売却リストから除外する
					var hasIt = mSaleCards.Any(i => i.UqId == thumb.Card.UqId);
					// A card that became protected while already in the sale list is unchecked,
					// since it can no longer be sold.
					if (thumb.Card.IsProtect && hasIt)
					{
						Uncheck(thumb.Card);
					}
				});
		}

		/// <summary>
		///     カードの売却、あるいは警告の表示
		/// </summary>
		/// <param name="card">対象カード</param>
		private void ConfirmThenCheck(ImmutableCardModel card, bool useConfirm = true)
		{
			// The validator decides whether the card may be added; useConfirm is false when
			// preselecting from the navigation options.
			SaleValidator.ShowDisableSaleCheckAlertIfRequired(
				CameraHelper.AlertLayer, card, mSaleCards, mDeckValidator, useConfirm,
				checkable =>
				{
					if (checkable)
					{
						Check(card);
					}
				});
		}

		/// <summary>
		///     カードの売却
		/// </summary>
		/// <param name="newCard">対象カード</param>
		private void Check(ImmutableCardModel newCard)
		{
			// Adds the card to the list and the status view, then redraws the visible thumbnails
			// and the limit message.
			mSaleCards.Add(newCard);
			mStatus_mc.AddCard(newCard);
			UpdateCardBoxView();
		}

		/// <summary>
		///     カードの売却を取り消し
		/// </summary>
		/// <param name="card">対象カード</param>
		private void Uncheck(ImmutableCardModel card)
		{
			// RemoveAll drops every entry with the card's UqId, so the card is fully unselected
			// even if the list held it twice.
			mSaleCards.RemoveAll(i => i.UqId == card.UqId);
			mStatus_mc.RemoveCard(card);
			UpdateCardBoxView();
		}

		private void UpdateCardBoxView()
		{
			// Only visible thumbnails are refreshed here; others are updated through
			// DelegateAppearCard when they scroll into view.
			var thumbs = mCardBoxView_mc.GetVisibleThumbnails();
			for (int i = 0, l = thumbs.Length; i < l; i++)
			{
				UpdateThumbnail(thumbs[i]);
			}

			mCardBoxView_mc.UpdateMessage(mSaleCards.Count >= MAX_SALE_COUNT ? "ErrorsMaxSelected_16" : null);
		}

		/// <summary>
		///     表示カードが変更になった際の処理
		/// </summary>
		/// <param name="thumb">表示中サムネイル</param>
		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);

			// The disable reason and checked state are recomputed from the current sale list each
			// time a thumbnail is shown or updated.
			var reason = SaleValidator.GetDisableReason(thumb.Card, mSaleCards, mDeckValidator);
			thumb.DisableReason = reason;
			thumb.Checked = mSaleCards.Any(i => i.UqId == thumb.Card.UqId);
		}
	}
}
