/*
 * Builds and animates a bingo board from an immutable bingo model. The constructor splits the
 * cells into checked and unchecked lists using GotLayout, puts reward thumbnails on the unchecked
 * cells, loads a banner through ImageStore and adds the bingo reward thumbnail. The buttons start
 * hidden. The caller runs the coroutines in sequence: Appear slides the board in and, when a
 * location was won, runs a roulette over the unchecked cells. ShowGotLocation, ShowReach and
 * ShowBingo then mark the win, draw reach lines and flash the completed line. Destroy must be
 * called to unhook the ImageStore handler.
 */
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Services;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
  public class GachaBingoView : AppDisplayObjectContainer
  {
    /// <summary>
    /// ShowReach treats a row as three cells wide, so index 4 is the middle cell and this gives its
    /// height relative to the board.
    /// </summary>
    public float CenterY
    {
      get
      {
        return this.mCells[4].y - this.mAsset_mc.y;
      }
    }

    public GachaBingoView(ImmutableGachaBingoModel bingo, System.Action bingoRewardItemSelectCallback)
    {
      this.mBingo = bingo;
      this.mViewSettings = Resources.Load<GachaBingoViewSettings>("GachaBingo/GachaBingoViewSettings");
      // AddChildren builds the buttons and AddBingoReward builds the reward thumbnail.
      // EnableButtons touches all three, so these calls must stay in this order.
      this.AddChildren();
      this.AddBingoReward(bingoRewardItemSelectCallback);
      this.Layout();
      this.EnableButtons(false);
    }

    public void SetupDetailButton(System.Action<UIButton> callback)
    {
      this.mDetailButton.SetUp(callback, null);
    }

    public void SetupCloseButton(System.Action<UIButton> callback)
    {
      this.mCloseButton.SetUp(callback, null);
    }

    public IEnumerator Appear()
    {
      // Layout has already centered the board, so the centered y is saved here as the end point of
      // the slide.
      float backup = this.mAsset_mc.y;
      this.mAsset_mc.y = -this.mAsset_mc.height;
      this.mAsset_mc.visible = true;
      this.mAsset_mc.alpha = 0.0f;
      // Checked cells blink while the board is still sliding in; the roulette below waits for the
      // slide to finish.
      if (this.mBingo.GotLocation > -1)
      {
        foreach (GachaBingoCell mchecked_cell in this.mCheckedCells)
          UnityUtils.StartCoroutine(mchecked_cell.Blink(this.mViewSettings.gotBlinkAnim));
      }

      FadeIn(mAsset_mc, mViewSettings.appearFadeInDuration);
      AnimateOperation move = new AnimateOperation(mAsset_mc.y, backup, mViewSettings.appearMoveAnim);
      while (move.keepWaiting)
      {
        mAsset_mc.y = move.value;
        yield return null;
      }
      // The cell at GotLocation must be unchecked, because it is looked up in mUncheckedCells.
      // Otherwise target stays null and the Blink call throws.
      if (mBingo.GotLocation != -1)
      {
        yield return new WaitForSeconds(mViewSettings.waitDuration1);
        foreach (GachaBingoCell unchecked_cell in mUncheckedCells)
          UnityUtils.StartCoroutine(unchecked_cell.Blink(mViewSettings.ungotBlinkAnim));
        yield return new WaitForSeconds(mViewSettings.ungotBlinkAnim.duration);
        yield return new WaitForSeconds(mViewSettings.waitDuration2);
        yield return UnityUtils.StartCoroutine(Roulette());
        // This is a float Random.Range, so the pause after the roulette lies anywhere between the
        // two settings.
        yield return new WaitForSeconds(Random.Range(mViewSettings.rouletteIntervalMax, mViewSettings.rouletteIntervalLast));
        GachaBingoCell target = null;
        foreach (GachaBingoCell cell in mUncheckedCells)
        {
          if (cell.index == mBingo.GotLocation)
          {
            target = cell;
          }
          else
          {
            // Every other cell is switched off, including one the roulette left lit one step
            // before the target, so only the won cell stays lit.
            cell.SetLight(false);
          }
        }
        AudioManager.PlayAudioEvent("sfx_sys070");
        yield return UnityUtils.StartCoroutine(target.Blink(mViewSettings.attentionBlinkAnim));
        UnityUtils.StartCoroutine(target.RotateRay(mViewSettings.attentionRayAnim));
        AudioManager.PlayAudioEvent("sfx_sys071_s");
        yield return UnityUtils.StartCoroutine(target.PopupReward(mViewSettings.attentionRewardAnim));
        yield return new WaitForSeconds(mViewSettings.waitDuration3);
      }
    }

    /// <summary>
    /// Steps a light around mUncheckedCells in list order. A fast phase uses rouletteIntervalMin,
    /// then loss_time slower steps use rouletteIntervalMax and end on target_index.
    /// </summary>
    private IEnumerator Roulette()
    {
      int unchecked_cell_count = mUncheckedCells.Count;
      int target_index = mUncheckedCells.IndexOf(mCells[mBingo.GotLocation]);
      // In three of four runs the stop point is moved one cell before the won cell, a near miss
      // that Appear corrects by lighting the real target.
      if (Random.value < 0.75f)
      {
        target_index = GetLoopIndex(target_index - 1, unchecked_cell_count);
      }
      // Integer Random.Range excludes the maximum, so loss_time is at most rouletteLossTimeMax -
      // 1.
      int loss_time = Random.Range(mViewSettings.rouletteLossTimeMin, mViewSettings.rouletteLossTimeMax);
      float accum    = 0;
      // Example with 6 unchecked cells, target_index 1 and loss_time 3: half_index is 4, so the
      // slow phase steps 4→5→0→1 and stops on the target.
      int half_index = GetLoopIndex(target_index - loss_time, unchecked_cell_count);
      // The index starts at the last cell so that the first step lights cell 0.
      int index      = GetLoopIndex(-1, unchecked_cell_count);
      float duration = Random.Range(mViewSettings.rouletteDurationMin, mViewSettings.rouletteDurationMax);
      // The fast phase keeps stepping after the duration runs out until the light reaches
      // half_index. The slow phase then always needs exactly loss_time steps.
      while (duration > 0 || index != half_index)
      {
        if (accum > mViewSettings.rouletteIntervalMin)
        {
          mUncheckedCells[index].SetLight(false);
          index = GetLoopIndex(index + 1, unchecked_cell_count);
          mUncheckedCells[index].SetLight(true);
          accum = 0;
          AudioManager.PlayAudioEvent("sfx_sys070");
        }
        else
        {
          // accum is not reset between phases, so the first slow step may come sooner than
          // rouletteIntervalMax.
          accum += Time.deltaTime;
        }
        duration -= Time.deltaTime;
        yield return null;
      }

      int time = 0;
      while (time < loss_time)
      {
        if (accum > mViewSettings.rouletteIntervalMax)
        {
          mUncheckedCells[index].SetLight(false);
          index = GetLoopIndex(index + 1, unchecked_cell_count);
          mUncheckedCells[index].SetLight(true);
          accum = 0;
          time++;
          AudioManager.PlayAudioEvent("sfx_sys070");
        }
        else
        {
          accum += Time.deltaTime;
        }
        yield return null;
      }
      yield break;
    }

    /// <summary>
    /// Wraps an index into [0, count). C# % keeps the sign of the dividend, so -1 % 6 is -1, and
    /// adding count gives 5. A count of zero throws DivideByZeroException.
    /// </summary>
    private static int GetLoopIndex(int index, int count)
    {
      int loop_index = index % count;
      if (loop_index < 0) loop_index += count;
      return loop_index;
    }

    /// <summary>
    /// Requires a valid GotLocation. It clears the ray, light and reward the roulette left on the
    /// won cell, then waits for its check animation.
    /// </summary>
    public IEnumerator ShowGotLocation()
    {
      GachaBingoCell target_cell = mCells[mBingo.GotLocation];
      foreach (GachaBingoCell checked_cell in mCheckedCells)
      {
        checked_cell.SetLight(true);
      }
      target_cell.HideRay();
      target_cell.SetLight(false);
      target_cell.HideReward();
      AudioManager.PlayAudioEvent("sfx_sys074_s");
      yield return UnityUtils.StartCoroutine(mCells[mBingo.GotLocation].AddCheck(mViewSettings.addCheckAnim));
    }

    public IEnumerator ShowReach()
    {
      // Each reach line is a list of cell indices. The gap between its first two entries picks the
      // clip: 1 is horizontal, 3 is vertical, and anything else is diagonal. A gap of 4 mirrors
      // the diagonal clip, while a gap of 2 (as in 2-4-6) uses it unmirrored.
      foreach (int[] line in mBingo.GetReachLines())
      {
        string lineType = string.Empty;
        bool flip = false;
        int diff = line[1] - line[0];
        if (diff == 1)
        {
          lineType = "H";
        }
        else if (diff == 3)
        {
          lineType = "V";
        }
        else
        {
          lineType = "D";
          if (diff == 4)
          {
            flip = true;
          }
        }

        var lineMc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "Reach" + lineType);
        mAsset_mc.addChild(lineMc);
        // The clip is anchored on the second cell of the line.
        lineMc.x = mCells[line[1]].x;
        lineMc.y = mCells[line[1]].y;
        if (flip)
        {
          lineMc.scaleX = -lineMc.scaleX;
        }

        // Lines start invisible and are only revealed by BlinkReachLines. ShowCurrentGotLayout
        // later blinks them again from mReachLines.
        lineMc.alpha = 0.0f;
        this.mReachLines.Add(lineMc);
      }

      yield return UnityUtils.StartCoroutine(BlinkReachLines(mViewSettings.bingoBlinkAnim));
    }

    private IEnumerator BlinkReachLines(AnimateOperation.Settings animSettings)
    {
      if (mReachLines.Count != 0)
      {
        // Kept in a field so that Destroy can stop a blink that is still running.
        mReachLineBlinkAnim = new AnimateOperation(0.0f, 1.0f, animSettings);
        while (mReachLineBlinkAnim.keepWaiting)
        {
          foreach (var reach_line in mReachLines)
          {
            reach_line.alpha = mReachLineBlinkAnim.value;
          }
          yield return null;
        }
      }
    }

    public IEnumerator ShowBingo()
    {
      // All cells blink at once. The single wait below, one animation long, covers them all.
      foreach (int index in mBingo.GetBingoLayout())
      {
        UnityUtils.StartCoroutine(mCells[index].BingoBlink(mViewSettings.bingoBlinkAnim));
      }
      yield return new WaitForSeconds(mViewSettings.bingoBlinkAnim.duration);
    }

    public void ShowCurrentGotLayout()
    {
      // A copy is used so that adding the won cell does not change mCheckedCells.
      List<GachaBingoCell> target_cells = new List<GachaBingoCell>(mCheckedCells);

      if (mBingo.GotLocation > -1)
      {
        target_cells.Add(mCells[mBingo.GotLocation]);
      }

      foreach (GachaBingoCell cell in target_cells)
      {
        UnityUtils.StartCoroutine(cell.Blink(mViewSettings.gotBlinkAnim));
      }

      UnityUtils.StartCoroutine(BlinkReachLines(mViewSettings.gotBlinkAnim));
    }

    /// <summary>
    /// The default shows the controls; the constructor passes false to keep them hidden until the
    /// caller is ready.
    /// </summary>
    public void EnableButtons(bool state = true)
    {
      mDetailButton.Visible = state;
      mCloseButton.Visible = state;
      mBingoRewardThumb.ButtonEnabled = state;
    }

    public override void Destroy()
    {
      foreach (GachaBingoCell cell in mCells)
      {
        cell.Destroy();
      }
      mCells = null;
      mCheckedCells = null;
      mUncheckedCells = null;
      if (mReachLineBlinkAnim != null)
      {
        mReachLineBlinkAnim.Stop();
      }
      mReachLines = null;
      // The handler is removed before mBanner is cleared, so a late image event cannot reach a
      // null banner.
      ImageStore.Instance.ImageStoreEvent -= OnImageStore;
      mBanner.Destroy();
      mBanner = null;
      mDetailButton.Destroy();
      mDetailButton = null;
      mCloseButton.Destroy();
      mCloseButton = null;
      mBingoRewardThumb.Destroy();
      mBingoRewardThumb = null;
      mAsset_mc.removeAllChildren();
      base.Destroy();
    }

    private void AddChildren()
    {
      MovieClip board_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "BingoBoard");
      // The cell count comes from RewardLayout. GotLayout must have at least that many entries,
      // and any value above zero marks a cell as already got.
      int cell_count = mBingo.RewardLayout.Count;
      mCells = new GachaBingoCell[cell_count];
      for (int i = 0; i < cell_count; i++)
      {
        bool got = mBingo.GotLayout[i] > 0;
        // Each cell binds to a child clip named Cell_ followed by its index, so the board asset
        // must provide one for every position.
        var cell_mc = AppDisplayObjectContainer.AsMovieClip(board_mc, "Cell_" + i);
        var cell = new GachaBingoCell(i, cell_mc);
        cell.CreateCell(got);
        if (got)
        {
          mCheckedCells.Add(cell);
        }
        else
        {
          mUncheckedCells.Add(cell);
        }
        mCells[i] = cell;
      }

      if (mBingo.GotLocation > -1)
      {
        mCells[mBingo.GotLocation].CreateRay();
      }

      // Only unchecked cells get reward thumbnails, placed on the matching Reward_ placeholder.
      foreach (GachaBingoCell cell in mUncheckedCells)
      {
        RewardThumbnail reward = new RewardThumbnail(true, false, false, null);
        reward.Update(mBingo.RewardLayout[cell.index]);
        cell.SetReward(reward, AppDisplayObjectContainer.AsMovieClip(board_mc, "Reward_" + cell.index));
      }

      mDetailButton    = new UIButton(AppDisplayObjectContainer.AsMovieClip(board_mc, "BtnDetail"), null, null);
      mCloseButton     = new UIButton(AppDisplayObjectContainer.AsMovieClip(board_mc, "BtnClose"), null, null);
      mBanner          = new Banner(mBingo.Banner2URL, 0.2f);
      board_mc.addChild(mBanner);
      mBannerLayout    = AppDisplayObjectContainer.AsMovieClip(board_mc, "Banner");
      mBanner.x        = mBannerLayout.x;
      mBanner.y        = mBannerLayout.y;
      mBanner.ShowIndicator(mBannerLayout.width * 0.5f, mBannerLayout.height * 0.5f);
      // The handler is subscribed before the cache lookup. If GetImage returns null, the event
      // delivers the image later.
      ImageStore.Instance.ImageStoreEvent += OnImageStore;
      UpdateBanner(ImageStore.Instance.GetImage(mBanner.BannerURL));
      // The board stays hidden until Appear makes it visible.
      board_mc.visible = false;
      AddAsset(board_mc);
    }

    private void AddBingoReward(System.Action bingoRewardItemSelectCallback)
    {
      bool is_card = mBingo.BingoReward.Type == RewardType.CARD;
      bool is_gacha_ticket = mBingo.BingoReward.Type == RewardType.GACHA_TICKET;

      // Card and gacha-ticket rewards get the selection callback; every other reward type gets no
      // callback.
      mBingoRewardThumb = new RewardThumbnail(!is_card && !is_gacha_ticket, is_card, false, (is_card || is_gacha_ticket) ? bingoRewardItemSelectCallback : null);
      mBingoRewardThumb.CardSort = CardSort.RARITY;
      mBingoRewardThumb.Update(mBingo.BingoReward);
      mAsset_mc.addChild(mBingoRewardThumb);
      var reward_mc = AsMovieClip(mAsset_mc, "BingoReward");
      mBingoRewardThumb.x = reward_mc.x;
      mBingoRewardThumb.y = reward_mc.y;
      mBingoRewardThumb.scaleX = mBingoRewardThumb.scaleY = 1.1f;
    }

    protected override void Layout()
    {
      // Scales first so that the centering uses the scaled width and height.
      LayoutUtils.ScaleToStageScale(mAsset_mc);
      mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
      mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
    }

    private void OnImageStore(object sender, ImageStoreEventArgs args)
    {
      // ImageStore raises this event for every loaded image, so other URLs are ignored.
      if (args.Url != mBanner.BannerURL) return;
      UpdateBanner(args.Mat);
    }

    private void UpdateBanner(Material mat)
    {
      // A null material means the image is not loaded yet, and the banner keeps its indicator.
      if (mat == null) return;
      mBanner.SetMaterial(mat);
      // The size is set after the material so the banner fills the Banner placeholder.
      mBanner.width  = mBannerLayout.width;
      mBanner.height = mBannerLayout.height;
    }

    private ImmutableGachaBingoModel mBingo;
    private GachaBingoViewSettings mViewSettings;
    /// <summary>
    /// Indexed by board position; GotLocation and the reach and bingo layouts index into it.
    /// </summary>
    private GachaBingoCell[] mCells;
    private List<GachaBingoCell> mCheckedCells = new List<GachaBingoCell>();
    /// <summary>
    /// Kept in board order; this order is the path the roulette light travels.
    /// </summary>
    private List<GachaBingoCell> mUncheckedCells = new List<GachaBingoCell>();
    private AnimateOperation mReachLineBlinkAnim;
    private List<MovieClip> mReachLines = new List<MovieClip>();
    private UIButton mDetailButton;
    private UIButton mCloseButton;
    private MovieClip mBannerLayout;
    private Banner mBanner;
    private RewardThumbnail mBingoRewardThumb;
  }
}
