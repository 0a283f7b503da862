using System;
using System.Xml.Schema;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Models
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// LifeTimeClock Skill Definition クラス
	/// 設置カードのライフタイム(持続時間)によって効果を発動する、Clkスキル
	///
	/// <example>持続時間X以下で破壊されるとダメージYを与える</example>
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class LifeTimeClockDef : AbstractClockSkillDef
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="def">Skill Def</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public LifeTimeClockDef(ISkillDef def) : base(def) {
			// This uses CONTENT, the same clock type as ClockContentDef; the watcher created from
			// it is the one that carries LIFETIME.
			ClockType = ClockType.CONTENT;
		}

		/// <summary>
		/// コンストラクタ (JSONデシリアライズ用コンストラクタ)
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		public LifeTimeClockDef(ClockType clockType, int duration, ISkillDef originDef) : base(clockType, duration, originDef) {
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.LifeTimeClockDef"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.LifeTimeClockDef"/>.
		/// </returns>
		public override string ToString ()
		{
			return string.Format ("[LifeTimeClockDef]\n{0}", base.ToString());
		}

		
		public ISkillDef CreateWatcher() {
			// The watcher wraps this clock itself rather than the underlying skill, so its
			// Duration is parsed again from the same Param.
			return new LifeTimeWatcherDef(this);
		}


		// Cloneメソッドを上書きしてプロパティを設定
		public override ISkillDef Clone() {
			// Cloning the wrapped definition reparses its clock parameters, so the current
			// remaining Duration has to be copied over afterwards or countdown progress would
			// reset.
			var clone = new LifeTimeClockDef(OriginDef.Clone());
			clone.Duration = this.Duration;
			return clone;
		}


	} // class : LifeTimeClockDef


}
