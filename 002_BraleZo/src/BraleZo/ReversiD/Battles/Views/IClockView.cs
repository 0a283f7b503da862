/*
 * Shared view contract for clocks and bombs. It wraps a MovieClip and carries a settable count, an
 * initial scale, and a rotation-complete callback that takes an int.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views {

	/// <summary>
	/// ClockとBombに共有のインターフェース
	/// </summary>
	public interface IClockView {
		MovieClip View { get; }

		int Count { get; set; }

		float InitScale { get; }

		Action<int> OnCompleteRotate { get; }

		/// <summary>
		/// Takes the starting count along with the skill, protection and penetrate types.
		/// </summary>
		void Initialize(int initialCount, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType);

		IEnumerator Show();

		void Hide();

		IEnumerator Fire();

		void SetInitScale();

		void CountDown();

		void StartBlink();

		void Destroy();

		void ChangeColor(SkillType skillType);
	}

	/// <summary>
	/// Internal single-method contract for a count-down rotation step.
	/// </summary>
	interface ICountDownBehaviour {
		void Rotate();
	}
}
