/*
 * A time-bomb clock around a skill definition. It keeps the base's duration parsing and proxying
 * but fixes its own timing and condition settings, whatever the wrapped skill says. Its Id gains a
 * suffix, so it differs from the wrapped skill's Id.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Models
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Clock Bomb Skill Definition クラス
	/// タイムボム
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class ClockBombDef : AbstractClockSkillDef
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// ゲッター・セッター
		// ######  OriginDef と比べて変化しているゲッター
		[Newtonsoft.Json.JsonIgnore] public override string Id { get { return OriginDef.Id + "_bomb_wrapper"; } }
		/// <summary>
		/// Fixed lifetime markers. The wrapped definition's LifeTime_Begin and LifeTime_End are
		/// ignored for a bomb.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override string LifeTime_Begin { get { return "3D"; } }
		[Newtonsoft.Json.JsonIgnore] public override string LifeTime_End { get { return "10B"; } }
		/// <summary>
		/// A new single-element list is built on every read, so a caller that changes it does not
		/// affect later reads.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override List<string> InvokeTiming {
			get { var ret = new List<string>();
				ret.Add("10B"); return ret;
			}
		}
		/// <summary>
		/// The start condition and the run condition are both fixed strings. They replace the
		/// wrapped skill's conditions for this wrapper.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override string Condition_Start { get { return "AlwaysSuccess"; } }
		[Newtonsoft.Json.JsonIgnore] public override string Condition { get { return "OpponentTurn"; } }
		/// <summary>
		/// Always false, unlike the base, which proxies Keep from the wrapped definition.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override bool Keep { get { return false; } }

		/////////////////////////////////////////////////////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="def">Skill Def</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public ClockBombDef(ISkillDef def) : base(def) {
			// The base constructor runs first. It sets Duration from the clock parameters, or
			// throws ArgumentException if they are missing, and only after that is the type tagged
			// here.
			ClockType = ClockType.CLOCKBOMB;
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ClockBombDef"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ClockBombDef"/>.
		/// </returns>
		public override string ToString ()
		{
			// AbstractClockSkillDef does not override ToString, so the second line is object's
			// default type name.
			return string.Format ("[ClockBombDef]\n{0}", base.ToString());
		}



	} // class : ClockBombDef


}
