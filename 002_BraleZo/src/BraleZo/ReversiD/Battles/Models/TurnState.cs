/*
 * Models one state in a turn's flow graph and walks that graph. Each state holds skill definitions
 * waiting to become skills, skills to invoke, skills to end, and child states. Traverse starts at
 * a state and runs Exec and, when a presentation visitor is given, Presentation on each state. It
 * then asks Next for the successor, which takes the first conditional child whose HasToBeExec
 * passes, otherwise the single unconditional child. CreateSkillThenRegisterInvokeAndRemove turns
 * pending definitions into skills and registers them on other states, looked up by name through
 * the shared TurnStateMachine, and in its AllSkills list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models {
	public class TurnState {
		public TurnState(string name, string desc) {
			this.Name = name;
			this.Description = desc;

			// Children_Conditional and Children_UnConditional are left null by both constructors,
			// and Next reads them without a check, so they must be assigned before any traversal.
			this.Children = new List<TurnState>();
			this.InvokingSkills = new List<ISkill>();
			this.KillingSkills = new List<ISkill>();
			this.CreatingSkill = new List<ISkillDef>();
		}

		[JsonConstructor]
		public TurnState(string name, string description, List<ISkillDef> creatingSkill, List<ISkill> invokingSkills, List<ISkill> killingSkills) {
			this.Name = name;
			this.Description = description;
			// Null lists, for example ones omitted from JSON by the ShouldSerialize methods, come
			// back as empty lists, so the Count checks elsewhere need no null guard.
			this.CreatingSkill = creatingSkill ?? new List<ISkillDef>();
			this.InvokingSkills = invokingSkills ?? new List<ISkill>();
			this.KillingSkills = killingSkills ?? new List<ISkill>();
			this.Children = new List<TurnState>();
		}

		[JsonIgnore]
		public string Name { get; protected set; }
		[JsonIgnore]
		public string Description { get; protected set; }

		public List<ISkillDef> CreatingSkill { get; internal set; }
		public List<ISkill> InvokingSkills { get; internal set;}
		public List<ISkill> KillingSkills { get; protected set; }
		[JsonIgnore]
		public List<TurnState> Children { get; protected set; }
		[JsonIgnore]
		public List<TurnState> Children_Conditional { get; internal set; }
		[JsonIgnore]
		public List<TurnState> Children_UnConditional { get; internal set; }
		[JsonIgnore]
		public bool IsConditional { get; protected set; }



		[JsonIgnore]
		internal bool HasNext {
			get { return this.Children.Count > 0; }
		}

		[JsonIgnore]
		internal bool HasSkill {
			get { return this.InvokingSkills.Count > 0; }
		}

		[JsonIgnore]
		internal bool HasChildren {
			get { return Children.Count > 0; }
		}

		public override string ToString ()
		{
			return string.Format ("TurnState[{0}]{1}", Name, Description);
		}

		public virtual TurnState Clone() {
			return null;
		}

		/// <summary>
		/// Copies IsConditional and clones each element of the three skill lists into new lists on
		/// the given instance; Name, Description and Children are not set here, so the target must
		/// already carry them.
		/// </summary>
		public TurnState CloneInternal(TurnState state) {
			if (state == null) {
				throw new Exception ("cloning of TurnState failed.");
			}
			state.IsConditional = this.IsConditional;
			state.CreatingSkill = CreatingSkill.Select(def => def.Clone()).ToList();
			state.InvokingSkills = InvokingSkills.Select(skill => skill.Clone()).ToList();
			state.KillingSkills = KillingSkills.Select(skill => skill.Clone()).ToList();

			return state;
		}


		/// <summary>
		/// Json.NET calls ShouldSerialize&lt;Property&gt; before writing, so null or empty skill
		/// lists are left out of the output.
		/// </summary>
		public bool ShouldSerializeCreatingSkill() {
			return this.CreatingSkill != null && this.CreatingSkill.Count > 0;
		}

		public bool ShouldSerializeInvokingSkills() {
			return this.InvokingSkills != null && this.InvokingSkills.Count > 0;
		}

		public bool ShouldSerializeKillingSkills() {
			return this.KillingSkills != null && this.KillingSkills.Count > 0;
		}

		public void FixReference(IEnumerable<ICard> allCards, List<ISkill> allSkills) {
			// コンパイルや回収目的で開いていたモードで保存した場合に参照情報が失われるための対策
			if(CreatingSkill != null) {
				// For each definition, finds the card whose primary skill (when def.IsPrimary) or
				// secondary skill has the same UqId and takes that card's definition; with no
				// matching card the deserialized def is kept.
				CreatingSkill = CreatingSkill.Select(def=> {
					var owner = allCards.FirstOrDefault(c => {
						return (def.IsPrimary && c.Skill_Primary.UqId == def.UqId) ||
							(!def.IsPrimary && c.Skill_Secondary.UqId == def.UqId);
					});
					ISkillDef temp = owner == null ? def : (def.IsPrimary ? owner.Skill_Primary : (!def.IsPrimary ? owner.Skill_Secondary : def));
					// The type test uses the deserialized def, not the resolved one, so a watcher
					// def is rebuilt as a watcher by wrapping the resolved def in a clock or bomb
					// def and calling CreateWatcher.
					if(def is LifeTimeClockDef) {
						temp = new LifeTimeClockDef(temp);
					} else if (def is LifeTimeWatcherDef) {
						var c = new LifeTimeClockDef(temp);
						temp = c.CreateWatcher();
					} else if (def is ClockBombDef) {
						temp = new ClockBombDef(temp);
					} else if(def is ClockBombWatcherDef) {
						var c = new ClockBombDef(temp);
						temp = c.CreateWatcher();
					}
					return temp;
				}).ToList();
			}
			if (InvokingSkills != null) {
				InvokingSkills = InvokingSkills.Select(skill=> {
					// Curse skills that carry a SpecificPicker method are kept as they are and are
					// never matched against allSkills.
					if(skill.Type == SkillType.CURSE && SkillUtils.GetMethod<SpecificPicker>(skill) != null) {
						return skill;
					}
					// A primary skill matches only on equal Id, equal UqId and both primary; a
					// secondary skill matches on UqId alone with both secondary. For example, a
					// secondary with UqId 7 matches any secondary with UqId 7 whatever its Id.
					var owner = allSkills.FirstOrDefault(s => {
						return (skill.Id == s.Id && skill.IsPrimary && s.IsPrimary && s.UqId == skill.UqId) ||
							(!skill.IsPrimary && !s.IsPrimary && s.UqId == skill.UqId);
					});
					// owner がnull なのは何かしらの自動生成スキル
					return owner ?? skill;
				}).ToList();
			}

			if (KillingSkills != null) {
				KillingSkills = KillingSkills.Select(skill => {
					if(skill.Type == SkillType.CURSE && SkillUtils.GetMethod<SpecificPicker>(skill) != null) {
						return skill;
					}
					var owner = allSkills.FirstOrDefault(s => {
						return (skill.Id == s.Id && skill.IsPrimary && s.IsPrimary && s.UqId == skill.UqId) ||
							(!skill.IsPrimary && !s.IsPrimary && s.UqId == skill.UqId);
					});
					// owner がnull なのは何かしらの自動生成スキル
					return owner ?? skill;
				}).ToList();
			}
		}

		internal void AddChild(TurnState dest) {
			Children.Add (dest);
		}

		internal TurnState Next(RoutingVisitor visitor, ModelVisitor mVisitor) {

			TurnState next = null;

			TurnState temp = null;
			// Conditional children are tested in list order and the first that passes wins, so
			// earlier entries take priority over later ones and over every unconditional child.
			var cnt = Children_Conditional.Count;
			for (var i = 0; i < cnt; i++) {
				temp = Children_Conditional [i];
				if (temp.HasToBeExec (visitor, mVisitor)) {
					next = temp;
					break;
				}
			}


			if (next == null) {
				// No unconditional child returns null, which ends Traverse; two or more throw with
				// their names, because the route would be ambiguous.
				if (Children_UnConditional.Count == 0) {
					return null;
				} else if (Children_UnConditional.Count > 1) {
					throw new Exception (string.Format ("{0} has multiple unconditional destinations.\n{1}", Name, string.Join (",", Children_UnConditional.Select (s => s.Name).ToArray ())));
				} else {
					return Children_UnConditional [0];
				}
			} else {
				return next;
			}
		}

		internal virtual bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
			// An unconditional state always runs; a conditional one runs only if at least one
			// invoking skill can invoke, so a conditional state with no invoking skills is never
			// chosen.
			if (!this.IsConditional) {
				return true;
			}
			return this.InvokingSkills.Any(skill => {
				return skill.CanInvoke(mVisitor, visitor);
			});
		}

		public void Traverse(RoutingVisitor visitor, ModelVisitor mVisitor, PresentationVisitor pVisitor = null) {
			TurnStateMachine stateMachine = visitor.StateMachine;
			// 巡回してスキルをたたく。
			List<string> list = new List<string>();
			TurnState current = this;
			// The loop stops on null, on QuitTraverse, or on reaching the state named visitor.End;
			// the End state itself is not executed inside the loop.
			while(current != null && current.Name != visitor.End && !visitor.QuitTraverse) {
				list.Add (current.Name);
				current.Exec(visitor, mVisitor, stateMachine);
				if (pVisitor != null) {
					pVisitor.AddPresentation(current.Name, current.Presentation(visitor, mVisitor, pVisitor, stateMachine), mVisitor.TurnCount, visitor);
				}
				current = current.Next (visitor, mVisitor);
			}
			// 途中で打ち切っていたらエンディングのステートを最後にして置く
			if (list.Last () != visitor.End) {
				// endはノードの中に入っていない（そのかわりに、各分岐が収束した先の番兵として機能する）
				current = stateMachine.GetState (visitor.End);
				// The End state is appended to the path even when it is conditional, but it is
				// executed and presented only when it is unconditional.
				list.Add (current.Name);
				if (!current.IsConditional) {
					current.Exec(visitor, mVisitor, stateMachine);
					if (pVisitor != null) {
						pVisitor.AddPresentation(current.Name, current.Presentation(visitor, mVisitor, pVisitor, stateMachine), mVisitor.TurnCount, visitor);
					}
				}
			}

			// Records the visited route, for example states "A", "B" and end "E" give "A-B-E".
			mVisitor.Path = string.Join ("-", list.ToArray ());
		}


		internal List<ISkill> CreateSkillThenRegisterInvokeAndRemove(ModelVisitor mVisitor, TurnStateMachine stateMachine) {
			// Uses the current turn's region as the filter.
			return CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, mVisitor.TurnRegion);
		}
		internal List<ISkill> CreateSkillThenRegisterInvokeAndRemove(ModelVisitor mVisitor, TurnStateMachine stateMachine, Region region) {
			// Returns null rather than an empty list when nothing is pending.
			if (CreatingSkill.Count == 0) {
				return null;
			}
			var failed = new List<ISkillDef>();
			// Definitions outside the region, or neither aura nor located, are skipped and stay
			// pending in CreatingSkill for a later call.
			var newSkills = CreatingSkill
				.Where(def=>region == Region.BOTH || def.Region == region)
				.Where(def => def.IsAura || def.HasLocation)
				.Select(def => {
				ISkill skill = null;
				// A factory or registration failure is logged and replaced with a null skill,
				// which still goes through registration below; the def is recorded in failed so
				// that it is dropped from the pending list.
				try {
					// スキルにする
					skill = SkillFactory.Create(def);
					// TrapCombo用のリストに登録
					mVisitor.TrapComboStatusManager.Register(skill);
				} catch (Exception e) {
					Debug.LogError(e);
					failed.Add(def);
					skill = SkillFactory.CreateNullSkill();
				}

				// Stateに登録
				if (!(skill.IsAura ||
					def is ClockBombWatcherDef ||
					def is LifeTimeWatcherDef)) { 
					// Primary non-aura skills go to state "4C" and secondary ones to "4E"; a
					// composite def registered there again below is skipped by the duplicate check
					// in RegisterInvokingSkill.
					if(skill.IsPrimary) {
						stateMachine.GetState("4C").RegisterInvokingSkill(skill);
					} else {
						stateMachine.GetState("4E").RegisterInvokingSkill(skill);
					}
				}
				if(def.IsComposite) {
					var id = def.IsPrimary ? "4C" : "4E";
					stateMachine.GetState(id).RegisterInvokingSkill(skill);
				} else if (def is LifeTimeWatcherDef) {
					// Watchers and ordinary definitions are registered on every state named in
					// InvokeTiming; clock bombs and counters whose protection type is BOTH get no
					// timing registration here.
					def.InvokeTiming.ForEach(state => {
						stateMachine.GetState(state).RegisterInvokingSkill(skill);
					});
				} else if (def is ClockBombDef) {
					// do nothing
				} else if (def.Type == SkillType.COUNTER && SkillUtils.GetProtectionType(def) == ProtectionType.BOTH) {
					// do nothing
				} else {
					def.InvokeTiming.ForEach(state => {
						stateMachine.GetState(state).RegisterInvokingSkill(skill);
					});
				}

				// KillingSkill があれば登録
				var killTiming = def.IsComposite ? "4G" : def.LifeTime_End;
				if(def.IsPrimary && !string.IsNullOrEmpty(killTiming)) {
					stateMachine.GetState(killTiming).RegisterKillingSkill(skill);
				}
				stateMachine.AllSkills.Add(skill);
				return skill;
			}).ToList();
			// Select is lazy, but the ToList above has already run every lambda, so failed is
			// complete here. For example, with three pending defs where one is filtered out, one
			// succeeds and one fails, only the filtered one remains.
			CreatingSkill = CreatingSkill.Except(failed).Except(newSkills.Select(s => s.SkillDef)).ToList();
			return newSkills;
		}

		internal virtual void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
			// do nothing;
		}
		internal virtual IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
			return Routine2.Empty();
		}

		internal void RegisterSkill(ISkillDef def) {
			// A duplicate definition throws, unlike the skill registrations below, which ignore
			// duplicates silently.
			if(CreatingSkill.Contains(def)) {
				throw new Exception (string.Format("can't register multiple same skill creation.<<{0}>>", def));
			}
			CreatingSkill.Add(def);
		}

		internal void RegisterInvokingSkill(ISkill skill, bool forceRegister = false) {
			// forceRegister bypasses only the duplicate check; the "4F" and "4D" exclusions below
			// still apply.
			if(!forceRegister && InvokingSkills.Contains(skill)) {
				// 登録しない
				return;
			}
			// 先行後攻は登録個所に注意が必要
			if(skill.IsPrimary && Name == "4F") {
				// 4Fは後攻の仕込み
				return;
			}
			if(!skill.IsPrimary && Name == "4D") {
				// 4Dは先行の仕込み
				return;
			}
			InvokingSkills.Add(skill);
		}

		internal void RegisterKillingSkill(ISkill skill) {
			if(KillingSkills.Contains(skill)) {
				// 登録しない
				return;
			}
			KillingSkills.Add(skill);
		}

		public static void RegisterBothCounter(TurnStateMachine stateMachine, ISkill startedSkill) {
			// Swaps the started skill in AllSkills for two copies of its definition: one whose
			// method becomes "ByPhysicalDamaged", registered on "5D", and one with
			// "BySkillDamaged" on "7D"; the started skill is not removed from any state list here.
			stateMachine.AllSkills.Remove(startedSkill);
			ISkillDef physicalDef = new ImmutableSkillModel (startedSkill.SkillDef);
			physicalDef = SkillUtils.ReplaceSkillDefForClockSkill (physicalDef);
			physicalDef.Override_Method ("ByPhysicalDamaged");
			var physical = SkillFactory.CreateSkill (physicalDef);
			stateMachine.GetState ("5D").RegisterInvokingSkill (physical);
			stateMachine.AllSkills.Add (physical);
			ISkillDef ability = new ImmutableSkillModel (startedSkill.SkillDef);
			ability = SkillUtils.ReplaceSkillDefForClockSkill (ability);
			ability.Override_Method ("BySkillDamaged");
			var abilityCounter = SkillFactory.CreateSkill (ability);
			stateMachine.GetState ("7D").RegisterInvokingSkill (abilityCounter);
			stateMachine.AllSkills.Add (abilityCounter);
		}
		protected IEnumerable<ISkill> GetSkill(params string[] id) {
			return GetSkill(Region.BOTH, id);
		}
		protected IEnumerable<ISkill> GetSkill(Region region, params string[] id) {
			// Each id is a regular expression matched anywhere within skill.Id, so the pattern "4"
			// also matches an Id such as "14A"; the result is lazy and reads InvokingSkills when
			// enumerated.
			return InvokingSkills
				.Where(skill => {
					List<string> list = new List<string>();
					list.AddRange(id);
					return list.Any(i=>Regex.IsMatch(skill.Id, i));
				})
				.Where(skill=>region == Region.BOTH || skill.Region == region);
		}

		protected IEnumerable<ISkill> GetSkill(SkillVerificationType verificationType) {
			return GetSkill(Region.BOTH, verificationType);
		}

		protected IEnumerable<ISkill> GetSkill(Region region, SkillVerificationType verificationType) {
			return InvokingSkills
				.Where(skill => {
					return SkillUtils.SkillVerification(skill, verificationType);
				})
				.Where(skill=>region == Region.BOTH || skill.Region == region);
		}

		internal static void CreateLifeTimeSkillIfNeed(ISkill skill, TurnStateMachine stateMachine, ModelVisitor mVisitor) {
			// Acts only on skills whose definition is a LifeTimeClockDef, and only once per UqId
			// on state "10B".
			var def = skill.SkillDef as LifeTimeClockDef;
			if(def == null) {
				//非対応スキルの場合は早期retrun
				return;
			}
			var state = stateMachine.GetState("10B");
			//所持しているかを判定
			if(state.InvokingSkills.Any(s => s.UqId == skill.UqId)) {
				//既に所持していたら早期retrun
				return;
			}

			//スキル定義を生成
			var watcher = def.CreateWatcher();
			//IDを発行してRegisterSkillで登録
			stateMachine.RegisterSkill(watcher);
			//発行
			state.CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);
		}

		internal static void CreateClockBombSkillIfNeed(ISkill skill, TurnStateMachine stateMachine, ModelVisitor mVisitor) {
			// Same flow as CreateLifeTimeSkillIfNeed, but for ClockBombDef skills.
			var def = skill.SkillDef as ClockBombDef;
			if(def == null) {
				//非対応スキルの場合は早期retrun
				return;
			}
			var state = stateMachine.GetState("10B");
			//所持しているかを判定
			if(state.InvokingSkills.Any(s => s.UqId == skill.UqId)) {
				//既に所持していたら早期retrun
				return;
			}

			//スキル定義を生成
			var watcher = def.CreateWatcher();
			//IDを発行してRegisterSkillで登録
			stateMachine.RegisterSkill(watcher);
			//発行
			state.CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);
		}

		public override int GetHashCode ()
		{
			int hash = 17;
			// Multiplies by (23 + element hash) instead of the usual add-then-multiply form;
			// overflow wraps silently under C#'s default unchecked arithmetic.
			hash *= 23 + Name.GetHashCode ();
			hash *= 23 + Description.GetHashCode ();
			InvokingSkills.ForEach(i => hash *= 23 + i.GetHashCode());
			KillingSkills.ForEach(i => hash *= 23 + i.GetHashCode());
			// Children do not take part in the hash, and every value hashed is also compared in
			// Equals, so equal states hash alike as long as the skill elements hash consistently
			// with their own Equals.
			CreatingSkill.ForEach(i => hash *= 23 + i.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj)
		{
			if(obj == null) {
				return false;
			}
			var s = obj as TurnState;
			if(s == null) {
				return false;
			}
			// Children are compared one level deep, by Name and Description in order, not by
			// recursive Equals.
			var n = s.Children.Count;
			if(n != Children.Count) {
				return false;
			}

			for(var i = 0; i < n; i++) {
				var s1 = s.Children[i];
				var s2 = Children[i];
				if(s1.Name != s2.Name || s1.Description != s2.Description) {
					return false;
				}
			}

			// The skill lists must hold equal elements in the same order; the same skills in a
			// different order make the states unequal.
			return s.Name == Name &&
				s.Description == Description &&
				s.InvokingSkills.SequenceEqual(InvokingSkills) &&
				s.KillingSkills.SequenceEqual(KillingSkills) &&
				s.CreatingSkill.SequenceEqual(CreatingSkill);
		}
	}
}
