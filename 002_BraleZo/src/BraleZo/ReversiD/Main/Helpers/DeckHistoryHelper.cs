/*
 * Picks the deck number to preselect and remembers the deck the user chose. Deck numbers are
 * 1-based, so the list is indexed at number minus one.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class DeckHistoryHelper
    {
        /// <summary>
        /// 最後に直接選択したデッキか、デッキ編成しているデッキを返す
        /// </summary>
        public static int GetPopularDeckNo(ImmutableCardDeckListModel list)
        {
            // 前回選択したデッキNoを取得
            var no = UserPrefs.LastUseDeckNo;

            // リストが取得できなかったら前回選択したデッキNoを返す
            if (list == null)
            {
                // Without a list nothing can be checked, so the saved number is returned without
                // validation.
                return no;
            }

            // ↑で選択して帰ってきたデッキに割り当てるカードがあるかどうか
            if (list[no - 1].UsableDeck)
            {
                return no;
            }

            // 使用中のデッキがあるかどうか
            if (list[list.LastUseDeckNo - 1].UsableDeck)
            {
                // Falls back to the list's own last-used deck when the saved deck has no usable
                // cards.
                return list.LastUseDeckNo;
            }

            // 見つからなかったら1番目
            return 1;
        }

        /// <summary>
        /// Only usable decks are saved, so a deck with no assignable cards never becomes the
        /// remembered choice.
        /// </summary>
        public static void SaveDeckNo(ImmutableCardDeckListModel list, int deckNo)
        {
            // デッキが無効化されていたら最後に直接選択したデッキに対して保存しない
            if (!list[deckNo - 1].UsableDeck)
            {
                return;
            }

            // 最後に直接選択したデッキを保存
            UserPrefs.LastUseDeckNo = deckNo;
        }
    }
}
