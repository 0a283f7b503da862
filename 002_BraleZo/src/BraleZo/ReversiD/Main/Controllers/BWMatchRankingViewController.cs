/*
 * Shows the four-tab ranking of a BW match, fetched from BWMatchRankingAPI with the battle area id
 * and a type string taken from the tab index. On Appear, a serial routine loads the
 * CLASSMATCH_RANKING bundle, fetches the default tab's ranking, then unlocks, builds the tab and
 * list views and selects the default tab. Selecting a tab clears mRankingList, fetches that tab's
 * ranking and refreshes the views. mRankingList is shared between the fetch coroutine, the list
 * callbacks and the tab's own ranking line. Disappear tears the list view down.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class BWMatchRankingViewController :
    RankingBaseViewController
  {
    BWMatchInfoModel mBWMatchInfo;
    ImmutableBWMatchRankingListModel mRankingList;
    ListView<RankingBWMatchCell> mRankingList_mc;
    RankingTabView mRankingTab_mc;
    /// <summary>
    /// This index picks the tab shown first and, through GetNameByIndex, which ranking is fetched
    /// on Appear.
    /// </summary>
    int mDefaultTabIndex;

    // == constructor ==

    public BWMatchRankingViewController(DisplayObjectContainer container, BWMatchInfoModel bwmatchinfo, int defaultTabIndex) : base(container)
    {
      Content = Content.BWMATCH_FRIEND_RANKING;
      mBWMatchInfo = bwmatchinfo;
      mDefaultTabIndex = defaultTabIndex;
    }

    // == public methods ==

    public override NavigationBarStyle PreferredNavigationBarStyle()
    {
      return NavigationBarStyle.PURPLE;
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon ()
    {
      return NavigationBarTitleIcon.EVENT;
    }

    public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      // appear task 開始
      StartAppearTask();
    }

    public override void Disappear (bool animated)
    {
      base.Disappear(animated);

      // Only the ranking list view is removed here.
      RemoveRankingView();
    }

    // == RankingBaseViewController for override ==

    protected override MovieClip CreateRankingTabBase()
    {
      return LinkageSWF.CreateMovieClip(
        LinkageSWF.BWMATCH,
        "BWMatchRankingTab");
    }

    protected override TabView CreateTab(
      MovieClip tab_mc, int totalTab, System.Action<TabView, int> callback)
    {
      return new RankingTabView(tab_mc, totalTab, callback);
    }

    protected override void RemoveRankingView ()
    {
      if (mRankingList_mc != null) {
        mRankingList_mc.Destroy();
        mView_mc.removeChild(mRankingList_mc);
        mRankingList_mc = null;
      }
    }

    protected override void AddRankingView()
    {
      RemoveRankingView();

      // ランキング情報
      mRankingTab_mc.SetRanking(mRankingList.MyRanking);

      mRankingList_mc = new ListView<RankingBWMatchCell>(
        LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"),
        CreateRankingCell,
        UpdateRankingCell
      );

      mRankingList_mc.UpdateTableRect(mRankingRect, 0.0f, 35.0f, 30.0f, 0.0f);

      mRankingList_mc.UpdateCellCount(mRankingList.ResultCount);
      mRankingList_mc.MaskEnabled = true;

      // The list is inserted at child index 0, behind the other children of mView_mc.
      mView_mc.addChildAt(mRankingList_mc, 0);
    }

    protected override void OnSelectTab(TabView tabView, int newIndex)
    {
      // The list must be cleared here, because RetrieveRanking returns at once while a list is
      // still held, and the previous tab's ranking would then stay on screen.
      mRankingList = null;
      MainScene.Instance.Lock(true);

      mAppearTask = Routine.Serial(
        RetrieveRanking(mBWMatchInfo.BattleArea.Id, GetNameByIndex(newIndex)),
        Routine.Func(()=>{
          MainScene.Instance.Unlock();

          RefreshViews();
        })
      );

      UnityUtils.StartCoroutine(mAppearTask);
    }


    // == private for BWMatchRankingViewController ==

    void StartAppearTask()
    {
      MainScene.Instance.Lock(true);

      mAppearTask = Routine.Serial(
        LoadSwfBundles(new []{LinkageSWF.CLASSMATCH_RANKING}),
        RetrieveRanking(mBWMatchInfo.BattleArea.Id, GetNameByIndex(mDefaultTabIndex)),
        Routine.Func(()=>{
          MainScene.Instance.Unlock();

          AddViews();
          mRankingTab_mc.Update(mDefaultTabIndex);
        })
      );

      UnityUtils.StartCoroutine(mAppearTask);
    }

    IEnumerator RetrieveRanking(string bwmatchid, string type)
    {
      // If a ranking is already held, the request is skipped and the routine moves on.
      if (mRankingList != null) { yield break; }

      var api = new BWMatchRankingAPI(UserManager.Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, ImmutableBWMatchRankingListModel rankingList) => {
          mRankingList = rankingList;
        },
        (AppAPI sender, APIError apiError) => {
          OnAPIError(apiError);
        }
      );

      api.Send(bwmatchid, type);

      // Polls once per frame until the success callback stores a list, so the next step of the
      // serial routine runs only after the data has arrived.
      while (mRankingList == null) {
        yield return null;
      }
    }

    void AddViews()
    {
      // Four tabs, matching cases 0 to 3 in GetNameByIndex.
      AddTabView(4);

      mRankingTab_mc = mTab_mc as RankingTabView;

      AddRankingView();
    }

    RankingBWMatchCell CreateRankingCell()
    {
      var cell = new RankingBWMatchCell((ITableCell sender)=>
      {
        // The index is resolved at tap time against the currently held ranking list.
        var card = mRankingList[sender.Index].LeaderCard.CopyAsMutableCardModel();

        PresentOthersCardDetail(card);
      });

      return cell;
    }

    void UpdateRankingCell(RankingBWMatchCell cell)
    {
      cell.Update(mRankingList[cell.Index]);
    }

    /// <summary>
    /// Turns a tab index into the API type: 0 "top", 1 "w", 2 "b", 3 "friend". Any other index, for
    /// example 4 or -1, falls to the default and keeps "top".
    /// </summary>
    string GetNameByIndex(int tabindex)
    {
      string result = "top";
      switch(tabindex)
      {
        case 0:
          result = "top";
          break;
        case 1:
          result = "w";
          break;
        case 2:
          result = "b";
          break;
        case 3:
          result = "friend";
          break;
        default:
          break;
      }
      return result;
    }
  }
}
