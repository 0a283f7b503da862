/*
 * A watcher clock that observes a placed card's lifetime for a wrapped skill. It keeps the base's
 * duration parsing and proxying and fixes its own timing and conditions. Its Id gains a suffix, so
 * it differs from the wrapped skill's Id. Unlike the bomb, it does not override Keep, so that
 * value still comes from the wrapped definition.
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
	/// LifeTimeWatcher Skill Definition クラス
	/// 設置カードのライフタイム(持続時間)を監視する、Clkスキル
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class LifeTimeWatcherDef : AbstractClockSkillDef
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		[Newtonsoft.Json.JsonIgnore] public override string Id { get { return OriginDef.Id + "_lifetime_watcher"; } }
		/// <summary>
		/// The begin and end markers use the same fixed value, and the wrapped definition's
		/// lifetime is ignored.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override string LifeTime_Begin { get { return "10B"; } }
		[Newtonsoft.Json.JsonIgnore] public override string LifeTime_End { get { return "10B"; } }
		/// <summary>
		/// A new list is built on every read, so callers cannot change the timing that later reads
		/// return.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override List<string> InvokeTiming {
			get { var ret = new List<string>();
				ret.Add("10B"); return ret;
			}
		}
		/// <summary>
		/// Fixed conditions replace the wrapped skill's conditions for this wrapper.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public override string Condition_Start { get { return "AlwaysSuccess"; } }
		[Newtonsoft.Json.JsonIgnore] public override string Condition { get { return "OpponentTurn"; } }

		/////////////////////////////////////////////////////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="def">Skill Def</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public LifeTimeWatcherDef(ISkillDef def) : base(def) {
			// Tags the type after the base constructor has parsed Duration. The JSON constructor
			// below skips this line and uses the serialized ClockType instead.
			ClockType = ClockType.LIFETIME;
		}

		/// <summary>
		/// コンストラクタ (JSONデシリアライズ用コンストラクタ)
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		public LifeTimeWatcherDef(ClockType clockType, int duration, ISkillDef originDef) : base(clockType, duration, originDef) {
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.LifeTimeWatcherDef"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.LifeTimeWatcherDef"/>.
		/// </returns>
		public override string ToString ()
		{
			// The base adds no ToString of its own, so the second line is object's default type
			// name.
			return string.Format ("[LifeTimeWatcher]\n{0}", base.ToString());
		}



		// Cloneメソッドを上書きしてプロパティを設定
		public override ISkillDef Clone() {
			// Rebuilding through the definition constructor parses the clock parameters again and
			// resets ClockType to LIFETIME.
			var clone = new LifeTimeWatcherDef(OriginDef.Clone());
			// The current count is copied after construction. Without this step the clone would
			// restart from the parsed turn value, for example 5 instead of a remaining 2.
			clone.Duration = this.Duration;
			return clone;
		}


	} // class : LifeTimeWatcherDef


}
