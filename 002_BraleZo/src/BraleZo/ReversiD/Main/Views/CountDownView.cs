/*
 * Runs a seconds countdown on a bitmap number with a segmented progress ring. StartCountDown shows
 * a value, animates it, and schedules itself one second later with the value minus one. When the
 * value reaches zero or less, it calls the timeout callback and stops. Only one timer id is kept,
 * so a new start or Destroy cancels the pending step. The countdown callback receives every value,
 * including the final one that triggers the timeout.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class CountDownView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Number of progress parts, named "part_1_mc" through "part_6_mc" inside progress_mc.
        /// </summary>
        private const int PROGRESS_TOTAL = 6;

        private System.Action mTimeoutCallback;
        private System.Action<int> mCountDownCallback;
        private CountDownType mType;

        /// <summary>
        /// Id of the single pending one-second step.
        /// </summary>
        private int mTimerId;

        private BitmapText mCount_mc;
        private MovieClip mProgress_mc;

        public CountDownView(CountDownType type, System.Action timeoutCallback, System.Action<int> countDownCallback)
        {
            mType = type;
            mTimeoutCallback = timeoutCallback;
            mCountDownCallback = countDownCallback;

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "CountDown"));
            AddChildren();
            Layout();
        }

        public CountDownView(MovieClip asset, CountDownType type, System.Action timeoutCallback, System.Action<int> countDownCallback) : base(asset)
        {
            // A null asset is only logged; construction continues with it.
            if (asset == null)
            {
                UnityEngine.Debug.LogError("asset is null." + "\n");
            }

            mType = type;
            mTimeoutCallback = timeoutCallback;
            mCountDownCallback = countDownCallback;
            AddChildren();
            Layout();
        }

        public int Count { get; private set; }

        public override void Destroy()
        {
            Timer.ClearTimeout(mTimerId);
            base.Destroy();
        }

        public void StartCountDown(int now)
        {
            // Cancels any pending step, so calling this again restarts the countdown instead of
            // running two chains.
            Timer.ClearTimeout(mTimerId);

            Count = now;

            if (mCountDownCallback != null)
            {
                mCountDownCallback(Count);
            }

            // The timeout callback is invoked without a null check, so a non-null timeoutCallback
            // must be supplied. The number is not redrawn for this final value.
            if (Count <= 0)
            {
                mTimeoutCallback();
                return;
            }

            var count = Count.ToString();
            mCount_mc.Text = count;
            // Scale per digit count: 3 digits 0.6, 2 digits 0.75, 1 digit 0.95. For one digit the
            // text pops from 0.55 up to 0.95 over 0.45s.
            var digit = count.Length == 3 ? 0.6f : count.Length == 2 ? 0.75f : 0.95f;
            const float defScaleX = 0.4f;

            Scale(mCount_mc.Container, digit - defScaleX);
            ScaleTo(mCount_mc.Container, digit, 0.45f, 0, true, "easeOutExpo");
            FadeIn(mCount_mc, 0.1f, 0, false, "linear");

            // Each step re-enters with Count - 1, so StartCountDown(3) shows 3, 2, 1 and calls the
            // timeout about three seconds later.
            mTimerId = Timer.SetTimeout(1000, () => { StartCountDown(Count - 1); }, null);
            AnimateProgress();
        }

        private void AddChildren()
        {
            mCount_mc = new BitmapText(BitmapTextType.COUNTER, UnityEngine.TextAlignment.Center, TextBaseline.MIDDLE);
            mAsset_mc.addChild(mCount_mc);
            mCount_mc.y = -3;

            mProgress_mc = AsMovieClip(mAsset_mc, "progress_mc");


            var base_mc = AsMovieClip(mAsset_mc, "base_mc");
            // The base frame is the integer value of the CountDownType given to the constructor.
            base_mc.gotoAndStop((int) mType);
        }

        private void AnimateProgress()
        {
            // Each part i fades in after a delay of i * STEP_TIME, so the parts appear in order
            // with part 6 last.
            const float STEP_TIME = 0.02173913f;

            for (int i = 1; i <= PROGRESS_TOTAL; i++)
            {
                var mc = AsMovieClip(mProgress_mc, "part_" + i + "_mc");
                FadeIn(mc, 0.1f, STEP_TIME * i, true, "linear");
            }
        }
    }
}
