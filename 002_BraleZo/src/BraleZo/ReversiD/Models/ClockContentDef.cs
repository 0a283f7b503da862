using System;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Models
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Clock Content Skill Definition クラス
	/// タイムボム
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class ClockContentDef : AbstractClockSkillDef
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
		public ClockContentDef(ISkillDef def) : base(def) {
			// ClockType is assigned after the base constructor has parsed Duration, because the
			// base constructor cannot know the subtype.
			ClockType = ClockType.CONTENT;
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ClockContentDef"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ClockContentDef"/>.
		/// </returns>
		public override string ToString ()
		{
			// The label in this string is shared with LifeTimeClockDef, so the log text alone
			// cannot tell the two apart.
			return string.Format ("[LifeTimeClockDef]\n{0}", base.ToString());
		}



	} // class : ClockContentDef


}
