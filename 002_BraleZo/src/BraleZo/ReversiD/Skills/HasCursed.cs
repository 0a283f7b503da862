/*
 * Condition that counts cursed pieces for one side or both, as reported by the turn model's curse
 * extractor, and compares that count with a configured number. The JSON constructor reads
 * target_cond, compare and piece_cond, with defaults UNKNOWN, "==" and 0. The second constructor
 * restores those fields for deserialization. An unknown target or a missing extractor logs an
 * error and makes the condition fail.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    public class HasCursed : DefaultCondition
    {
        /// <summary>
		/// Gets the target.
		/// </summary>
		[JsonProperty]
        protected readonly SkillTarget _target;


        /// <summary>
        /// Gets the comparison operator by constructor parameter.
        /// </summary>
		[JsonProperty]
        private readonly string _compare;

        /// <summary>
        /// Gets the piece_cond by constructor parameter.
        /// </summary>
		[JsonProperty]
        private readonly int _piece_cond;


        public HasCursed(JSONNode param)
        {
            _target = SkillParamParser.Parse<SkillTarget>("target_cond", param, SkillTarget.UNKNOWN);
            _compare = SkillParamParser.Parse<string>("compare", param, "==");
            _piece_cond = SkillParamParser.Parse<int>("piece_cond", param, 0);
        }

        [JsonConstructor]
        public HasCursed (SkillTarget target, string compare, int piece_cond)
		{
            _target = target;
			_compare = compare;
			_piece_cond = piece_cond;
        }

        /// <summary>
        /// Calcurate count whick curse card on the field, check if "counted number" meets piece_cond by the comparison operator.
        /// </summary>
        /// <returns><c>true</c>,count of curse card meets condition, <c>false</c>.</returns>
        /// <param name="mVisitor">M visitor.</param>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            if(_target == SkillTarget.UNKNOWN)
            {
                Debug.LogError("unknown target. check parameter has 'target : self | enemy'");
                return false;
            }
            
            if (mVisitor.CurseExtractor == null)
            {
                Debug.LogError("CurseExtractor is null.");
                return false;
            }    

            var cursedPieces = mVisitor.CurseExtractor.GetAllCursedPieces();

            // BOTH concatenates the two result lists without removing duplicates. A target outside
            // SELF, ENEMY and BOTH gives a count of 0.
            var cursedCount =
                   _target == SkillTarget.SELF ? cursedPieces.Result_self.Count :
                   _target == SkillTarget.ENEMY ? cursedPieces.Result_enemy.Count :
                   _target == SkillTarget.BOTH ? (cursedPieces.Result_enemy.Concat(cursedPieces.Result_self).Count()) :
                   0;

            // Only ">=" and "<=" are recognised besides equality, and any other string, such as
            // ">", falls through to the equality test. Example: with compare ">=", piece_cond 2
            // and three cursed pieces on the target side, the result is true; with "==" it is
            // false.
            switch (_compare)
            {
		        case ">=": 	return cursedCount >= _piece_cond;
                case "<=": 	return cursedCount <= _piece_cond;
		        case "==":
                default:
                    return cursedCount == _piece_cond;
            }
        }


        public override int GetHashCode ()
        {
            // Only _target feeds the hash, so conditions differing only in compare or piece_cond
            // share a hash. Equals still tells them apart, so the two stay consistent.
            int result = 23;
            result *= 37 + (int)_target;
            return result;
        }

        public override bool Equals (object obj)
        {
            bool result = base.Equals(obj);

            if(result)
            {
                HasCursed casted = obj as HasCursed;
                if (casted != null)
                {
                    // All three fields must match, on top of whatever base.Equals requires.
                    result &= casted._compare == _compare && casted._target == _target && casted._piece_cond == _piece_cond;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
