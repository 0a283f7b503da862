/*
 * Drives a battle clock's digit display. The display is a movie clip built from a named SWF asset:
 * its "num" child shows a digit frame, and that child's first child shows a colour frame.
 * Initialize sets the colour, the count and a DefaultCountDown behaviour, then hides the view and
 * registers it in a static list. ShowAll, HideAll and FireAll act on that list, and Destroy
 * removes the clock from it. CountDown hands off to the behaviour, which tweens a flip, lowers
 * Count partway through and reports the new count through OnCompleteRotate.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Battles.Views
{
    public abstract class AbstractClockView : IClockView
    {
        protected MovieClip number;

        ////////////////////////////
        // cache for internal api
        protected string _currentColorIndex;
        protected int    _count;

        /// <summary>
        /// 内部クラスから ICountDownBehaviour.Rotate などを invoke させるために用意している.
        /// </summary>
        internal ICountDownBehaviour _cdBehaviour;

        protected abstract string assetName { get; }
        public abstract IEnumerator Show ();
        public abstract void Hide ();
        public abstract Action<int> OnCompleteRotate { get; }

        protected AbstractClockView(GameObject target)
        {
            this.PlaceHolder = target.transform.Find("clock").gameObject;
            Build();
        }

        /// <summary>
        /// Holds every initialized clock that has not been destroyed. It is shared by all
        /// subclasses, so ShowAll, HideAll and FireAll reach every clock at once, and Initialize
        /// adds each instance at most once.
        /// </summary>
        protected static readonly List<IClockView> allClockView = new List<IClockView>();

        public MovieClip View { get; private set;}
        public GameObject  PlaceHolder { get; private set;}
        public float InitScale { get; private set; }
        /// <summary>
        /// Parses the cached colour label back into a SkillType. The upper-cased label must match
        /// an enum name and is then parsed ignoring case; a null, empty or unmatched label gives
        /// UNKNOWN. ChangeColor(SkillType) stores the lower-cased name, so the two round-trip.
        /// </summary>
        public SkillType SkillType
        {
            get 
            {
                if (String.IsNullOrEmpty (_currentColorIndex)) { return SkillType.UNKNOWN; }
                if (Enum.IsDefined (typeof (SkillType), _currentColorIndex.ToUpper ()))
                {
                    return (SkillType)Enum.Parse (typeof (SkillType), _currentColorIndex, true);
                }
                return SkillType.UNKNOWN;
            }
        }

        public int Count
        {
            get { return _count; }
            // Shows the digit first, then reapplies the cached colour label, because ChangeColor
            // targets the first child of the digit clip on whatever frame it now shows.
            set
            {
                _count = value;
                ChangeCount (_count);
                ChangeColor (_currentColorIndex);
            }
        }

        protected void Build ()
        {
            View = BuildView ();
            if (View == null)
            {
                Debug.LogError ("failed to build ClockView");
                return;
            }

            // The digit clip starts on frame 1, which ChangeCount maps to the digit 1.
            number = View.getChildByName<MovieClip> ("num");
            number.gotoAndStop (1);
        }

        public virtual IEnumerator Fire ()
        {
            return Routine2.Empty ();
        }

        public virtual void Initialize (int initialCount, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType)
        {
            // Colour is set before Count so that the Count setter reapplies this label rather than
            // an earlier or empty one.
            ChangeColor (skillType);
            Count = initialCount;
            this._cdBehaviour = new DefaultCountDown(this);
            Hide ();
            if (!allClockView.Contains (this)) { allClockView.Add (this); }
        }

        protected MovieClip BuildView () { return LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_UI, assetName); }

        protected static void AddToDisplayList (IClockView clockView)
        {
            var target = clockView.View;
            // Only clocks not yet on the stage are added, so SetInitScale's 0.55 shrink runs once
            // per clock. A second call would compound it, e.g. 1 → 0.55 → 0.3025.
            if (target.stage != null) { return; }
            UniSWFUtils.AddToDisplayList (target, true, Layer.BACKGROUND);
            clockView.SetInitScale ();
        }

        public void SetInitScale ()
        {
            View.scaleX *= 0.55f;
            View.scaleY *= 0.55f;
            // InitScale records the shrunk size, and both StartBlink and the countdown tween scale
            // relative to it.
            InitScale = View.scaleX;
        }

        public static IEnumerator ShowAll ()
        {
            // Runs every clock's Show in parallel only if at least one view is hidden; if all are
            // visible it returns an empty routine.
            return allClockView.Any (cv => !cv.View.visible) ? Routine2.Parallel (allClockView.Select (cv => cv.Show ())) : Routine2.Empty ();
        }

        public static void HideAll () { allClockView.ForEach (cv => cv.Hide ()); }

        public void Destroy ()
        {
            Hide ();
            UniSWFUtils.RemoveFromDisplayList (View);
            if (allClockView.Contains (this)) { allClockView.Remove (this); }
        }

        public static IEnumerator FireAll () { return Routine2.Parallel (allClockView.Select (cv => cv.Fire ())); }

        public void ChangeCount (int cnt)
        {
            // Digits 1–9 map to frames 1–9 and 0 maps to frame 10; values outside 0–9 leave the
            // shown frame unchanged.
            if (cnt < 0 || cnt > 9) { return; }
            int i = (cnt == 0) ? 10 : cnt;
            number.gotoAndStop (i);
        }

        public void ChangeColor (SkillType skillType)
        {
            ChangeColor (skillType.ToString ().ToLower ());
        }

        public virtual void ChangeColor (string frameLabel)
        {
            _currentColorIndex = frameLabel;

            var clock = number.getChildAt<MovieClip> (0);
            clock.gotoAndStop (_currentColorIndex);
        }

        public void CountDown ()
        {
            this._cdBehaviour.Rotate();
        }

        /// <summary>
        /// カードタップ後に点滅させるアニメーション.
        /// </summary>
        public void StartBlink ()
        {
            int soft = Application.targetFrameRate;
            Application.targetFrameRate = 30;
            var target = View;
            var cur  = 1.0f;
            // The blink scales between 0.9 and 1.4 times InitScale, e.g. 0.495 to 0.77 for an
            // InitScale of 0.55. Alpha is 2v clamped to 0–1, so it stays fully opaque once v
            // reaches 0.5.
            var min  = InitScale * 0.9f;
            var max  = InitScale * 1.4f;
            Blink.StartBlink (target, cur, min, max, (disp, v) =>
                {
                    disp.scaleX = v;
                    disp.scaleY = v;
                    disp.alpha = Mathf.Clamp01(v * 2.0f);
                }, BlinkType.SOFT, -(Mathf.PI * 0.5f));
            Application.targetFrameRate = soft;
        }
    }
    /// <summary>
    /// デフォルトの CountDown Behaviour
    /// </summary>
    class DefaultCountDown : ICountDownBehaviour
    {
        readonly IClockView _clock;
        public DefaultCountDown(IClockView clock) { this._clock = clock; }
        public void Rotate()
        {
            // The target is fixed when the rotation starts, so OnCompleteRotate receives Count − 1
            // as it was at this call.
            int targetCount = _clock.Count - 1;
            float initScale = _clock.InitScale;
            var view = _clock.View;

            bool updated = false;
            UnityUtils.StartCoroutine(Tween.Create(4.0f * Mathf.PI, 0f, 1f, 0f, Easing.easeInOutQuad)
                .OnUpdate(v =>
                {
                    // cos(v) on scaleX narrows the view to zero and mirrors it as v sweeps, while
                    // q = sin(v/4)·1.5 + 1 (r2p equals v/4) enlarges both axes. At v = 2π, cos is
                    // 1 and q is 2.5, so both scales are 2.5 × initScale.
                    var x = Mathf.Cos(v);
                    float r2p = v / (4 * Mathf.PI) * Mathf.PI;
                    float q = Mathf.Sin(r2p) * 1.5f + 1f;
                    view.scaleX = x * initScale * q;
                    view.scaleY = 1 * initScale * q;

                    // When counting down to 0, alpha follows v/(4π), e.g. 0.5 at v = 2π, and the
                    // count is not changed here.
                    if (targetCount == 0)
                    {
                        view.alpha = v / (4 * Mathf.PI);
                    }
                    else if (!updated && v < 7.5f)
                    {
                        // The count changes at most once: on the first update where v is below 7.5
                        // and Count differs from the target. This makes the new digit appear
                        // during the flip.
                        if (_clock.Count != targetCount)
                        {
                            updated = true;
                            _clock.Count = targetCount;
                        }
                    }
                })
            .OnComplete(() => { _clock.OnCompleteRotate(targetCount); })
            .ToRoutine());
        }
    }
}
