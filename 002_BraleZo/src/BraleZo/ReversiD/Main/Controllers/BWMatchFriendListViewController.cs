/*
 * Shows the friends who joined one team of a BW match as a scrollable list of preview cells. Each
 * Appear locks the scene and asks BWMatchFriendAPI for the friend list of the stored match id and
 * team. On success it stores the list and rebuilds the list view. On error it shows an alert whose
 * button pops this controller. Cells read mFriendList by index, so the list view is only built
 * once a list has arrived.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;


namespace BraleZo.ReversiD.Main.Controllers
{
  public class BWMatchFriendListViewController : AppViewController
  {
    // == constructor ==

    public BWMatchFriendListViewController(DisplayObjectContainer container, String bwMatchId, BWMatchTeam bwMatchTeam) : base(container)
    {
      Content = Content.BWMATCH_FRIEND_LIST;

      mBWMatchId = bwMatchId;
      mBWMatchTeam = bwMatchTeam;

      // The title depends on the team, and any team other than W or B gets an empty title.
      Title = mBWMatchTeam == BWMatchTeam.W ? "白チーム参加の戦友一覧" : mBWMatchTeam == BWMatchTeam.B ? "黒チーム参加の戦友一覧" : String.Empty;
    }

    // == IViewController implementation ==

    public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      // This runs on every Appear, so coming back to this screen fetches and rebuilds the list
      // again.
      RetrieveFriendList();
    }

    // == private methods ==

    void RetrieveFriendList()
    {
      // Both callbacks release the lock, whether the request succeeds or fails.
      MainScene.Instance.Lock(true);

      var api = new BWMatchFriendAPI(UserManager.Instance.Session);
      api.RegisterCallback((AppAPI sender, ImmutableFriendListModel list) =>
      {
        MainScene.Instance.Unlock();
        mFriendList = list;

        AddFriendListView();
      }, (AppAPI sender, APIError apiError) => {
        MainScene.Instance.Unlock();

        AlertsFactory.CreateAPIError(
          CameraHelper.AlertLayer, apiError,
          (IAlert alert, int index) => NavigationController.PopViewController(),
          "閉じる"
        );
      });

      api.Send(mBWMatchId, mBWMatchTeam);
    }

    void AddFriendListView()
    {
      // Any earlier list view is cleared first, so repeated Appear calls replace the view instead
      // of stacking a second one.
      RemoveFriendListView();

      mListView_mc = new ListView<FriendPreviewCell>(
        LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriend"),
        CreateCell,
        UpdateCell
      );

      // 位置調整
      mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0.0f, 30.0f, 30.0f, 0.0f);

      // リスト設定
      mListView_mc.UpdateCellCount(mFriendList.Count);

      mView_mc.addChild(mListView_mc);
    }

    void RemoveFriendListView()
    {
      if (mListView_mc != null) {
        mListView_mc.Destroy();
        mView_mc.removeChild(mListView_mc);
        mListView_mc = null;
      }
    }

    FriendPreviewCell CreateCell()
    {
      var cell = new FriendPreviewCell((ITableCell sender)=>
      {
        // The index is read when the cell is tapped, not when it is created, so a reused cell
        // opens the friend it currently shows.
        var friend = mFriendList[sender.Index];
        var card = friend.LeaderCard.CopyAsMutableCardModel();

        PresentOthersCardDetail(card);
      });

      return cell;
    }

    void UpdateCell(FriendPreviewCell cell)
    {
      var friend = mFriendList[cell.Index];
      cell.Update(friend, true);
      // Passes true only for W, so B and any other team share the same thumbnail colour.
      cell.UpdateThumbnailPieceColor(mBWMatchTeam == BWMatchTeam.W);
    }

    // == private variables ==

    string mBWMatchId;
    BWMatchTeam mBWMatchTeam;
    ImmutableFriendListModel mFriendList;
    ListView<FriendPreviewCell> mListView_mc;
  }
}
