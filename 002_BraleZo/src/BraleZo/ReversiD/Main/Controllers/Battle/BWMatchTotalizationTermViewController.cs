/*
 * Shows the totalization term of a BW match. On Appear it locks the scene and loads the CUP
 * bundle. It then unlocks and adds the base views plus a BWMatchTotalizationTermView, whose detail
 * button opens the detail web view. RemoveViews tears that term view down before the base views.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
  public class BWMatchTotalizationTermViewController :
  AbstractBWMatchTermViewController
  {
    BWMatchTotalizationTermView mBWMatchTermView;

    // == constructor ==

    public BWMatchTotalizationTermViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo)
    : base(container, BattleScheduleTerm.TOTALIZATION, bwMatchInfo)
    {
    }


    // == public methods ==

    public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    public override void Disappear (bool animated)
    {
      base.Disappear(animated);
    }

    public override void Destroy ()
    {
      base.Destroy();
    }

    // == AppViewController for override ==

    protected void StartAppearTask()
    {
      MainScene.Instance.Lock(true);

      mAppearTask = Routine.Serial(
        LoadSwfBundles(new []{LinkageSWF.CUP}),
        Routine.Func(()=>{
          MainScene.Instance.Unlock();
          AddViews();
        })
      );

      UnityUtils.StartCoroutine(mAppearTask);
    }

    protected override void AddViews()
    {
      base.AddViews();

      // The term view is added after base.AddViews, into mContent_mc.
      AddBWMatchTermView();
    }

    protected override void RemoveViews()
    {
      RemoveBWMatchTermView();

      base.RemoveViews();
    }

    protected override float GetScrollPaddingTop ()
    {
      // The scroll content always starts 70 down from the top, which overrides the base value.
      return 70;
    }

    void AddBWMatchTermView()
    {
      mBWMatchTermView = new BWMatchTotalizationTermView();
      mBWMatchTermView.SetDetailCallback(
        ()=> PresentDetailWebViewController()
      );

      mContent_mc.addChild(mBWMatchTermView);
    }

    void RemoveBWMatchTermView()
    {
      if (mBWMatchTermView != null) {
        mBWMatchTermView.Destroy();
        // The view is detached through its parent, whatever container it was placed in.
        mBWMatchTermView.parent.removeChild(mBWMatchTermView);
        mBWMatchTermView = null;
      }
    }
  }
}
