/*
 * Wraps an existing skill definition so that it can run on a turn clock. Nearly every skill
 * property is read straight through from the wrapped definition, and subclasses override the few
 * that must differ. The definition-based constructor parses the duration from the wrapped
 * definition's JSON parameters. It leaves ClockType for the subclass constructor to assign. The
 * JSON constructor restores all three stored values as they are, so a saved duration survives a
 * round trip.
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
	/// Abstract Skill Definition クラス
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class AbstractClockSkillDef : IClockSkillDef
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// ゲッター・セッター
		// ======================================================================
		public ClockType ClockType { get; protected set; }

		/// <summary>
		/// Remaining turns on the clock, counted down by DecrementDuration. Int32.MaxValue marks a
		/// clock with no turn limit.
		/// </summary>
		public int Duration { get; protected set; }

		/// <summary>
		/// The wrapped definition. Every proxied getter reads from it, so it must be non-null
		/// before any of them is used.
		/// </summary>
		public ISkillDef OriginDef { get; protected set; }


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// #### オリジナルとプロキシするゲッター・セッター ####
		[Newtonsoft.Json.JsonIgnore] public virtual List<string> InvokeTiming { get { return OriginDef.InvokeTiming; } }
		[Newtonsoft.Json.JsonIgnore] public virtual string LifeTime_Begin { get { return OriginDef.LifeTime_Begin; } }
		[Newtonsoft.Json.JsonIgnore] public virtual string LifeTime_End { get { return OriginDef.LifeTime_End; } }
		[Newtonsoft.Json.JsonIgnore] public virtual string Id { get { return OriginDef.Id; } }
		[Newtonsoft.Json.JsonIgnore] public virtual string Condition_Start { get { return OriginDef.Condition_Start; } }
		[Newtonsoft.Json.JsonIgnore] public virtual string Condition { get { return OriginDef.Condition; } }
		[Newtonsoft.Json.JsonIgnore] public virtual bool Keep { get { return OriginDef.Keep; } }
		[Newtonsoft.Json.JsonIgnore] public string UqId { get { return OriginDef.UqId; } }
		[Newtonsoft.Json.JsonIgnore] public string Name { get { return OriginDef.Name; } }
		[Newtonsoft.Json.JsonIgnore] public string Description { get { return OriginDef.Description; } }
		[Newtonsoft.Json.JsonIgnore] public bool Comboable { get { return OriginDef.Comboable; } }
		[Newtonsoft.Json.JsonIgnore] public bool IsTrap { get { return OriginDef.IsTrap; } }
		[Newtonsoft.Json.JsonIgnore] public bool IsAura { get { return OriginDef.IsAura; } }
		[Newtonsoft.Json.JsonIgnore] public string Effect { get { return OriginDef.Effect; } }
		[Newtonsoft.Json.JsonIgnore] public string Method { get { return OriginDef.Method; } }
		[Newtonsoft.Json.JsonIgnore] public int Level { get { return OriginDef.Level; } }
		[Newtonsoft.Json.JsonIgnore] public int MaxLevel { get { return OriginDef.MaxLevel; } }
		[Newtonsoft.Json.JsonIgnore] public SimpleJSON.JSONNode Param { get { return OriginDef.Param; } }
		[Newtonsoft.Json.JsonIgnore] public string ParamStr { get { return OriginDef.ParamStr; } }
		[Newtonsoft.Json.JsonIgnore] public bool IsPrimary { get { return OriginDef.IsPrimary; } }
		[Newtonsoft.Json.JsonIgnore] public SkillType Type { get { return OriginDef.Type; } }
		[Newtonsoft.Json.JsonIgnore] public string CompleteDescription { get { return OriginDef.CompleteDescription; } }
		[Newtonsoft.Json.JsonIgnore] public bool IsMaxLevel { get { return OriginDef.IsMaxLevel; } }
		[Newtonsoft.Json.JsonIgnore] public int SortNo { get { return OriginDef.SortNo; } }
		[Newtonsoft.Json.JsonIgnore] public bool Icon { get { return OriginDef.Icon; } }
		[Newtonsoft.Json.JsonIgnore] public ILocation Location { get { return OriginDef.Location; } }
		[Newtonsoft.Json.JsonIgnore] public bool HasLocation { get { return OriginDef.HasLocation; } }
		/// <summary>
		/// The only proxied property with a setter. Writes go into the wrapped definition, so the
		/// change is visible through both objects.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public Common.Region Region { get { return OriginDef.Region; } set { OriginDef.Region = value; } }
		/// <summary>
		/// The wrapper never exposes a summon card, whatever the wrapped definition holds.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore] public ICard Summon { get { return null; } }
		[Newtonsoft.Json.JsonIgnore] public bool HasSacrifice { get { return OriginDef.HasSacrifice; } }


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="def">Skill Def</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public AbstractClockSkillDef(ISkillDef def) {
			OriginDef = def;
			try {
				// Both lookups go through def.Param, so a definition without parameters fails here
				// and surfaces as the ArgumentException below.
				SimpleJSON.JSONNode node = def.Param;
				SimpleJSON.JSONNode varClock = node["var"]["clock"];
				SimpleJSON.JSONNode defClock = node["param"]["clock"];
				// The constructor rejects the definition only when both the instance values
				// ("var") and the definition defaults ("param") lack a clock node.
				if (varClock == null && defClock == null) {
					throw new System.ArgumentException("there's not clock parameter.");
				}
				// The instance value takes precedence over the default, and fractional turns are
				// truncated. For example, var.clock.turn = 3.7 gives Duration 3. If neither node
				// has "turn", the clock is treated as unlimited.
				Duration = varClock["turn"] != null ? (int)varClock["turn"].AsFloat :
				           defClock["turn"] != null ? (int)defClock["turn"].AsFloat :
				           Int32.MaxValue;
			}
			catch (Exception e) {
				// Any failure during parsing is rethrown as an ArgumentException. This includes
				// the missing-clock case above, and the message carries the inner exception's
				// text.
				throw new ArgumentException(String.Format("failed parsing parameter.\n{0}", e));
			}
		}

		/// <summary>
		/// コンストラクタ (JSONデシリアライズ用コンストラクタ)
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		public AbstractClockSkillDef(ClockType clockType, int duration, ISkillDef originDef) {
			// Values are taken as given and no parameters are parsed, so a deserialized clock
			// keeps its counted-down Duration.
			ClockType = clockType;
			Duration = duration;
			OriginDef = originDef;
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// インターフェースメソッド
		// ======================================================================
		/// <summary>
		/// Clones this SkillDef.
		/// you should override this method if your class has addition properties from ISkillDef.
		/// </summary>
		public virtual ISkillDef Clone() {
			// Returns a copy of the wrapped definition, not of this wrapper, so ClockType and
			// Duration are lost. Subclasses that must keep them override this method.
			return OriginDef.Clone();
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Reset this instance to initial status.
		/// </summary>
		public void Reset() {
			// Reset affects only the wrapped definition. Duration is not restored by this call.
			OriginDef.Reset();
		}

		public void SetLocation(ILocation loc) {
			// The location lives on the wrapped definition, which is why Location and HasLocation
			// read it back from there.
			OriginDef.SetLocation(loc);
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================
		/// <summary>
		/// デュレーションをデクリメントする
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void DecrementDuration() { Duration--; }

		public void Override_Condition (string cond) {
		}

		public void Override_Condition_Start (string cond) {
		}

		public void Override_UqId (string newUqId) { 
		}

	}


}
