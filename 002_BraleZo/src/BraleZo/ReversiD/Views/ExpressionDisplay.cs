/*
 * Shows a running multiplier as "x" plus a number and applies it to a base value. Increment adds 1
 * to an additive count, and Multiple scales a multiplicative factor. Each of them plays a sound
 * picked from a call counter, then pops the number in through UpdateDisplay. Calc multiplies the
 * base by the combined value, rounds it, animates the number away and resets both parts to
 * neutral. Only one animation routine is kept: any running one is stopped before a new one starts.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Assets;

using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	public class ExpressionDisplay : Display, ICalculatable, IExpression
	{
		private float mult_value;
		private float increment_value;
		internal readonly NumberDisplay NumDisp;
		private readonly DisplayObjectContainer numDispContainer;
		/// <summary>
		/// This is the value the multiplier is applied to. Calc replaces it with the rounded
		/// result, so later Calc calls compound.
		/// </summary>
		private float _base;
		private Routine2 anim;
		public int _value_final { get; private set; }

		public ExpressionDisplay(NumberStyle style, int size, float value_primary, Align align)
			: base(null)
		{
			_base = value_primary;

			numDispContainer = new DisplayObjectContainer();
			addChild(numDispContainer);
			NumDisp = NumberDisplay.Create(style, align, 0.9f);
			NumDisp.name = "Expression";
			NumDisp.Size = size;
			// The digits are raised by half their size, and ResetDisp lowers the container by half
			// the size minus 8.
			NumDisp.y = -size * 0.5f;
			numDispContainer.addChild(NumDisp);

			ResetNum();
			ResetDisp();

			visible = false;
		}

		/// <summary>
		/// An increment of 0 counts as 1, so a factor on its own is not zeroed. For example, a
		/// factor of 1.5 with no increments gives 1.5, and after two Increments it gives 1.5 × 2 =
		/// 3.
		/// </summary>
		public float Value { get { return mult_value * ((increment_value != 0.0f) ? increment_value : 1); } }

		private void ResetNum()
		{
			mult_value = 1;
			increment_value = 0;
		}

		private void ResetDisp()
		{
			// For example, a Size of 40 gives a y of 12. This undoes the upward drift that Calc's
			// animation adds.
			numDispContainer.y = NumDisp.Size * 0.5f - 8f;
			numDispContainer.alpha = 1f;
		}

		private void StopAnim()
		{
			if (anim != null) { anim.Stop(); }
			anim = null;
		}

		// 計算数+1アニメーション
		private int updateinvokeCount = 0;/*連鎖数*/
		/// <summary>
		/// The counter chooses the count sound through SE.GetPieceCountSE, and nothing in this
		/// class resets it.
		/// </summary>
		public IEnumerator Increment(bool initialVisible = true)
		{
			return Routine2.Lazy(() =>
			{
				updateinvokeCount++;
				
				ResetDisp();
				AudioManager.PlayAudioEvent(SE.GetPieceCountSE(updateinvokeCount));

				visible = initialVisible;
				increment_value++;

				return UpdateDisplay(isInt: true);
			});
		}

		// 計算数*アニメーション
		public IEnumerator Multiple(float dest = 1f, bool initialVisible = true)
		{
			// dest multiplies the factor, so the default of 1 leaves Value unchanged but still
			// plays the sound and redraws.
			return Routine2.Lazy(() =>
			{
				updateinvokeCount++;
				ResetDisp();
				AudioManager.PlayAudioEvent(SE.GetPieceCountSE(updateinvokeCount));

				visible = initialVisible;
				mult_value *= dest;

				return UpdateDisplay();
			});
		}

		private IEnumerator UpdateDisplay(bool isInt = false)
		{
			// Integer mode rounds, so 2.6 shows as 3. Otherwise two decimals are shown: any
			// nonzero Value below 0.01, negatives included, shows as 0.01, and exactly 0 shows as
			// 0.00.
			var finalValueStr = (isInt)
				? Mathf.RoundToInt(Value).ToString()
				: ((Value != 0)
					? (Value < 0.01f
						? 0.01f.ToString("F2")
						: Value.ToString("F2"))
						: 0f.ToString("F2")
				);

			StopAnim();
			// The first step sets the text and scales the container to 1.5. The tween then runs v
			// from 1 to 0 over 0.3 s, giving a scale of v*0.5+1, which settles at 1.
			anim = Routine2.Parallel(new[]
			{
				Routine2.Func(() =>
				{
					visible = true;
					numDispContainer.scaleY = numDispContainer.scaleX = alpha = scaleY = scaleX = 1f;
					NumDisp.String = ("x" + finalValueStr);
					numDispContainer.scaleY = numDispContainer.scaleX = 1.5f;
					numDispContainer.alpha = 1f;
				})
				, Tween.Create(1, 0, 0.3f, easing: Easing.easeOutBack)
					.OnUpdate(v => { numDispContainer.scaleY = numDispContainer.scaleX = (v * 0.5f) + 1; })
					.OnComplete(() => { numDispContainer.scaleY = numDispContainer.scaleX = 1.0f; }).ToRoutine()
			});
			return anim;
		}

		// 計算
		public bool IsCalcurating { get; private set; }
		public IEnumerator Calc()
		{
			// Returns an empty routine while a calculation is running, when Value is 1 (no
			// change), or when the base is 0.
			if (IsCalcurating) { return Routine2.Empty(); }

			if (ReversidUtils.IsEqualsFloat(Value, 1)) { return Routine2.Empty(); }
			if (ReversidUtils.IsEqualsFloat(_base, 0)) { return Routine2.Empty(); }
			// For example, a base of 120 with a Value of 1.5 gives 180, and 180 becomes the new
			// base.
			_value_final = Mathf.RoundToInt(_base * Value);
			_base = _value_final;
			bool isIncrease = (Value > 1);

			StopAnim();
			// IsCalcurating becomes true only when the tween starts. Each update fades the
			// container, shrinks it to 0.7 of its alpha and moves it up by 5% of the size. The
			// last step resets Value to 1.
			anim = Routine2.Parallel(new[]
			{
				Tween.Create(0, 1, 0.2f, 0.2f, easing: Easing.easeInBack)
				.OnStart(() =>
				{
					IsCalcurating = true;
					AudioManager.PlayAudioEvent((isIncrease) ? "sfx_btl014" : "sfx_btl036");
				})
				.OnUpdate(v =>
				{
					numDispContainer.alpha = 1 - v;
					numDispContainer.scaleY = numDispContainer.scaleX = numDispContainer.alpha * 0.7f;
					numDispContainer.y -= NumDisp.Size * 0.05f;
				})
				.OnComplete(() => IsCalcurating = false)
				.ToRoutine()
				, BasicAnimation.ZoomUp(this, 1, 1, 1.2f, 0.3f, 0.4f)
				, Routine2.Func(() => ResetNum())
			});
			return anim;
		}
	}
}
