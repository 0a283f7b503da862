/*
 * Counts board cells for skill calculations. ByPiecesOnBoard counts cells of one side, optionally
 * narrowed to a tribe, taken either from the current board or from the filled cells recorded
 * before the piece was placed. ByTotalPieces counts non-empty cells on the current board for the
 * turn owner, the other side or both. Both classes resolve "self" as the region of whoever owns
 * the current turn. So the same skill counts different pieces on the player's turn and on the
 * opponent's turn.
 */
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills {
	public class ByPiecesOnBoard : AbstractCalcMethod {

		[JsonProperty]
		private readonly SkillTarget _target;
		public SkillTarget Target { get { return _target; } }
		[JsonProperty]
		private readonly Tribe _tribe;
		[JsonProperty]
		protected readonly CountPhaseType _count_phase;
		[JsonProperty]
		protected readonly bool _onlyCountChara;

		public ByPiecesOnBoard (JSONNode param) {
			_target = AbstractCalcMethod.ToEnum<SkillTarget>("target",param["var"]);
			_tribe = AbstractCalcMethod.ToEnum<Tribe>("tribe",param["var"]);
			// Count phase defaults to AFTER_FLIPPED, meaning the current board, when not given.
			_count_phase = param["var"] != null && param["var"]["count_phase"] != null ? AbstractCalcMethod.ToEnum<CountPhaseType>("count_phase",param["var"]) : CountPhaseType.AFTER_FLIPPED;
			_onlyCountChara = param["var"] != null && param["var"]["onlyCountChara"].AsBool;
		}

		[JsonConstructor]
		public ByPiecesOnBoard (SkillTarget target, Tribe tribe, CountPhaseType count_phase, bool onlyCountChara) {
			_target = target;
			_tribe = tribe;
			_count_phase = count_phase;
			_onlyCountChara = onlyCountChara;
		}

		public override float Value (ModelVisitor turnModel) {
			// The turn owner's region is picked from IsPlayersTurn. The other side is then its
			// inverse.
			Region turnOwnerRegion = turnModel.IsPlayersTurn ? turnModel.PlayersRegion : turnModel.OpponentsRegion;
			Region invertRegion = BattleUtils.InvertRegion (turnOwnerRegion);
			// TURN_START reads the snapshot of filled cells taken before the piece was put. Every
			// other phase reads all cells of the current board.
			IEnumerable<ICell> cells = _count_phase == CountPhaseType.TURN_START ? turnModel.FilledCell_BeforePutPiece : turnModel.Board.AllCells;
			// SELF counts the turn owner's cells; any other target counts the opposite region.
			// onlyCountChara drops GIANT cells.
			var target = cells.Where (cell => ((_target == SkillTarget.SELF) ? cell.Region == turnOwnerRegion : cell.Region == invertRegion) && (!_onlyCountChara || cell.CardTribe != Tribe.GIANT) && (_tribe == Tribe.ALL || cell.CardTribe == _tribe));
			// The result is a plain count, with no multiplier applied.
			return target.Count ();
		}

		public override int GetHashCode () {
			int hash = 17;
			hash *= (23 + _target.GetHashCode());
			// The hash mixes only target and tribe, a subset of what Equals compares, so instances
			// that compare equal still hash alike.
			hash *= (23 + _tribe.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj) {
			ByPiecesOnBoard x = obj as ByPiecesOnBoard;
			if (x == null)
				return false;
			return x._target == _target && x._tribe == _tribe && x._count_phase == _count_phase;
		}
	}

	public class ByTotalPieces : AbstractCalcMethod {
		[JsonProperty]
		private readonly SkillTarget _target;
		public SkillTarget Target { get { return _target; } }
		public ByTotalPieces (JSONNode param) {
			// The target name is upper-cased before Enum.Parse, so "enemy" matches ENEMY. A name
			// that is not in the enum makes Enum.Parse throw. A missing "var" or "target" falls
			// back to SELF.
			_target = param["var"]!=null && param["var"]["target"] != null ? (SkillTarget)System.Enum.Parse(typeof(SkillTarget), param["var"]["target"].Value.ToUpper()) : SkillTarget.SELF;
		}

		[JsonConstructor]
		public ByTotalPieces (SkillTarget target) {
			_target = target;
		}

		public override float Value (ModelVisitor turnModel) {
			Region turnOwnerRegion = turnModel.IsPlayersTurn ? turnModel.PlayersRegion : turnModel.OpponentsRegion;
			Region invertRegion = BattleUtils.InvertRegion (turnOwnerRegion);
			// SELF counts the owner's region and ENEMY the inverted region. BOTH counts every
			// non-empty cell, and any other target counts nothing. For example, 10 own pieces and
			// 8 enemy pieces give 18 for BOTH.
			IEnumerable<ICell> target = turnModel.Board.AllCells.Where (cell => !cell.IsEmpty && ((_target != SkillTarget.SELF ? (_target != SkillTarget.ENEMY ? (_target == SkillTarget.BOTH) : (cell.Region == invertRegion)) : (cell.Region == turnOwnerRegion))));
			return target.Count ();
		}

		public override int GetHashCode () {
			int hash = 17;
			hash *= (23 + _target.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj) {
			ByTotalPieces x = obj as ByTotalPieces;
			if (x == null)
				return false;
			return x._target == _target;
		}
	}
}
