/*
 * Defines a chain of turn states, from 3D through 3I and 4A through 4D, that handle placing a
 * piece and running the skills that come with it, each overriding a subset of HasToBeExec, Exec,
 * Presentation and Clone. Exec changes the model, and Presentation returns an IEnumerator routine
 * that shows the result. Conditional states fill a list or reason on RoutingVisitor in
 * HasToBeExec, which their Exec and Presentation then read, so HasToBeExec has to run first. 3D's
 * Exec stores the placed skill in ModelVisitor.PlacedSkill, which the later states read. 4A sets
 * InvokedPlacedSkill for 4B, and 4C sets IsStarted, which 4D's filter requires.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Actions;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;

/// <summary>
/// Chooses the placed skill for this turn and marks the skills that must not take effect as dead.
/// </summary>
internal class TurnState_3D : TurnState
{
	public TurnState_3D()
		: base("3D", "駒配置/スキル生成")
	{
	}

	/// <summary>
	/// Returns the null-object skill when state 4C has no invoking skills, and the single skill
	/// when it has one. With more than one, it throws listing each Id plus &lt;&lt;Location&gt;&gt;
	/// when set, e.g. skills A at L1 and B with no location give
	/// "&lt;&lt;A&lt;&lt;L1&gt;&gt;,B&gt;&gt;".
	/// </summary>
	private ISkill PlacedSkill(TurnStateMachine stateMachine)
	{
		List<ISkill> invokingSkills = stateMachine.GetState("4C").InvokingSkills;
		if (invokingSkills == null || invokingSkills.Count == 0)
		{
			return SkillFactory.CreateNullSkill();
		}
		if (invokingSkills.Count > 1)
		{
			throw new Exception(string.Format("4C has multiple placed skills. <<{0}>>", invokingSkills.Select(delegate(ISkill s)
			{
				string text = s.Id;
				if (s.Location != null)
				{
					object obj = text;
					text = string.Concat(obj, "<<", s.Location, ">>");
				}
				return text;
			}).Aggregate((string a, string b) => a + "," + b)));
		}
		return invokingSkills.Single();
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);
		// Runs after the base call and looks up state 4C through visitor.StateMachine rather than
		// the stateMachine argument.
		ISkill pSkill = PlacedSkill(visitor.StateMachine);
		mVisitor.PlacedSkill = pSkill;
		// Auras with a location whose UqId equals the card's primary skill's UqId are flagged
		// dead; the list is kept on the visitor so Presentation can remove their status icons.
		List<ISkill> deadAura = stateMachine.AllSkills.Where((ISkill skill) => skill.IsAura && skill.HasLocation && skill.UqId == mVisitor.Card.Skill_Primary.UqId).ToList();
		deadAura.ForEach(delegate(ISkill aura)
		{
			aura.IsDead = true;
		});
		visitor.DeadAura = deadAura;
		// Auras skip the start check; a non-aura that cannot start is killed here, which later
		// makes 4C's HasToBeExec reject it and 4A treat it as not invoked.
		if (!pSkill.IsAura && !pSkill.CanStart(mVisitor, visitor))
		{
			pSkill.IsDead = true;
		}
		if (pSkill.Type == SkillType.LOCK_BS)
		{
			// A null deck, BackStage or entry list all collapse to an empty list, so the count is
			// 0 and the skill dies.
			List<ICard> list = ((mVisitor.Deck_opponent == null) ? null : ((mVisitor.Deck_opponent.BackStage == null) ? null : ((mVisitor.Deck_opponent.BackStage.AllEntries != null) ? mVisitor.Deck_opponent.BackStage.AllEntries : new List<ICard>()))) ?? new List<ICard>();
			// LOCK_BS needs at least two opponent back-stage entries; with 0 or 1 there is nothing
			// to lock.
			if (list.Count <= 1)
			{
				pSkill.IsDead = true;
			}
		}
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = modelVisitor.PlacedSkill;
		// Skills in state 2G already flagged dead lose their status icons in slot 5 below.
		List<ISkill> hadRemovedSkills = stateMachine.GetState("2G").InvokingSkills.Where((ISkill s) => s.IsDead).ToList();
		// Only a trap that survived Exec counts; the flag is stored for later states.
		visitor.IsPlacedSkillTrap = placedSkill.IsTrap && !placedSkill.IsDead;
		// Keep-protection effects need a def other than LifeTimeWatcherDef, a passing PR_S
		// verification and no FlippedSelf condition; undead effects need the first and UND_S.
		bool showKeepProtection = !(placedSkill.SkillDef is LifeTimeWatcherDef) && SkillUtils.SkillVerification(placedSkill, SkillVerificationType.PR_S) && Skill.GetSkillCondition<FlippedSelf>(placedSkill) == null;
		bool showUndead = !(placedSkill.SkillDef is LifeTimeWatcherDef) && SkillUtils.SkillVerification(placedSkill, SkillVerificationType.UND_S);
		// Slots that have nothing to show get Routine2.Empty, so Parallel always receives six
		// routines.
		IEnumerator[] array = new IEnumerator[6];
		array[0] = showKeepProtection ? BattlePresentation.ShowKeepProtectionEffects(modelVisitor, placedSkill) : Routine2.Empty();
		array[1] = showUndead ? BattlePresentation.ShowUndeadEffects(modelVisitor, placedSkill) : Routine2.Empty();
		array[2] = BattlePresentation.PutPiece_End(pVisitor, modelVisitor, placedSkill);
		array[3] = BattlePresentation.RemoveStatusIcons(visitor.DeadAura);
		array[4] = BattlePresentation.RemoveProtectionEffects(visitor, modelVisitor, modelVisitor.IsPlayersTurn);
		array[5] = (hadRemovedSkills.Count > 0) ? BattlePresentation.RemoveStatusIcons(hadRemovedSkills) : Routine2.Empty();
		return Routine2.Parallel(array);
	}

	/// <summary>
	/// Each state clones by handing a fresh instance of its own type to CloneInternal.
	/// </summary>
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3D());
	}
}
/// <summary>
/// Invokes skills that belong to the side opposite the turn region.
/// </summary>
internal class TurnState_3E : TurnState
{
	public TurnState_3E()
		: base("3E", "封印(スキル)（毒）")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// InvertRegion(TurnRegion) is the non-acting side, so only skills from that side that can
		// invoke now are kept; an empty list skips the state.
		visitor.Invoked_3E = InvokingSkills.Where((ISkill s) => s.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) && s.CanInvoke(mVisitor, visitor)).ToList();
		return visitor.Invoked_3E.Count > 0;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		visitor.Invoked_3E.ForEach(delegate(ISkill s)
		{
			s.Invoke(s, mVisitor, stateMachine, stateMachine.AllSkills);
		});
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// The sound and status icon always play, while the invoke effect uses only the first
		// invoked skill, or null when FirstOrDefault finds none.
		return Routine2.Parallel(Routine2.Func(delegate
		{
			AudioManager.PlayAudioEvent("sfx_btl025", false);
		}), BattlePresentation.AddStatusIcon(modelVisitor.PlacedSkill, modelVisitor.PlayersRegion, false), BattlePresentation.SkillInvokeEffect(visitor.Invoked_3E.FirstOrDefault(), modelVisitor));
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3E());
	}
}
/// <summary>
/// Invokes every invoking skill that passes CanInvoke; it has no visuals of its own and returns an
/// empty routine.
/// </summary>
internal class TurnState_3F : TurnState
{
	public TurnState_3F()
		: base("3F", "アンデッド（スキル）")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		visitor.Invoked_3F = InvokingSkills.Where((ISkill skill) => skill.CanInvoke(mVisitor, visitor)).ToList();
		return visitor.Invoked_3F.Count > 0;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		visitor.Invoked_3F.ForEach(delegate(ISkill skill)
		{
			// Uses the three-argument Invoke, unlike 3E and 3G, which also pass
			// stateMachine.AllSkills.
			skill.Invoke(skill, mVisitor, stateMachine);
		});
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return Routine2.Empty();
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3F());
	}
}
/// <summary>
/// Lets an opponent trap cancel the placed skill.
/// </summary>
internal class TurnState_3G : TurnState
{
	public TurnState_3G()
		: base("3G", "スキル無効(罠)")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// This test looks at all invoking skills, while Exec picks its trap separately through
		// GetSkill, so the one invoked may differ from the one that passed here.
		return InvokingSkills.Any((ISkill trap) => trap.CanInvoke(mVisitor, visitor));
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		Region opponentRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);
		// Takes the first skill GetSkill returns for the opponent region and the AV_T pattern; if
		// none, Invoked_3G stays null and nothing is invoked.
		ISkill trap = GetSkill(opponentRegion, "AV_T\\d+_?.*").FirstOrDefault();
		visitor.Invoked_3G = trap;
		if (trap != null)
		{
			trap.Invoke(trap, mVisitor, stateMachine, stateMachine.AllSkills);
			// The trap is used up after firing, so it cannot trigger again.
			trap.IsDead = true;
		}
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return BattlePresentation.AvoidPlacedSkill(pVisitor, visitor.Invoked_3G, modelVisitor);
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3G());
	}
}
/// <summary>
/// Applies the effect of the special cell under the head of the flipped lines.
/// </summary>
internal class TurnState_3H : TurnState
{
	public TurnState_3H()
		: base("3H", "特殊マス")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// Missing board, lines, head or head location returns false before any cell is read, and
		// the reason field is left unwritten.
		if (mVisitor.Board == null || mVisitor.FLines == null)
		{
			return false;
		}
		if (mVisitor.FLines.Head == null)
		{
			return false;
		}
		ILocation location = mVisitor.FLines.Head.Location;
		if (location == null)
		{
			return false;
		}
		ICell cell = mVisitor.Board.GetCellByLocation(location);
		// Question cells draw the effect from a seeded Random: Next(0, 4) yields 0 to 3, each
		// mapped to one reason. The same seed always gives the same effect, so replays agree.
		if (cell.SpecialCellType == SpecialCellType.QUESTION)
		{
			RandomSeed seedForQuestionCell = mVisitor.GetRandomSeedForQuestionCell();
			Random random = new Random(seedForQuestionCell.Seed);
			switch (random.Next(0, 4))
			{
			case 0:
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_CHARA_BUFF;
				break;
			case 1:
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_HEAL;
				break;
			case 2:
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_A;
				break;
			case 3:
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_B;
				break;
			}
		}
		else if (cell.SpecialCellOwner == Region.BOTH || cell.SpecialCellOwner == mVisitor.TurnRegion)
		{
			// Order sets precedence: Tribe.ALL beats a tribe match, which beats HEAL, DMG_A, then
			// DMG_B. A TribeBonus of 0 never matches, even if the card's tribe is also 0.
			if (cell.TribeBonus == Tribe.ALL)
			{
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_CHARA_BUFF;
			}
			else if (cell.TribeBonus != 0 && cell.TribeBonus == mVisitor.Card.Tribe)
			{
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_TRIBE;
			}
			else if (cell.SpecialCellType == SpecialCellType.HEAL)
			{
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_HEAL;
			}
			else if (cell.SpecialCellType == SpecialCellType.DMG_A)
			{
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_A;
			}
			else if (cell.SpecialCellType == SpecialCellType.DMG_B)
			{
				visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_B;
			}
		}
		// Depends on the enum ordering, with every cell reason above NONE.
		return visitor.Invoke_3H_Reason > Reason.NONE;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		switch (visitor.Invoke_3H_Reason)
		{
		case Reason.HAS_CELL_CHARA_BUFF:
			mVisitor.AddBonusByCharaBuffCell();
			break;
		case Reason.HAS_CELL_TRIBE:
			mVisitor.AddBonusByTribeCell();
			break;
		case Reason.HAS_CELL_HEAL:
			mVisitor.AddHealByCellBonus();
			break;
		case Reason.HAS_CELL_DMG_A:
			mVisitor.AddDMGByCellDMG_A();
			break;
		case Reason.HAS_CELL_DMG_B:
			mVisitor.AddDMGByCellDMG_B();
			break;
		}
		// Cell damage can reduce the acting side to 0 HP; traversal then stops and the flip bonus
		// is cleared so no flip gain is applied.
		if (mVisitor.Self_CurrentHP <= 0)
		{
			visitor.QuitTraverse = true;
			mVisitor.Flip_Bonus = 0f;
		}
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Chara-buff cells, including question case 0, are shown as a tribe bonus for Tribe.ALL;
		// the other reasons fall through to ShowSpecialCellFX.
		if (visitor.Invoke_3H_Reason == Reason.HAS_CELL_CHARA_BUFF)
		{
			return BattlePresentation.ShowTribeCellBonus(pVisitor, modelVisitor.FLines.Head.Location, Tribe.ALL, modelVisitor.EnhancedATKInBackStage);
		}
		if (visitor.Invoke_3H_Reason == Reason.HAS_CELL_TRIBE)
		{
			return BattlePresentation.ShowTribeCellBonus(pVisitor, modelVisitor.FLines.Head.Location, modelVisitor.Card.Tribe, modelVisitor.EnhancedATKInBackStage);
		}
		return BattlePresentation.ShowSpecialCellFX(pVisitor, modelVisitor, visitor.Invoke_3H_Reason);
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3H());
	}
}
/// <summary>
/// Applies the HP cost of a placed skill whose definition has a sacrifice.
/// </summary>
internal class TurnState_3I : TurnState
{
	public TurnState_3I()
		: base("3I", "代償")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		return mVisitor.PlacedSkill.SkillDef.HasSacrifice;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = mVisitor.PlacedSkill;
		// The computed sacrifice is stored for Presentation; as in 3H, zero or less HP afterwards
		// stops traversal and zeroes Flip_Bonus.
		mVisitor.Sacrifice = Sacrifice.Calc(placedSkill.SkillDef, mVisitor.Deck_self);
		if (mVisitor.Self_CurrentHP <= 0)
		{
			visitor.QuitTraverse = true;
			mVisitor.Flip_Bonus = 0f;
		}
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Uses the enemy HP bar on the opponent's turn and the player's otherwise, then holds for
		// 1.3 seconds after the effect.
		HpBar hpBar = ((!modelVisitor.IsPlayersTurn) ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar);
		return Routine2.Serial(hpBar.ShowSacrificeFX(modelVisitor.Sacrifice), Routine2.Wait(1.3f));
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_3I());
	}
}
/// <summary>
/// Zooms the camera. It also decides, during presentation, whether the placed skill counts as
/// invoked: not the null skill and not dead.
/// </summary>
internal class TurnState_4A : TurnState
{
	public TurnState_4A()
		: base("4A", "カメラズームイン")
	{
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = modelVisitor.PlacedSkill;
		bool invokedPlacedSkill = !(placedSkill is NullSkill) && !placedSkill.IsDead;
		// 4B reads this flag, so 4A's Presentation must run before 4B's.
		visitor.InvokedPlacedSkill = invokedPlacedSkill;
		return BattlePresentation.CameraZoom(pVisitor, invokedPlacedSkill);
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4A());
	}
}
internal class TurnState_4B : TurnState
{
	public TurnState_4B()
		: base("4B", "実体化")
	{
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// A live trap placed on the opponent's turn gets its own hidden-style display instead of
		// the normal substance animation.
		if (modelVisitor.PlacedSkill.IsTrap && !modelVisitor.PlacedSkill.IsDead && modelVisitor.TurnRegion != modelVisitor.PlayersRegion)
		{
			return BattlePresentation.SetTrapByOpponent(pVisitor, modelVisitor.EnhancedATKInBackStage);
		}
		return BattlePresentation.Substance(pVisitor, modelVisitor, visitor.InvokedPlacedSkill, modelVisitor.EnhancedATKInBackStage);
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4B());
	}
}
/// <summary>
/// Starts the placed skill and records it as invoked this turn.
/// </summary>
internal class TurnState_4C : TurnState
{
	public TurnState_4C()
		: base("4C", "スキル発動")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		ISkill placedSkill = mVisitor.PlacedSkill;
		// Repeats 3D's start test and also checks IsDead, so skills killed by 3D, 3G or the
		// LOCK_BS rule never start.
		return !placedSkill.IsAura && !placedSkill.IsDead && placedSkill.CanStart(mVisitor, visitor);
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = mVisitor.PlacedSkill;
		// IsStarted must be set here for 4D's filter to accept the skill.
		placedSkill.IsStarted = true;
		CreateLifeTimeSkillIfNeed(placedSkill, stateMachine, mVisitor);
		visitor.Invoked_4C = placedSkill;
		// Starting and invoking are checked separately; CanInvoke is stored for later states.
		visitor.CanInvokePlacedSkill = placedSkill.CanInvoke(mVisitor, visitor);
		visitor.Invoked_AllSkills.Add(placedSkill);
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = modelVisitor.PlacedSkill;
		bool isBuff = placedSkill.Type == SkillType.BUFF;
		bool isPenetrate = placedSkill.Type == SkillType.PENETRATE;
		IEnumerator[] array = new IEnumerator[2];
		array[0] = BattlePresentation.SkillFX(pVisitor, modelVisitor, placedSkill, modelVisitor.Card.Id, modelVisitor.Card.CharacterVoice);
		// LOCK_BS and PARAM_CHANGE add their status icon after the skill effect finishes, because
		// the two slots run serially.
		array[1] = (placedSkill.Type == SkillType.LOCK_BS || placedSkill.Type == SkillType.PARAM_CHANGE) ? BattlePresentation.AddStatusIcon(placedSkill, modelVisitor.PlayersRegion, false) : Routine2.Empty();
		Routine2 routine2 = Routine2.Serial(array);
		// Kept BUFF or PENETRATE skills add their icon alongside the whole sequence instead of
		// after it.
		if ((isBuff || isPenetrate) && placedSkill.IsKeep)
		{
			return Routine2.Parallel(routine2, BattlePresentation.AddStatusIcon(placedSkill, modelVisitor.PlayersRegion, false));
		}
		return routine2;
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4C());
	}
}
/// <summary>
/// Applies buff, max-HP and penetrate effects of the placed skill started in 4C.
/// </summary>
internal class TurnState_4D : TurnState
{
	public TurnState_4D()
		: base("4D", "バフ（スキル）/ 最大HP増加（スキル）/ 貫通 (スキル)")
	{
		IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// Keeps only non-aura, already started skills with the placed skill's UqId and type BUFF,
		// EXPAND_HP or PENETRATE that can invoke now.
		visitor.Invoked_4D = InvokingSkills.Where((ISkill skill) => !skill.IsAura && skill.IsStarted && ((mVisitor.PlacedSkill.UqId == skill.UqId && (skill.Type == SkillType.BUFF || skill.Type == SkillType.EXPAND_HP || skill.Type == SkillType.PENETRATE)) && skill.CanInvoke(mVisitor, visitor))).ToList();
		return visitor.Invoked_4D.Count > 0;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		visitor.Invoked_4D.ForEach(delegate(ISkill skill)
		{
			skill.Invoke(skill, mVisitor, stateMachine);
			// Kept BUFF and PENETRATE skills leave InvokingSkills after firing; the loop runs over
			// the separate Invoked_4D list, so removing during it does not disturb the iteration.
			if (skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE)
			{
				if (skill.IsKeep)
				{
					InvokingSkills.Remove(skill);
				}
			}
		});
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		ISkill placedSkill = modelVisitor.PlacedSkill;
		bool isBuff = placedSkill.Type == SkillType.BUFF;
		bool isPenetrate = placedSkill.Type == SkillType.PENETRATE;
		if (isBuff || isPenetrate)
		{
			// Shows the buff BuffRegistry holds for this card's UqId and the placed skill.
			return BattlePresentation.BuffDisplay(pVisitor, modelVisitor, BuffRegistry.GetBuffAt(modelVisitor.Card.UqId, modelVisitor.PlacedSkill), placedSkill);
		}
		if (placedSkill.Type == SkillType.EXPAND_HP)
		{
			return BattlePresentation.ExpandHP(pVisitor, modelVisitor, placedSkill);
		}
		if (placedSkill.Type == SkillType.AVOID)
		{
			// Regex.IsMatch is unanchored, so any id containing AV_S followed by a digit matches,
			// e.g. "AV_S3" or "AV_S12_x", but not "AV_T3". Other AVOID skills show AvoidAuras.
			if (Regex.IsMatch(placedSkill.Id, "AV_S\\d+_?.*"))
			{
				IEnumerator[] routines = new IEnumerator[2];
				routines[0] = BattlePresentation.AddStatusIcon(placedSkill, modelVisitor.PlayersRegion, false);
				// The poison-prevention effect appears only when 4D invoked at least one skill
				// this turn.
				routines[1] = (visitor.Invoked_4D.Count > 0) ? BattlePresentation.EnablePreventPoisonEffect(modelVisitor, modelVisitor.IsPlayersTurn) : Routine2.Empty();
				return Routine2.Parallel(routines);
			}
			return BattlePresentation.AvoidAuras(modelVisitor, visitor);
		}
		return Routine2.Empty();
	}

	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4D());
	}
}
