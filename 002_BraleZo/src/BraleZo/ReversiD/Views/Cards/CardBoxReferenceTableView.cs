/*
 * Card box table used by the card reference book. Reload stores the reference list model and
 * builds the table from its CardBox. The base table then calls CreateCard to make
 * ReferenceThumbnail cells and UpdateCard to fill each one by index. Taps and appearances are
 * passed out through DelegateSelectCard and DelegateAppearCards when those are set.
 */
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Views.Cards {
	/// <summary>
	/// カード図鑑で使用するリファレンスカードボックスビュー.
	/// </summary>
	public class CardBoxReferenceTableView : CardBoxTableView {
		/// <summary>所持情報を含んだカードの状態モデル.</summary>
		private ImmutableCardReferenceListModel mReference;

		/// <summary>コンストラクタ.</summary>
		public CardBoxReferenceTableView(float width, float height, int maxCol,
			bool enabledFlag)
			: base(width, height, maxCol, enabledFlag) {
		} // CardBoxReferenceTableView()

		/// <summary>カードを更新する.</summary>
		/// <param name="reference">カードへの参照.</param>
		public void Reload(ImmutableCardReferenceListModel reference) {
			// The model is kept in a field; the table is built from its CardBox.
			mReference = reference;

			// 初期化
			BuildTable(mReference.CardBox, 20, 10, 40, 40, 40);
		} // Reload()

		/// <summary>カードの生成.</summary>
		/// <param name="index">インデックス.</param>
		protected override CardThumbnail CreateCard(int index) {
			var thumb = new ReferenceThumbnail(
				delegate(CardThumbnail sender) {
				// カードがタップされた
				if (DelegateSelectCard != null) {
					// Forwards this table, the thumbnail's index and the thumbnail itself.
					DelegateSelectCard(this, sender.Index, sender);
				}
			}, mEnabledCardFlag);
			Scale(thumb, ScalePerCard);
			return thumb;
		} // CreateCard()

		protected override void UpdateCard(int index, CardThumbnail thumbnail) {
			ImmutableCardModel card = GetCardByIndex(index);
			// A null thumbnail is skipped, and no appear notification is sent for it.
			if (thumbnail != null) {
				// Both skill sort orders show thumbnails in the combined SKILL_AND_COMBO mode;
				// every other order is passed through unchanged.
				if (mCardBox.SortOrder == CardSort.SKILL1 || mCardBox.SortOrder == CardSort.SKILL2) {
					// カードの更新
					thumbnail.Update(
						card,
						CardSort.SKILL_AND_COMBO
					);
				}
				else {
					// カードの更新
					thumbnail.Update(
						card,
						mCardBox.SortOrder
					);
				}

				if (DelegateAppearCards != null) {
					// カードが下方向に出現し、表示されていることを通知する
					DelegateAppearCards(this, index, thumbnail);
				}
			}
		} // UpdateCard()
	}
} // namespace BraleZo.ReversiD.Views.Cards
