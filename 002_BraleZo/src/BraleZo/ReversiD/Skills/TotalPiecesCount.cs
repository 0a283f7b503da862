/*
 * Condition that counts occupied cells on the board as it stood before the current piece was put,
 * limited to one side or both. The count is compared with a threshold using a configurable
 * operator. SELF and ENEMY are read relative to the skill's owner, because the target is flipped
 * when the owner is not the side taking the turn. Equality covers the target, the threshold and
 * the operator.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;
using UniLinq;

namespace BraleZo.ReversiD.Skills
{
	public class TotalPiecesCount : DefaultCondition
	{
        [JsonProperty]
		protected readonly SkillTarget _target;
        [JsonProperty]
		private readonly int _piece_cond;
        [JsonProperty]
		private readonly string _compare;

		public TotalPiecesCount(JSONNode param)
		{
			// var.target_cond takes precedence over var.target. With neither, the target is
			// UNKNOWN, and CanInvoke then always fails.
			_target = param["var"]["target_cond"] != null ? param["var"]["target_cond"].ToEnum<SkillTarget>() : (param["var"]["target"] != null ? param["var"]["target"].ToEnum<SkillTarget>() : SkillTarget.UNKNOWN);
			// The threshold is taken from param.piece_cond, then var.piece_cond, then defaults to
			// 0.
			_piece_cond = param["param"]["piece_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["param"]["piece_cond"].AsFloat) : (param["var"]["piece_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["var"]["piece_cond"].AsFloat) : 0);
			// Without var.compare the operator is equality.
			_compare = param["var"]["compare"] == null ? "==" : param["var"]["compare"].Value;
		}

		[JsonConstructor]
		public TotalPiecesCount(SkillTarget target, int piece_cond, string compare)
		{
			_target = target;
			this._piece_cond = piece_cond;
			_compare = compare;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{

			if (_target == SkillTarget.UNKNOWN)
			{
				Debug.LogWarning("unknown target. check parameter has 'target : self | enemy | both'");
				return false;
			}

			Region region = mVisitor.TurnRegion;

			var cond = _target;
			if (skill.Region != region)
			{
				// Flip example: with turn side A and the skill owned by B, a SELF target becomes
				// ENEMY, so the region below is A inverted, which is the owner's side.
				cond = _target == SkillTarget.SELF ? SkillTarget.ENEMY : (_target == SkillTarget.ENEMY ? SkillTarget.SELF : SkillTarget.BOTH);
			}
			var targetRegion = cond == SkillTarget.SELF ? region : (cond == SkillTarget.ENEMY ? region.InvertRegion() : Region.BOTH);

			// Only non-empty cells count, and with Region.BOTH every non-empty cell is counted.
			int actual = mVisitor.FilledCell_BeforePutPiece.Count(cell => !cell.IsEmpty && (targetRegion == Region.BOTH || cell.Region == targetRegion));
			bool satisfy;
			// Unrecognized operators fall through to equality. For example, ">=" with a threshold
			// of 3 passes when 4 pieces are counted.
			switch (_compare)
			{
				case ">=":
					satisfy = actual >= _piece_cond;
					break;
				case "<=":
					satisfy = actual <= _piece_cond;
					break;
				case "==":
				default:
					satisfy = actual == _piece_cond;
					break;
			}

			// The count is computed even when the base check then fails; a group element skips the
			// base check.
			return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && satisfy;
		}

		public override int GetHashCode()
		{
			var hash = 23;
			// The operator is not hashed, so conditions that differ only in _compare share a hash
			// and are told apart by Equals.
			hash *= 37 + (int)_target;
			hash *= 37 + _piece_cond;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as TotalPiecesCount;
			if (null == instance)
			{
				return false;
			}

			return instance._target == this._target && instance._piece_cond == this._piece_cond && instance._compare == _compare;
		}
	}
}
