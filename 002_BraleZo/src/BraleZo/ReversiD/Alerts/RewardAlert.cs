/*
 * Displays a single reward in a RewardCell under a title, with a close button. Six constructors
 * turn their inputs into one ImmutableRewardModel: a reward used as given, a card or evolution
 * item with count 1, or a VC or gold amount taken as the After minus Before difference. One
 * constructor also replaces the default title size of 53. Every constructor ends in Init, which
 * stores the title, builds the body, adds the close button and calls Layout.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Alerts
{
  public class RewardAlert : AbstractAlert
  {
    private string mTitle;

    private ImmutableRewardModel mReward;

    private RewardCell mReward_mc;

    /// <summary>
    /// Default title size; only the titleSize constructor changes it.
    /// </summary>
    private int mTitleSize = 53;

    public RewardAlert(string title, ImmutableRewardModel reward, Action<IAlert, int> callback)
        : base(callback)
    {
      mReward = reward;
      Init(title);
    }

    public RewardAlert(string title, ImmutableCardModel card, Action<IAlert, int> callback)
        : base(callback)
    {
      mReward = ImmutableRewardModel.CreateCard(card, 1);
      Init(title);
    }

    public RewardAlert(string title, ImmutableEvolutionItemModel evoItem, Action<IAlert, int> callback)
        : base(callback)
    {
      mReward = ImmutableRewardModel.CreateEvoItem(evoItem, 1);
      Init(title);
    }

    public RewardAlert(string title, ImmutableBeforeAfterModel<int> vc, Action<IAlert, int> callback)
        : base(callback)
    {
      // The reward is the gain only; Before 100 and After 150 give 50, and a drop gives a negative
      // value.
      mReward = ImmutableRewardModel.CreateVC(vc.After - vc.Before);
      Init(title);
    }

    public RewardAlert(string title, ImmutableBeforeAfterModel<long> gold, Action<IAlert, int> callback)
        : base(callback)
    {
      // Same difference as for VC, kept as a long.
      mReward = ImmutableRewardModel.CreateGold(gold.After - gold.Before);
      Init(title);
    }

    public RewardAlert(string title, int titleSize, ImmutableRewardModel reward, Action<IAlert, int> callback)
        : base(callback)
    {
      mReward = reward;
      // This must be set before Init, because InitBody reads mTitleSize when adding the title.
      mTitleSize = titleSize;
      Init(title);
    }

    protected override MovieClip CreateBody()
    {
      MovieClip movieClip = Linkage("AlertView");
      return movieClip.getChildByName<MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();
      // Without a first horizontal line, the reward sits at a fixed y of 300; otherwise it sits 63
      // below that line.
      mReward_mc.y = (mHLine_1_mc != null) ? (mHLine_1_mc.y + 63f) : 300f;
      // The second line sits 30 below the reward cell's bottom, and the footer aligns to that
      // line.
      mHLine_2_mc.y = mReward_mc.y + mReward_mc.height + 30f;
      AlignFooter(mHLine_2_mc);
    }

    private void Init(string title)
    {
      mTitle = title;
      InitBody();
      AddCloseButton();
      Layout();
    }

    private void InitBody()
    {
      InitLines();
      AddTitle(mTitle, mTitleSize);
      AddReward();
    }

    private void AddReward()
    {
      mReward_mc = new RewardCell();
      mReward_mc.Update(mReward, 42, 430f);
      mBody_mc.addChild(mReward_mc);
      // x is fixed here; AlignAssets only changes the cell's y.
      mReward_mc.x = 145f;
    }
  }
}
