/*
 * Battle-term variant of the cup view. It builds the shared asset and progress plate, then adds a
 * BattleStartFooterView whose deck and start presses relay to the base callbacks, and it shrinks
 * the scroll area by the footer's height. The detail button is only hidden, never wired. A
 * per-tick APIClock subscription stays active while a half-stamina bonus is running; the first
 * tick that finds no such bonus unsubscribes and refreshes the footer's stamina. Destroy
 * unsubscribes before tearing down the footer and the base.
 */
using System;
using UnityEngine;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>
  /// カップ戦の「大会期間」ビュー上のクラス
  /// </summary>
  public class CupBattleTermView : AbstractCupTermView
  {
    private BattleStartFooterView mFooter_mc;

    /// <summary>
    /// バトル期間の準備をする
    /// </summary>
    /// <param name="rect">Rect.</param>
    /// <param name="progressCupTitleId">Progress cup title identifier.</param>
    /// <param name="info">Info.</param>
    public CupBattleTermView(Rect rect, CupTitleId progressCupTitleId, CupInfoModel info) : base(rect, BattleScheduleTerm.BATTLE, info)
    {
      // Set before Build, because AddPlate hands it to the plate.
      mDisplayCupTitlId = progressCupTitleId;
      this.Build();
      this.InitButtons();
      // Registered after Build, so OnTick can rely on mFooter_mc; Destroy unregisters it.
      APIClock.Instance.RegisterTickEvent(OnTick);
    }

    /// <summary>
    /// 破棄する
    /// </summary>
    public override void Destroy()
    {
      // Unregistering first keeps a tick from reaching a footer that RemoveFooter is about to
      // destroy and null.
      APIClock.Instance.UnregisterTickEvent(OnTick);
      this.RemoveFooter();
      base.Destroy();
    }

    /// <summary>
    /// 指定期間のバトル回数バルーンを表示する
    /// </summary>
    /// <param name="date">Date.</param>
    /// <param name="battlecount">Battlecount.</param>
    /// <param name="term">Term.</param>
    public override void ShowBattleCountBaloon(int date, int battlecount, BattleScheduleTerm term)
    {
      // Forwards to the footer, which exists from construction until Destroy nulls it.
      mFooter_mc.ShowBattleCountBaloon(date, battlecount, term);
    }

    /// <summary>
    /// Layout this instance.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
    }

    /// <summary>
    /// CreateAsset
    /// </summary>
    protected override pumpkin.display.MovieClip CreateAsset()
    {
      return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupBattleTermView");
    }

    /// <summary>
    /// Adds the children.
    /// </summary>
    protected override void AddChildren()
    {
      base.AddChildren();
      // The plate goes first, then the footer; the footer must exist before AddScrollView calls
      // GetScrollAreaHeight, which subtracts its height.
      this.AddPlate();
      this.AddFooter();      
    }

    /// <summary>
    /// スクロールできる領域の高さを返す
    /// </summary>
    /// <returns>The scroll area height.</returns>
    protected override float GetScrollAreaHeight()
    {
      /// フッタービューの高さを引いて返す
      return mContentRect.height - mFooter_mc.height;
    }

    /// <summary>
    /// Inits the button.
    /// </summary>
    protected override void InitDetailButton()
    {
      pumpkin.display.MovieClip btnAsset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "detail_btn");
      // The clip is only hidden; no UIShiftDownButton is created here, so mDetailButton stays null
      // for this view.
      btnAsset.visible = false;
    }

    /// <summary>
    /// Inits the buttons.
    /// </summary>
    private void InitButtons()
    {
      // 設定ボタンと開始ボタンはfooter_mc内に含まれているので、詳細ボタンのみ初期化する
      this.InitDetailButton();
    }

    /// <summary>
    /// フッター(footor component)を作成
    /// </summary>
    private void AddFooter()
    {
      // Stamina is read once at build time; any later refresh comes from OnTick.
      int currentBattleStamina = BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea);

      // Footer deck and start presses go through SelectDeck and SelectStartBattle, so they reach
      // whichever callbacks are set at press time.
      mFooter_mc = new BattleStartFooterView(DeckType.CUP, () =>
      {
        this.SelectDeck();
      }, () =>
      {
        this.SelectStartBattle();
      });

      mFooter_mc.UpdateStamina(currentBattleStamina);

      /// 入力不可状態に設定
      ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);
      // The start button is darkened when there is no current schedule or its term is not BATTLE.
      if (schedule == null || schedule.Term != BattleScheduleTerm.BATTLE)
      {
        mFooter_mc.ChangeDarkStartButton(true);
      }
      // The deck button is darkened separately, depending on whether decks are editable in the
      // current term.
      var editable = Main.Helpers.BattleAreaHelper.EditableDeckTerm(mCupInfo.BattleArea);
      if (!editable)
      {
        mFooter_mc.ChangeDarkDeckButton();
      }
      // Added to this view rather than the asset, so the footer stays fixed while the asset
      // scrolls.
      this.addChild(mFooter_mc);
    }

    /// <summary>
    /// フッター(footer component)を解放
    /// </summary>
    private void RemoveFooter()
    {
      if (null != mFooter_mc)
      {
        mFooter_mc.Destroy();
        this.removeChild(mFooter_mc);
        mFooter_mc = null;
      }
    }

    /// <summary>
    /// 毎秒ごとに呼ばれる関数。
    /// スタミナの自動回復状態をチェック
    /// ブーストが無ければスタミナ表示更新後、Tickの登録を解除する
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="args">Arguments.</param>
    private void OnTick(System.Object sender, APIClockEventArgs args)
    {
      ImmutableBonusListModel bonusListModel = mCupInfo.BattleArea.BonusList;

      // Runs on each tick while registered. As long as a half-stamina bonus is active, nothing
      // changes; once none is found, the subscription is dropped and the footer shows the stamina
      // recomputed at that moment.
      bool isExisted = BattleAreaHelper.ExistHalfStaminaBonusNow(bonusListModel);

      if (!isExisted)
      {
        APIClock.Instance.UnregisterTickEvent(OnTick);
        mFooter_mc.UpdateStamina(BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea));
      }
    }
  }
}
