using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// [EN] Class that implements interface ICalcMethod.
	/// This class (method) acquires currently cursed or uncursed piece in the battle field.<br />
	/// (argument : value format) <br />
	/// target_fx : self | enemy <br />
	/// cursedPickMode : cursed | uncursed <br />
	/// piece : Integer <br />
	///	<br />
	///	[JP] インターフェース ICalcMethod を実装したクラス.<br />
	/// 現在バトルフィールド上で Cursed か Uncursed 状態のカードを取得する. <br />
	/// （引数：型）<br />
	/// target_fx : 自分のカードは self。相手のカードは enemy。<br />
	/// cursedPickMode : 取得対象のスキル状態。Cursed なら cursed。Uncursed なら uncursed。<br />
	/// piece : 取得する枚数。-1 なら target_fx の対象の全てを返す。ランダムに取得する。 <br />
	/// </summary>
    public class CursedPiecePicker : AbstractCalcMethod
    {
		/// <summary>
		/// 自分 or 敵.
		/// </summary>
        [JsonProperty]
        private readonly SkillTarget _target_fx;

		/// <summary>
		/// 取得対象条件.
		/// </summary>
        [JsonProperty]
        private readonly CursedPickMode _cursedPickMode;

		/// <summary>
		/// 取得数.
		/// </summary>
        [JsonProperty]
        private readonly int _piece;

        public CursedPiecePicker(JSONNode param)
	    {
	        if (param == null)
	        {
				UnityEngine.Debug.LogError("param's not found.");
	            // All fields then keep their defaults (0), and Value only returns early if those
	            // defaults equal the UNKNOWN members.
	            return;
	        }

	        _target_fx = SkillParamParser.Parse("target_fx", param, SkillTarget.UNKNOWN);
	        _cursedPickMode = SkillParamParser.Parse("cursedPickMode", param, CursedPickMode.UNKNOWN);
	        // Piece defaults to 1 here, unlike BackStagePicker's -1. A value of -1 returns every
	        // match unshuffled.
	        _piece = SkillParamParser.Parse("piece_long2", param, 1);
	    }

        [JsonConstructor]
        public CursedPiecePicker(SkillTarget target_fx, CursedPickMode cursedPickMode, int piece)
        {
            _target_fx = target_fx;
            _cursedPickMode = cursedPickMode;
            _piece = piece;
        }

	    public override IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
	    {
	        if (_target_fx == SkillTarget.UNKNOWN)
	        {
	            Debug.LogError("unknown target. check parameter has 'target_fx : self | enemy'");
	            return Enumerable.Empty<T>();
	        }

	        if (_cursedPickMode == CursedPickMode.UNKNOWN)
	        {
	            Debug.LogError("unknown cursed pick mode. check parameter has 'cursedPickMode : cursed | uncursed'");
	            return Enumerable.Empty<T>();
	        }
            
            // The random generator is seeded from the skill's id and primary flag, so a repeated
            // evaluation shuffles the same way.
            var rs = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            var rand = new System.Random(rs.Seed);

		    // A null exception list is treated as empty, so Except below never receives null.
		    exceptions = exceptions ?? Enumerable.Empty<T>();

		    var cursedPiecesInfo = _cursedPickMode == CursedPickMode.CURSED
		        ? turnModel.CurseExtractor.GetAllCursedPieces()
		        : turnModel.CurseExtractor.GetAllUncursedPieces();

            // Self and enemy are swapped when the skill's region is not the turn region, matching
            // BackStagePicker's view of the skill owner.
            var dkSelfEntries = turnModel.TurnRegion != skill.Region ? cursedPiecesInfo.Result_enemy : cursedPiecesInfo.Result_self;
            var dkEnemyEntries = turnModel.TurnRegion != skill.Region ? cursedPiecesInfo.Result_self : cursedPiecesInfo.Result_enemy;
            var filteredEntries = _target_fx == SkillTarget.SELF ? dkSelfEntries.Cast<T>().Except(exceptions) :
                _target_fx == SkillTarget.ENEMY ? dkEnemyEntries.Cast<T>().Except(exceptions) : Enumerable.Empty<T>();

            return RandomSort(filteredEntries, rand, _piece);
	    }

        private IEnumerable<T> RandomSort<T>(IEnumerable<T> targetPieces, System.Random rand, int piece)
        {
            // Below -1 returns nothing. A piece of 0 also returns nothing, through Take(0).
            if (piece < -1)
            {
                return Enumerable.Empty<T>();
            }

            List<T> entries = targetPieces.ToList();
            return piece == -1 ? entries : entries.OrderBy(i => rand.Next()).Take(piece);
        }
	}
}
