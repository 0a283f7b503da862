/*
 * Condition that counts cards of a tribe in a chosen place and compares the count with a resolved
 * expected number. The place is the board before the current piece was put, a backstage, or a
 * whole deck, for one side. The public IsInRange does the counting and comparison, while CanInvoke
 * adds the target guard and the base check. TribeCountIgnoreRegion reuses IsInRange through the
 * protected fields.
 */
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using LitJson;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;
using UniLinq;

namespace BraleZo.ReversiD.Skills
{
	public class TribeCount : DefaultCondition
	{
		[JsonProperty]
		protected Tribe _tribe_cond;

		[JsonProperty]
		protected SkillTarget _target_cond;

		[JsonProperty]
		protected SkillRange _range;

		[JsonProperty]
		protected string _piece;

		[JsonProperty]
		protected string _compare;

		public TribeCount(JSONNode param)
		{
			// Each key falls back to a default: Tribe.ALL, an UNKNOWN target, the BOARD range,
			// piece "0" and the equality operator.
			_tribe_cond = SkillParamParser.Parse("tribe_cond", param, Tribe.ALL);
			_target_cond = SkillParamParser.Parse("target_cond", param, SkillTarget.UNKNOWN);
			_range = SkillParamParser.Parse("range_cond", param, SkillRange.BOARD);
			_piece = SkillParamParser.Parse("piece", param, "0");
			_compare = SkillParamParser.Parse("compare", param, "==");
		}

		[JsonConstructor]
		public TribeCount(Tribe tribe_cond, SkillTarget target_cond_cond, SkillRange range, string piece, string compare)
		{
			_tribe_cond = tribe_cond;
			_target_cond = target_cond_cond;
			_range = range;
			_piece = piece;
			_compare = compare;
		}

		public SkillTarget TargetCond => _target_cond;

		public string Compare => _compare;

		public bool IsInRange(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor)
		{
			Region region = mVisitor.TurnRegion;
			var cond = _target_cond;
			if (skill.Region != region)
			{
				// When the owner is not the turn side, SELF and ENEMY swap so they stay relative
				// to the owner, and any other target becomes UNKNOWN.
				cond = _target_cond == SkillTarget.SELF ? SkillTarget.ENEMY : (_target_cond == SkillTarget.ENEMY ? SkillTarget.SELF : SkillTarget.UNKNOWN);
			}
			// Any target other than SELF, BOTH included, resolves to the inverted turn region.
			var targetRegion = cond == SkillTarget.SELF ? region : region.InvertRegion();
			int actual;
			switch (this._range)
			{
				case SkillRange.BACKSTAGE:
					// The swapped target picks Deck_self only for SELF; every other value reads
					// Deck_opponent.
					var backStage = cond == SkillTarget.SELF ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage;
					actual = backStage.AllEntries.Count(card => (_tribe_cond == Tribe.ALL || card.Tribe == _tribe_cond));
					break;
				case SkillRange.DECK:
					var deck = cond == SkillTarget.SELF ? mVisitor.Deck_self : mVisitor.Deck_opponent;
					actual = deck.AllCards.Count(card => (_tribe_cond == Tribe.ALL || card.Tribe == _tribe_cond));
					break;
				case SkillRange.BOARD:
				default:
					// Counts occupied cells of the target region, skipping the card being resolved
					// (matched by UqId) when one is set. For example, three matching own cards,
					// one of them mVisitor.Card, count as 2.
					actual = mVisitor.FilledCell_BeforePutPiece.Count(cell => (cell.HasCard && cell.Region == targetRegion) && (mVisitor.Card == null || cell.Card.UqId != mVisitor.Card.UqId) && (_tribe_cond == Tribe.ALL || cell.CardTribe == _tribe_cond));
					break;
			}

			// The expected count can depend on the side: isPlayerSide is true only outside PvP and
			// only when the counted region is the player's.
			var isPlayerSide = !ApplicationSettings.IsGameModePvP && targetRegion == mVisitor.PlayersRegion;
			int expected = BattleUtils.ResolveParamToInt(_piece, isPlayerSide);

			// Unrecognized operators fall through to equality.
			switch (_compare)
			{
				case ">=":
					return actual >= expected;
				case "<=":
					return actual <= expected;
				case "==":
				default:
					return actual == expected;
			}
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// An UNKNOWN target logs a warning and fails before any counting; a group element
			// skips the base check.
			if (_target_cond == SkillTarget.UNKNOWN)
			{
				Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
				return false;
			}

			return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && IsInRange(skill, mVisitor, visitor);
		}

		public override int GetHashCode()
		{
			var hash = 23;
			// Only the tribe is hashed. Equals compares all five fields, so different conditions
			// of the same tribe share a hash.
			hash *= 37 + (int)_tribe_cond;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as TribeCount;
			if (null == instance)
			{
				return false;
			}

			return instance._tribe_cond == this._tribe_cond && instance._target_cond == this._target_cond && instance._range == _range && instance._piece == _piece && instance._compare == _compare;
		}
	}
}
