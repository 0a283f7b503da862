/*
 * Plain countdown clock view, with no bomb stage. It follows the same show and hide fade as the
 * bomb clock and keeps the spinner graphic's color frame in step with the base class. It destroys
 * itself once a rotation reaches 0.
 */
using UnityEngine;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.events;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Views
{
	public class ClockView : AbstractClockView
	{
		readonly MovieClip spinner,spinner_gra;
		Routine2 twn;
		
		public ClockView(GameObject target) : base(target)
		{
			spinner = View.getChildByName<MovieClip>("ring");
			spinner_gra = spinner.getChildByName<MovieClip>("gra");
			spinner.stop();
		}
		
		public static IClockView Create(GameObject target, int initTime, SkillType skillType) {
			// int.MaxValue becomes 0. This clock has no subtypes, so both subtype arguments are
			// passed as UNKNOWN.
			initTime = initTime != int.MaxValue ? initTime : 0;
			ClockView clock = new ClockView(target);
			clock.Initialize(initTime, skillType, ProtectionType.UNKNOWN, PenetrateType.UNKNOWN);
			AbstractClockView.AddToDisplayList(clock);
			return clock;
		}
		
		protected override string assetName { get { return "clock"; } }
		
		public override IEnumerator Show ()
		{
			// Places the view at the placeholder's screen position and fades alpha to 1 over 1 s,
			// adding it to the display list when the tween starts. Any earlier tween is stopped
			// first.
			Vector2 location = UnityUtils.WorldToScreen(PlaceHolder.transform.position);
			View.x = location.x;
			View.y = location.y;
			spinner.play();
			if (twn != null) twn.Stop();
			twn = Tween.Create(View.alpha, 1.0f, 1.0f, 0.0f, Easing.easeInOutExpo).
				OnStart(() => {
					    AddToDisplayList(this);
						View.visible = true;
					}).
				OnUpdate(v => View.alpha = v).ToRoutine();
			return twn;
		}
		
		public override void Hide()
		{
			// Stopping the tween first keeps an unfinished fade-in from making the view visible
			// again.
			if (twn != null) twn.Stop();
			//止める
			spinner.stop();
			UniSWFUtils.RemoveFromDisplayList(View);
			View.alpha = 0;
			View.visible = false;
		}
		
		public override void ChangeColor (string frameLabel)
		{
			base.ChangeColor(frameLabel);
			spinner_gra.gotoAndStop(_currentColorIndex);
		}
		
		public override System.Action<int> OnCompleteRotate {
			get {
				// Unlike the bomb clock, this does not store the count; a rotation that reaches 0
				// simply destroys the clock.
				return targetCount => {
					if(targetCount == 0) Destroy();
				};
			}
		}
	}
}
