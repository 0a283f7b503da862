/*
 * Shows a countdown clock over a board piece: a number clip with a spinning ring, tinted by a
 * skill-type frame label. Create builds the clip, sets its colour and count, and hides it. Show
 * places it over the piece's "clock" child and fades it in; Hide stops the fade and takes it off
 * the display list. CountDown spins and swells the clock while stepping the count down by one;
 * when the count reaches zero it fades the clock out and destroys it. A static list of initialized
 * clocks lets ShowAll and HideAll act on all of them at once.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using pumpkin.display;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
	public class ClockView
	{
		/// <summary>
		/// Initialize fills this registry without duplicates and Destroy removes entries one by
		/// one; ShowAll and HideAll iterate it.
		/// </summary>
		private static List<ClockView> allClockView = new List<ClockView>();

        private readonly MovieClip view;
        private readonly MovieClip number;
        private readonly MovieClip spinner;
        private readonly MovieClip spinner_gra;
		private GameObject _piece;

		private int _count;
		public int Count {
			get { return _count; }
			set {
				_count = value;
				ChangeCount(_count);
				// The colour label is re-applied after every count change, so _currentColorIndex
				// must already be set; Initialize sets it before assigning Count.
				ChangeColor(_currentColorIndex);
			}
		}

		private string _currentColorIndex;

		private Routine2 twn;

		/// <summary>
		/// Holds the scale after the 0.55 shrink in AddToDisplayList; CountDown scales relative to
		/// it.
		/// </summary>
		private float _initScale;

        public ClockView(GameObject target)
		{
			_piece = target.transform.Find("clock").gameObject;

			this.view = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "clock");
			if (this.view == null) {
				Debug.LogError("failed to build ClockView");
				return;
			}

            this.number     = view.getChildByName<MovieClip>("num");
            this.spinner    = view.getChildByName<MovieClip>("ring");
            this.spinner_gra= spinner.getChildByName<MovieClip>("gra");

			number.gotoAndStop(1);
			spinner.stop();

		}

        public static ClockView Create(GameObject target, int initTime,SkillType skillType) {
            initTime = (initTime == int.MaxValue) ? 0 : initTime; //単調没収時は値がinit.maxvalueに代入されてことがあるのでそれを回避
			var clockView = new ClockView(target);
			clockView.Initialize(initTime, skillType);
			AddToDisplayList(clockView);
			return clockView;
		}

		/// <summary>
		/// clockViewをまだDisplayListに追加していなければ追加する
		/// </summary>
		/// <param name="clockView">ClockView.</param>
		private static void AddToDisplayList(ClockView clockView){
			var view = clockView.view;
            if (view.stage != null) {
				return;
			}
			view.AddToDisplayList(true, Layer.BACKGROUND);
			clockView.view.scaleX *= 0.55f;
			clockView.view.scaleY *= 0.55f;
			clockView._initScale = clockView.view.scaleX;
		}

        /// <summary>
        /// 初期化する
        /// </summary>
		public void Initialize(int initialCount, SkillType skillType)
		{
			// Colour goes first so the Count setter, which re-applies _currentColorIndex, has a
			// label to use.
			ChangeColor(skillType);
			Count = initialCount;
			Hide();
			if (!allClockView.Contains (this)) {
				allClockView.Add (this);
			}
		}

		public static IEnumerator ShowAll()
		{
			return Routine2.Parallel(allClockView.Select(cv => cv.Show()));
		}
		
		public static void HideAll()
		{
			allClockView.ForEach(cv => {
				cv.Hide ();
			});
		}
		
		/// <summary>
		/// オブジェクトを表示するためのEnumratorを返す
		/// このメソッドでは表示用のオブジェクトを生成しない
		/// </summary>
		public IEnumerator Show()
		{
			var pos = UnityUtils.WorldToScreen(_piece.transform.position);
            view.x = pos .x;
			view.y = pos .y;

			spinner.play();
			
			// Stops a running fade so two tweens never write alpha at once.
			if (twn != null) twn.Stop();

			// Fades alpha from its current value to 1; the clip is re-added to the display list
			// and made visible when the tween starts.
			twn = Tween.Create(view.alpha, 1f, 1f,0.0f, Easing.easeInOutExpo)
				.OnStart(() => {
				AddToDisplayList(this);
				view.visible = true;
			})
				.OnUpdate(v => {
                    view.alpha = v;
			})
				.ToRoutine();
			return twn;
		}
		
		/// <summary>
		/// オブジェクトを非表示にする
		/// このメソッドでは表示用のオブジェクトを削除しない
		/// </summary>
		public void Hide()
		{
			if (twn!=null) twn.Stop();
			
			spinner.stop();

            view.RemoveFromDisplayList();
            view.alpha = 0;
            view.visible = false;
		}
		
		/// <summary>
		/// 表示オブジェクトを削除する
		/// show/hideでは削除できない
		/// </summary>
		public void Destroy() {
			Hide ();
            view.RemoveFromDisplayList();

			if (allClockView.Contains (this)) {
				allClockView.Remove (this);
			}
		}

		/// <summary>
		/// カウント数を変更する
		/// </summary>
		public void ChangeCount(int cnt)
		{
			if(cnt<0 || 9<cnt) return;
			// Digit 0 lives on frame 10 of the number clip, so 0 shows frame 10 and 3 shows frame
			// 3; values outside 0–9 leave the display unchanged.
			int target = (cnt == 0) ? 10 : cnt;
            number.gotoAndStop(target);
		}

		/// <summary>
		/// 色を変更する
		/// </summary>
		public void ChangeColor(string frameLabel)
		{
			_currentColorIndex = frameLabel;
			spinner_gra.gotoAndStop(_currentColorIndex);
			MovieClip blinkNum = (number as DisplayObjectContainer).getChildAt<MovieClip>(0);
			blinkNum.gotoAndStop (_currentColorIndex);
		}

		public void ChangeColor(SkillType skillType)
		{
			ChangeColor(skillType.ToString().ToLower());
		}


		
		/// <summary>
		/// カウントダウン
		/// </summary>
		public void CountDown()
		{
			var targetCount = _count -1;
			var updated = false;
			
			// The tween value runs from 4π down to 0 over one second. cos(v) on scaleX turns the
			// clock edge-on and back through two full turns. scaleFactor takes sin of v mapped
			// onto π..0, giving 1 at both ends and 2.5 halfway.
			UnityUtils.StartCoroutine(
			Routine2.Serial(
				Tween.Create(Mathf.PI * 4, 0f, 1f,0.0f, Easing.easeInOutQuad)
					.OnUpdate(v=> {
						var cos = Mathf.Cos(v);
						
						float t = v/(Mathf.PI*4) * Mathf.PI;
						var scaleFactor = Mathf.Sin(t) * 1.5f + 1;
						
						view.scaleX = cos * _initScale * scaleFactor;
						view.scaleY = _initScale * scaleFactor;
						
						// When the next count is zero, the digit is not changed: alpha follows
						// v/(4π) from 1 to 0 and the clock is destroyed on completion. Otherwise
						// the count steps down, and the updated flag limits that to a single
						// change partway through the spin.
						if(targetCount == 0) {
							view.alpha = v / (Mathf.PI * 4);
						} else if (!updated && v < 7.5f && _count != targetCount) {
							updated = true;
							Count = targetCount;
						}
					})
					.OnComplete(()=> {
						if(targetCount == 0) {
							Destroy();
						}	
					})
					.ToRoutine()
			));
		}

	}
}
