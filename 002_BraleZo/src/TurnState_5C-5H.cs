/*
 * Defines six conditional turn-state steps: piece protection and counters tied to the last flipped
 * piece, region-wide protections and traps, skill enhancement, skill damage and drain, a step for
 * characters without skills, and summoning. Each step's HasToBeExec chooses the skills that may
 * fire and stores them on the RoutingVisitor. Exec then invokes those stored skills against the
 * ModelVisitor, and Presentation builds coroutines from the same stored fields. HasToBeExec
 * therefore has to run before Exec and Presentation for the stored choices to be current. 5F and
 * 5H act on Invoked_5F and Invoked_5H without choosing them here, and Clone builds a fresh
 * instance through CloneInternal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;

// 5C 駒防御、駒カウンター、駒カウンター罠
internal class TurnState_5C : TurnState
{
	public TurnState_5C() : base("5C", "駒防御、駒カウンター、駒カウンター罠（通常攻撃、総ダメージ）")
	{
		IsConditional = true;
	}
	
	//--------------------------------------------------
	
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
        // Returning here happens before any Invoked_5C field is written, so those fields keep
        // whatever values they already held.
        if (mVisitor.IsPassTraverse) return false;

        // Candidates are skills located at the most recently flipped piece that have a FlippedSelf
        // condition which allows invocation. Last() requires Flipped to hold at least one entry.
        var pieces = InvokingSkills
            .Where(skill =>
            {
                var condition = Skill.GetSkillCondition<FlippedSelf>(skill);

                return skill.Location.Equals(visitor.Flipped.Last().Location) && condition != null && condition.CanInvoke(skill, mVisitor, visitor, false);
            })
            .ToList();

        // The same pattern repeats for PR_S, CTR_S and CTR_T. failed_pieces first holds every
        // candidate of that type without a BySkillDamaged calc method, and the CanInvoke check
        // then splits off the invoking ones.
        var failed_pieces    = pieces.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S
                                                                                       ) && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null).ToList();
        var invoking_pieces  = failed_pieces.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        // Only the first invoking protection is stored. Except removes all invoking skills, so
        // further invoking protections are neither stored nor recorded as failed.
        visitor.Invoked_5C_PieceProtection = invoking_pieces.FirstOrDefault();
        visitor.AddFailedPieceProtection(failed_pieces.Except(invoking_pieces).ToList());

        failed_pieces        = pieces.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.CTR_S
                                                                                       ) && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null).ToList();
        invoking_pieces      = failed_pieces.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        visitor.Invoked_5C_PieceCounter = invoking_pieces.FirstOrDefault();
        visitor.AddFailedPieceCounter(failed_pieces.Except(invoking_pieces).ToList());

        failed_pieces        = pieces.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.CTR_T
                                                                                       ) && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null).ToList();
        invoking_pieces      = failed_pieces.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        visitor.Invoked_5C_PieceCounterTrap = invoking_pieces.FirstOrDefault();
        // Unlike the two passes above, every invoking trap is passed to AddPieceCounter, while
        // only the first is stored for Exec.
        visitor.AddPieceCounter(invoking_pieces);
        visitor.AddFailedPieceCounter(failed_pieces.Except(invoking_pieces).ToList());
        
        // The step runs if at least one of the three slots was filled.
        return visitor.Invoked_5C_PieceProtection != null ||
               visitor.Invoked_5C_PieceCounter    != null ||
               visitor.Invoked_5C_PieceCounterTrap != null;
	}
	
	//--------------------------------------------------
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if(visitor.Invoked_5C_PieceProtection != null){
			var skill = visitor.Invoked_5C_PieceProtection;
			// Each stored skill is invoked once and then set IsDead.
			skill.Invoke(skill, mVisitor, stateMachine);
			skill.IsDead = true;
		}
		
		// This check comes after the protection has run. At zero or below, the counter and the
		// counter trap are not invoked, and HasCounterTrapDMG is left unchanged.
		if(mVisitor.Opponent_CurrentHP <= 0) return;
		
		if(visitor.Invoked_5C_PieceCounter != null){
			var skill = visitor.Invoked_5C_PieceCounter;
			skill.Invoke(skill, mVisitor, stateMachine);
			skill.IsDead = true;
		}
		
		if(visitor.Invoked_5C_PieceCounterTrap != null){
			var skill = visitor.Invoked_5C_PieceCounterTrap;
			skill.Invoke(skill, mVisitor, stateMachine);
			skill.IsDead = true;
			
			// This flag is raised only when the counter trap was actually invoked.
			visitor.HasCounterTrapDMG = true;
		}
	}
	
	//--------------------------------------------------
	
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Protection and counter presentations run in parallel, and each slot left null becomes an
		// empty routine. No presentation is built here for the counter trap.
		return Routine2.Parallel(
			(visitor.Invoked_5C_PieceProtection != null) ? BattlePresentation.PieceProtection(pVisitor, modelVisitor, visitor.Invoked_5C_PieceProtection) : Routine2.Empty(),
			(visitor.Invoked_5C_PieceCounter    != null) ? BattlePresentation.PieceCounter(   pVisitor, modelVisitor, visitor.Invoked_5C_PieceCounter)    : Routine2.Empty());
	}

	//--------------------------------------------------

    public override TurnState Clone()
    {
        // A fresh instance is passed to CloneInternal, which fills in whatever the base class
        // copies.
        return CloneInternal(new TurnState_5C());
    }
}

//-----------------------------------------------------------------------------------------------------

// 5D 全体防御、防御罠、カウンター罠
internal class TurnState_5D : TurnState
{
	public TurnState_5D() : base("5D", "全体防御、防御罠、カウンター罠（通常攻撃、総ダメージ）")
	{
		IsConditional = true;
	}
	
	//--------------------------------------------------
	
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
        if (mVisitor.IsPassTraverse) return false;

        // All three lists are taken from the region that InvertRegion returns for the turn's
        // region.
        var region = BattleUtils.InvertRegion(mVisitor.TurnRegion);
        // Each list excludes skills with a FlippedSelf condition, which 5C handles, and skills
        // with a BySkillDamaged calc method. Unlike 5C, every invokable skill is kept, not only
        // the first.
        var protections = GetSkill(region, SkillVerificationType.PR_S)
                            .Where(skill => Skill.GetSkillCondition<FlippedSelf>(skill) == null && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null && skill.CanInvoke(mVisitor, visitor)).ToList();
        visitor.Invoked_5D_Protections = protections;

        var protection_traps = GetSkill(region, SkillVerificationType.PR_T)
                                    .Where(skill => Skill.GetSkillCondition<FlippedSelf>(skill) == null && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null && skill.CanInvoke(mVisitor, visitor)).ToList();
        visitor.Invoked_5D_ProtectionTraps = protection_traps;

        var counter_traps = GetSkill(region, SkillVerificationType.CTR_T)
                                    .Where(skill => Skill.GetSkillCondition<FlippedSelf>(skill) == null && Skill.GetSkillCalcMethod<BySkillDamaged>(skill) == null && skill.CanInvoke(mVisitor, visitor)).ToList();
        visitor.Invoked_5D_CounterTraps = counter_traps;
        
        // ToList never yields null, so in practice this tests whether any of the three lists is
        // non-empty.
        return (visitor.Invoked_5D_Protections      != null && visitor.Invoked_5D_Protections.Count      > 0) ||
               (visitor.Invoked_5D_ProtectionTraps  != null && visitor.Invoked_5D_ProtectionTraps.Count  > 0) ||
               (visitor.Invoked_5D_CounterTraps     != null && visitor.Invoked_5D_CounterTraps.Count     > 0);
	}
	
	//--------------------------------------------------
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if(visitor.Invoked_5D_Protections != null){
			// Protections are invoked but not set IsDead, unlike the protection traps and counter
			// traps.
			visitor.Invoked_5D_Protections.ForEach(skill => {
				skill.Invoke(skill, mVisitor, stateMachine);
			});
		}
		
		if(visitor.Invoked_5D_ProtectionTraps != null){
			visitor.Invoked_5D_ProtectionTraps.ForEach(skill => {
				skill.Invoke(skill, mVisitor, stateMachine);
				skill.IsDead = true;
			});
		}
		
		// This check runs after all protections and protection traps have been invoked.
		if(mVisitor.Opponent_CurrentHP <= 0) return;
		
		// The lists are always set, even when empty, so this flag is raised only when a counter
		// trap is present and the opponent's HP is above zero.
		if(visitor.Invoked_5D_CounterTraps != null && visitor.Invoked_5D_CounterTraps.Count > 0){
			visitor.HasCounterTrapDMG = true;

			visitor.Invoked_5D_CounterTraps.ForEach(skill => {
				skill.Invoke(skill, mVisitor, stateMachine);
				skill.IsDead = true;
			});
		}
	}
	
	//--------------------------------------------------
	
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Every skill in each list gets its own presentation. All of them run in parallel, both
		// within each list and across the three lists.
		return Routine2.Parallel(
			(visitor.Invoked_5D_Protections     == null) ? Routine2.Empty() : Routine2.Parallel(visitor.Invoked_5D_Protections    .Select(skill => BattlePresentation.Protection(   pVisitor, modelVisitor, skill))),
			(visitor.Invoked_5D_ProtectionTraps == null) ? Routine2.Empty() : Routine2.Parallel(visitor.Invoked_5D_ProtectionTraps.Select(skill => BattlePresentation.ProtectionTrap(pVisitor, modelVisitor, skill))),
            (visitor.Invoked_5D_CounterTraps    == null) ? Routine2.Empty() : Routine2.Parallel(visitor.Invoked_5D_CounterTraps   .Select(skill => BattlePresentation.CounterTrap(   pVisitor, modelVisitor, skill, false))));
	}

	//--------------------------------------------------
	
    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_5D());
    }
}

//-----------------------------------------------------------------------------------------------------

// 5E スキル強化
internal class TurnState_5E : TurnState
{
	public TurnState_5E() : base("5E", "スキル強化")
	{
		IsConditional = true;
	}
			
	//--------------------------------------------------
	
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
        // This selection runs even during a passing traversal, because this step has no
        // IsPassTraverse check.
        visitor.Invoked_5E = InvokingSkills.Where(s => s.CanInvoke(mVisitor, visitor)).ToList();
		// Self HP before physical counter damage must be above zero. With HP at 0 the step is
		// skipped even when skills can invoke.
		return mVisitor.Self_CurrentHP_BeforePhysicalCounterDMG > 0 && visitor.Invoked_5E.Count > 0;
	}
	
	//--------------------------------------------------

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
    	visitor.Invoked_5E.ForEach(skill => {
            // An enhancement needs a HasSkillOnBoard condition. Without one, the error is logged
            // and the return leaves only this lambda, so ForEach continues with the next skill.
            var condition = SkillUtils.GetCondition<HasSkillOnBoard>(skill);
            if (condition == null)
            {
                Debug.LogError(string.Format("エンハンススキル[{0}]は\nHasSkillOnBoardが条件ではないため実行できない.", skill));

                return;
            }

            var target = condition.Target;
            // SELF maps to the skill's own region and ENEMY to the inverted region. Any other
            // target maps to Region.BOTH.
            var targetRegion = target == SkillTarget.SELF  ? skill.Region :
                               target == SkillTarget.ENEMY ? BattleUtils.InvertRegion(skill.Region) :
                               Region.BOTH;
            // The filter runs over all skills using the board lines, trap combo status and summon
            // infos. The result is then narrowed by region unless the target is BOTH. For example,
            // an ENEMY target keeps only skills whose Region equals InvertRegion(skill.Region).
            var skills = condition.SkillFilter.Filter(stateMachine.AllSkills, mVisitor.FLines, mVisitor.TrapComboStatusManager, mVisitor.SummonInfos).Where(s => target == SkillTarget.BOTH || s.Region == targetRegion);

            // The matched skills are handed to Invoke as its extra list argument.
            skill.Invoke(skill, mVisitor, stateMachine, skills.ToList());
        });
    }
	
	//--------------------------------------------------
	
    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_5E());
    }
}

//-----------------------------------------------------------------------------------------------------

// 5F ダメージ（スキル）ドレイン（スキル）
internal class TurnState_5F : TurnState
{
	public TurnState_5F() : base("5F", "ダメージ（スキル）ドレイン（スキル）")
	{
		IsConditional = true;
	}

	//--------------------------------------------------
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// Skills are invoked in list order and are not set IsDead.
		visitor.Invoked_5F.ForEach(skill => {
			skill.Invoke(skill, mVisitor, stateMachine);
		});
	}
	
	//--------------------------------------------------
	
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{	
		// ShowUI runs in parallel with skill displays built from every Invoked_5F skill.
		return Routine2.Parallel(
			BattlePresentation.ShowUI(),
			BattlePresentation.CreateSkillDisplay(modelVisitor, pVisitor, visitor, SkillDisplayPresentation.CreateSkillDisplays(visitor.Invoked_5F, modelVisitor)));
	}
	
	//--------------------------------------------------

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_5F());
    }
}

//-----------------------------------------------------------------------------------------------------

// 5G スキルなしキャラの時間調整
internal class TurnState_5G : TurnState
{
	public TurnState_5G() : base("5G", "スキルなしキャラの時間調整")
	{
		IsConditional = true;
	}
	
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		if(mVisitor.IsPassTraverse) return false;
		// The step runs outside passing traversal only when Invoked_4C is null.
		return visitor.Invoked_4C == null;	// 発動しているスキルなしキャラ通常攻撃のスキルがあるかどうか
	}
	
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// No presentation is produced for this step.
		return Routine2.Empty();
	}

	//--------------------------------------------------

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_5G());
    }
}

//-----------------------------------------------------------------------------------------------------

// 5H 召喚スキル
internal class TurnState_5H : TurnState
{
	public TurnState_5H() : base("5H", "召喚スキル")
	{
		IsConditional = true;
	}
	
	//--------------------------------------------------

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // A new list replaces SummonInfos before any skill is invoked. The loop below therefore
        // sees only what this Exec's invocations put into it.
        mVisitor.SummonInfos = new List<SummonInfo>();
        visitor.Invoked_5H.ForEach(skill => {
            skill.Invoke(skill, mVisitor, stateMachine);

            // Only primary skills are set IsDead. Other summon skills stay alive.
            if(skill.IsPrimary) 
                skill.IsDead = true;
        });
		// Each summon's CreatedSkill_Primary is appended to Invoked_AllSkills.
		mVisitor.SummonInfos.ForEach(info => {
			visitor.Invoked_AllSkills.Add(info.CreatedSkill_Primary);
		});
    }

    //--------------------------------------------------
    
    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // One counter object is shared by every summon presentation and is awaited after all
        // groups have finished.
        var presentationCount = new SummonPresentationCount();
        // A null or empty SummonInfos yields an empty routine. Otherwise IsSummoning is set,
        // summoner groups play one after another, the counter is awaited, and IsSummoning is
        // cleared.
        return (modelVisitor.SummonInfos == null || modelVisitor.SummonInfos.Count <= 0) ? Routine2.Empty() : Routine2.Serial(
            Routine2.Func(() => { pVisitor.IsSummoning = true; }),
        	Routine2.Serial(
                modelVisitor.SummonInfos.GroupBy(info => info.SummonerUqId).Select(group => {
                    // Summons are grouped by SummonerUqId. For example, a summoner with two infos
                    // plays both in parallel with isMultiple true, and then the next summoner's
                    // group starts.
                    var isMultiple = group.Count() > 1;
                    return Routine2.Parallel(group.Select(info => SummonPresentation.Presentation(info, modelVisitor, isMultiple, presentationCount)));
                }).Cast<IEnumerator>().ToList()),
            presentationCount.WaitSummonPresentation(),
            Routine2.Func(() => { pVisitor.IsSummoning = false; }));
    }
	
	//--------------------------------------------------

    public override TurnState Clone()
    {
        // Like the other steps, Clone passes a new instance of this class to CloneInternal.
        return CloneInternal(new TurnState_5H());
    }
}
