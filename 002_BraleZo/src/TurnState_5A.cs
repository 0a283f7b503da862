/*
 * Drives the shot animation one flipped cell per pass. HasToBeExec appends the next cell from
 * Flines.Flips that is not yet in Flipped, and sets ShootEnd once every flip is covered.
 * Presentation captures that cell, its zero-based index and ShootEnd, then builds the routine
 * inside a lambda given to Routine2.Lazy. If a piece counter sits on the same cell and its damage
 * type matches a positive damage total, the counter-trap and kill animations run in parallel with
 * the shot.
 */
using System.Collections;
using UniLinq;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 5A:ショット演出
internal class TurnState_5A : TurnState
{
	public TurnState_5A()
		: base("5A", "ショット、駒カウンター罠（演出）")
	{
		IsConditional = true;
	}


	// 行う条件の設定
	// ----------------------------------------------------
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// 盤上を探索できない場合は終了
		if (visitor.Flines == null)
		{
			return false;
		}

		// ひっくり返し可能な中で、ひっくり返したセルを除いたセルが存在しない場合は終了
		var lis = visitor.Flines.Flips;
		if (lis == null || lis.Count == 0)
		{
			return false;
		}

		// Takes the first flip not yet shot. Example: Flips holds 3 cells and Flipped holds 2, so
		// the third is appended, the counts become 3 == 3 and ShootEnd is set in this same call.
		var flip = lis.Except(visitor.Flipped).FirstOrDefault();
		if (flip != null)
		{
			visitor.Flipped.Add(flip);
		}

		// 攻撃対象を全てひっくり返し終わった場合は、shootEndフラグをonにして以降ダメージを与えないように制御される
		if (lis.Count == visitor.Flipped.Count)
		{
			visitor.ShootEnd = true;
		}

		// Returns false once every flip is already in Flipped.
		return flip != null;
	}


	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// ひっくり返されたセルの取り出しと、Flippedカウントを取得する
		var flip = visitor.Flipped.Last();
		// Zero-based index, so the first shot gets 0.
		var fcount = visitor.Flipped.Count - 1;
		// The values are captured now because later passes append to Flipped and may change
		// ShootEnd before the lazy routine is built.
		var shootEnd = visitor.ShootEnd;

		return Routine2.Lazy(() => LazyPresentation(visitor, modelVisitor, pVisitor, flip, fcount, shootEnd));
	}

	// ショット演出の遅延演出
	private IEnumerator LazyPresentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, ICell cell, int flipCount, bool shootEnd)
	{
		// 攻撃対象が駒カウンターである事を確認する
		ISkill invoked_pieceCounter = null;
		bool pieceCounterHit = false;
		var pieceCounters = visitor.PieceCounters;

		// 駒カウンターが存在する場合のみ、取り出せるかどうか確認する
		if (pieceCounters != null && pieceCounters.Count() > 0)
		{
			// The counter is matched by the column and row of the shot cell; skills without a
			// location are ignored.
			invoked_pieceCounter = pieceCounters.FirstOrDefault(skill => skill.HasLocation && skill.Location.Col == cell.Col && skill.Location.Row == cell.Row);
		}

		if (invoked_pieceCounter != null)
		{
			ProtectionType type;
			// Checked in order ByTotalDamaged, BySkillDamaged, ByPhysicalDamaged, and the first
			// calc method found sets the type.
			if (invoked_pieceCounter.GetSkillCalcMethod<ByTotalDamaged>() != null) { type = ProtectionType.BOTH; }
			else if (invoked_pieceCounter.GetSkillCalcMethod<BySkillDamaged>() != null) { type = ProtectionType.SKILL; }
			else if (invoked_pieceCounter.GetSkillCalcMethod<ByPhysicalDamaged>() != null) { type = ProtectionType.ATK; }
			else { type = ProtectionType.NONE; }

			// ATK and BOTH both test total damage to the opponent, SKILL tests skill damage, and
			// NONE never hits. Example: a SKILL counter with skill damage 0 and total damage 50
			// does not trigger.
			if (type == ProtectionType.ATK && modelVisitor.TotalDMG_ToOpponent > 0)
			{
				pieceCounterHit = true;
			}
			else if (type == ProtectionType.SKILL && modelVisitor.SkillDMG_ToOpponent > 0)
			{
				pieceCounterHit = true;
			}
			else if (type == ProtectionType.BOTH && modelVisitor.TotalDMG_ToOpponent > 0)
			{
				pieceCounterHit = true;
			}
		}

		// shoot演出を追加
		var shoot = BattlePresentation.ShootAndFlip(pVisitor, modelVisitor, visitor, cell, flipCount, pieceCounterHit, shootEnd) as Routine2;

		// 駒カウンターが発動していない場合は、shoot演出のみ実施する
		if (pieceCounterHit == false)
		{
			// Without a hit, only the shot plays. Otherwise the counter-trap animation runs and is
			// followed by killing the character on the counter's cell, alongside the shot.
			return shoot;
		}

		// 駒カウンターが発動している場合は、shoot演出と駒カウンター発動の演出を並列で実施する
		return Routine2.Parallel(
			shoot,
			Routine2.Serial(
				BattlePresentation.CounterTrap(pVisitor, modelVisitor, invoked_pieceCounter, true),
				Routine2.Func(() => BattlePresentation.KillFlippedChara(pVisitor, modelVisitor, visitor, modelVisitor.Board.GetCellByLocation(invoked_pieceCounter.Location)))
			)
		);
	}


	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_5A());
	}
}
