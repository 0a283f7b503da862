/*
 * Reuses GiftBoxListAPI's paging request and in-place list update, but sends it to
 * "/giftbox/histlist".
 */
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//プレゼント受け取り履歴一覧
public class GiftBoxHistoryListAPI : GiftBoxListAPI
{

    public GiftBoxHistoryListAPI(ImmutableSessionModel session,
                                                MutableGiftListModel currentList) : base(session, currentList)
    {
        // Runs after the base constructor, so it replaces the "/giftbox/list" path that the base
        // set.
        mPath = "/giftbox/histlist";
    }
}
