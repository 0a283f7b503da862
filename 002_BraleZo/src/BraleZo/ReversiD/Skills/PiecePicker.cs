/*
 * Picks a random subset of cells for a skill. The "pick" setting chooses between empty cells on
 * the board and cells flipped this turn. The random generator is seeded from the turn model for
 * each skill, and candidates already listed in the exceptions are left out. RandomSort caps the
 * result at the configured piece count, or returns every candidate when that count is -1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;
using Region = BraleZo.ReversiD.Common.Region;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class PiecePicker : AbstractCalcMethod {
		[Newtonsoft.Json.JsonProperty]
		private readonly SkillTarget _target;
		[Newtonsoft.Json.JsonProperty]
		private readonly string _pick;
		[Newtonsoft.Json.JsonProperty]
		private readonly int _piece_long;

		/// <summary>
		/// Maps the pick setting to a route, with "board" as 0 and "flip" as 1. Any other value,
		/// including the empty default, yields no cells.
		/// </summary>
		private static readonly Dictionary<string, int> ValueRouter = new Dictionary<string, int>(2)
		                                                        { { "board", 0 }, { "flip", 1 } };
		public PiecePicker( SimpleJSON.JSONNode param ) {
			if ( param == null ) {
				Debug.LogError( "param's not found." );
				return;
			}
			this._target = SkillParamParser.Parse( "target", param, SkillTarget.SELF );
			this._pick = SkillParamParser.Parse( "pick", param, string.Empty );
			this._piece_long = SkillParamParser.Parse( "piece_long", param, 0 );
		}
		
		[Newtonsoft.Json.JsonConstructor]
		public PiecePicker( SkillTarget target, string pick, int piece_long ) {
			this._target = target;
			this._pick = pick;
			this._piece_long = piece_long;
		}

		/// <summary>
		/// T must be a type the cells can be cast to, because candidates are cast before the
		/// exceptions are removed.
		/// </summary>
		public override IEnumerable<T> Value<T>( ModelVisitor turnModel,ISkill skill, IEnumerable<T> exceptions ) {
			var randomSeed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
			var rand = new System.Random( randomSeed.Seed );
			// Without flip lines, the flip list is empty. Board picks then exclude nothing, and
			// flip picks return nothing.
			var flips = turnModel.FLines != null ? turnModel.FLines.Flips : new List<ICell>();
			exceptions = exceptions ?? Enumerable.Empty<T>( );
			int route;
			if ( _pick != null && ValueRouter.TryGetValue( _pick, out route ) ) {
				switch ( route ) {
					case 0:
						// The acting side is the player's region on the player's turn and the
						// opponent's otherwise. SELF and ENEMY are counted relative to it.
						var targetRegion = turnModel.IsPlayersTurn
							? turnModel.PlayersRegion
							: turnModel.OpponentsRegion;
						var targetOppositeRegion = BattleUtils.InvertRegion( targetRegion );
						var theTargetRegion = _target == SkillTarget.SELF ? targetRegion :
												_target == SkillTarget.ENEMY ? targetOppositeRegion :
												Region.BOTH;

						// Board candidates are filled cells in the chosen region that hold no card
						// and are not at a location flipped this turn.
						IEnumerable<T> targetcells = turnModel.Board.FilledCells.Where(
							cell => ( ( theTargetRegion == Region.BOTH ) || ( cell.Region == theTargetRegion ) ) &&
							        !cell.HasCard && !flips.Any( c => c.Location.Equals( cell.Location ) ) )
						                                      .Cast<T>( ).Except( exceptions );
						return RandomSort( targetcells, rand,
						                   _piece_long );
					case 1:
						// Flip picks support only SELF. Any other target logs an error and returns
						// nothing.
						if ( _target != SkillTarget.SELF ) {
							Debug.LogError( "target is invalid." );
							return Enumerable.Empty<T>( );
						}
						var targetflips = flips.Cast<T>( ).Except( exceptions );
							return RandomSort( targetflips, rand,
						                   _piece_long );
				}
			}
			return Enumerable.Empty<T>();
		}

		private IEnumerable<T> RandomSort<T>( IEnumerable<T> targetcells, System.Random rand, int piecelong ) {
			// A count of -1 returns all candidates, unshuffled and unlimited.
			if(piecelong == -1 ){
				return targetcells;
			}
			List<T> cells = targetcells.ToList( );
			var targetcellsCount = cells.Count;
			int isize = ( piecelong <= targetcellsCount ) ? piecelong : targetcellsCount;

			// The shuffle runs when the result is enumerated. For example, a count of 3 among 5
			// candidates yields 3 in random order, and the default 0 yields none.
			return targetcellsCount == 0 ? Enumerable.Empty<T>( ) : cells.OrderBy( i => rand.Next( ) ).Take( isize );
		}
	}
}
