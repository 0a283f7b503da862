using System;
using System.Collections;
using System.Text;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

using StringBuilder = System.Text.StringBuilder;
using pumpkin.text;


namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Description and progress bar view.
  /// </summary>
  public class DownloadBarWithCommentView : AppDisplayObjectContainer, IDestroyable, IProgressView
  {
    /// <summary>
    /// Called when download processing is completed.
    /// </summary>
    public Action<IProgressView> onCompleteEnd { get; set; }
    /// <summary>
    /// Height after resize.
    /// </summary>
    public static float ResizedHeight { get; private set; }

    protected DisplayObjectContainer mTarget_mc;

    /// <summary>
    /// Progress bar.
    /// </summary>
    private MovieClip mProgressBar_mc;
    /// <summary>
    /// Notice icon.
    /// </summary>
    private MovieClip mAudioNotice;
    /// <summary>
    /// Title field.
    /// </summary>
    private UnityTTFBitmapTextField mTitle_txt;
    /// <summary>
    /// Description field.
    /// </summary>
    private UnityTTFBitmapTextField mDesc_txt;
    /// <summary>
    /// Progress rate (0~1).
    /// </summary>
    private float _progress;
    /// <summary>
    /// Animated flag of opening process for this view.
    /// </summary>
    private bool mIsOpening;
    /// <summary>
    /// Construction.
    /// </summary>
    /// <param name="isOpening">Flag of opening process.</param>
    /// <param name="onCompleteEnd">Processing that is called when download processing is completed.</param>
    public DownloadBarWithCommentView(bool isOpening, Action<IProgressView> onCompleteEnd = null)
    {
      // The flag must be set before AddChildren and Layout, which both create or place the audio
      // notice only when it is true.
      mIsOpening = isOpening;
      AddChildren();
      Layout();
      // Only the target is set here; the bar starts at width zero and grows toward this value each
      // frame once ShowAt attaches the listener.
      Progress = 0.001f;
      if (onCompleteEnd != null)
      {
        this.onCompleteEnd = onCompleteEnd;
      }
    }
    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      // The view and the notice are detached only if ShowAt ran; the notice is removed only in
      // opening mode, where it was created.
      if (mTarget_mc != null)
      {
        if (mIsOpening)
        {
          mTarget_mc.removeChild(mAudioNotice);
          mAudioNotice = null;
        }
        mTarget_mc.removeChild(this);
        mTarget_mc = null;

      }
      // The frame listener is removed even when the view was never shown, so no Update call
      // reaches a destroyed bar.
      mProgressBar_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
      base.Destroy();
    }
    /// <summary>
    /// Progress rate (0~1).
    /// </summary>
    public float Progress
    {
      // Reads the drawn bar scale, not the target, so callers see the animated value that trails
      // what they set.
      get { return mProgressBar_mc.scaleX; }
      set { _progress = value; }
    }
    /// <summary>
    /// Update description text.
    /// </summary>
    public void UpdateDescription(int min_1, int min_2)
    {
      // Both arguments are ignored by FormatDescription; the text is the same for any values.
      mDesc_txt.text = FormatDescription(min_1, min_2);
    }
    /// <summary>
    /// Display this view at the display object container.
    /// </summary>
    /// <param name="target_mc">Target to add.</param>
    public void ShowAt(DisplayObjectContainer target_mc)
    {
      mTarget_mc = target_mc;
      // The notice is added before this view, so this view draws above it. It is added only when
      // opening, where it was created.
      if (mIsOpening)
      {
        mTarget_mc.addChild(mAudioNotice);
      }
      mTarget_mc.addChild(this);
      // Layout left y at the asset height, so this tween slides the bar up from below into place.
      MoveTo(this, 0f, 0f, 0.3f, 0f, true, "easeInOutExpo");
      mProgressBar_mc.addEventListener(CEvent.ENTER_FRAME, Update);
    }

    /// <summary>
    /// Get resize layout.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();

      // Fit to stage width first, because the height read below depends on the scale this applies.
      LayoutUtils.FitToStageWidth(mAsset_mc);
      LayoutUtils.BottomLeft(mAsset_mc, 0f, 0f);
      // Starting y one asset height down hides the bar until the tween in ShowAt moves it to zero.
      y = mAsset_mc.height;
      ResizedHeight = mAsset_mc.height;

      if (mIsOpening)
      {
        Scale(mAudioNotice, LayoutUtils.MAX_SCALE);
        mAudioNotice.x = LayoutUtils.STAGE_W / 2f;
        mAudioNotice.y = LayoutUtils.STAGE_H / 2f;
      }
    }
    /// <summary>
    /// Add child display objects.
    /// </summary>
    private void AddChildren()
    {
      AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT, "DownLoadBarWithCommentView"));
      mProgressBar_mc = AsMovieClip(mAsset_mc, "bar_mc");
      // The bar starts empty; Update grows it by scaleX, where 1 means full.
      mProgressBar_mc.width = 0f;
      AddTitle();
      AddDescription();
      if (mIsOpening)
      {
        mAudioNotice = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_AUDIO_NOTICE, "AudioNotice");
      }
    }
    /// <summary>
    /// Add title field.
    /// </summary>
    private void AddTitle()
    {
      var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0x91AF7D), 40, TextFieldAlign.CENTER, false, 1.2f);
      mTitle_txt = ReversidText.CreateField(format);
      // Width here is the asset width read before the text is added, so each line spans the whole
      // asset and centers on it.
      mTitle_txt.width = width;
      mTitle_txt.y = 40;
      mAsset_mc.addChild(mTitle_txt);
      mTitle_txt.text = "データダウンロード中";
    }
    /// <summary>
    /// Add description field.
    /// </summary>
    private void AddDescription()
    {
      var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0x91AF7D), 30, TextFieldAlign.CENTER, false, 1.2f);
      mDesc_txt = ReversidText.CreateField(format);
      mDesc_txt.width = width;
      mDesc_txt.y = 90;
      mAsset_mc.addChild(mDesc_txt);
      UpdateDescription(1, 1);
    }
    /// <summary>
    /// Processing to be performed when download processing is completed.
    /// </summary>
    private void Complete()
    {
      mProgressBar_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
      // Completion only recolors and retitles the title; the description is hidden instead of
      // changed.
      mTitle_txt.textFormat.color = ReversidText.COLOR_YELLOW;
      mTitle_txt.text = "データダウンロード完了";
      MoveTo(mTitle_txt, 0f, 60f, 0.2f, 0f, false, "easeOutExpo");
      mDesc_txt.visible = false;
      if (onCompleteEnd != null)
      {
        // The callback is delayed one second so the completed title can stay on screen first.
        UnityUtils.StartCoroutine(DelayEnd(onCompleteEnd));
      }
    }
    /// <summary>
    /// Coroutine processing after the complete method is called.
    /// </summary>
    private IEnumerator DelayEnd(Action<IProgressView> callback)
    {
      yield return new WaitForSeconds(1);
      callback(this);
    }
    /// <summary>
    /// Create formatted description.
    /// </summary>
    private string FormatDescription(int min_1, int min_2)
    {
      StringBuilder text = new StringBuilder();
      text.Append("※Wi-Fi環境を推奨");
      return text.ToString();
    }
    private void Update(CEvent e)
    {
      // A bar within 0.001 of full counts as complete; Complete removes this listener, so it runs
      // once.
      if (Mathf.Abs(this.Progress - 1) > 0.001f)
      {
        if (this.Progress < _progress)
        {
          // Each frame closes a tenth of the remaining gap. From 0 toward 1 the bar reaches 0.1,
          // then 0.19, then 0.271, and so on; it nears the target without passing it.
          mProgressBar_mc.scaleX += (_progress - this.Progress) * 0.1f;
        }
      }
      else
      {
        Complete();
      }
    }

  }
}
