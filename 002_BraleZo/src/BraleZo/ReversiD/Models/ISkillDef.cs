/*
 * Defines the data behind a skill: ids, texts, invoke timings and lifetime bounds, flags, and its
 * effect, method and conditions held as strings, with level, JSON params, display data and a
 * summoned card. The board location and current region can be changed, and start condition,
 * condition, UqId, params and method can each be replaced through an Override call. Clone gives a
 * copy of the definition.
 */
using BraleZo.ReversiD.Common;
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
	public interface ISkillDef {
		string Id { get;}
		string UqId { get;}
		string Name { get;}
		string Description { get;}

		List<string> InvokeTiming { get;}
		string LifeTime_Begin { get;}
		string LifeTime_End { get;}
		bool Comboable { get;}
		bool IsTrap { get;}
		bool IsAura { get;}

		string Effect { get;}
		string Method { get;}
		string Condition_Start { get;}
		string Condition { get;}


		int Level { get;}
		int MaxLevel { get;}
		JSONNode Param { get;}
		string ParamStr { get;}

		bool IsPrimary { get;}
		SkillType Type { get;}
		string CompleteDescription { get;}
		string MaxLevelDescription { get;}
		bool IsMaxLevel { get;}

		int SortNo { get;}
		bool Keep { get;}
		bool Icon { get;}

		ICard Summon { get;}
		bool HasSacrifice { get;}
		bool IsComposite { get;}

		// 固有情報
		ISkillDef Clone();


		// 盤面上の位置情報と座標 – (new position option)
		ILocation Location{ get; }
		/// <summary>
		/// Location and HasLocation have no setters here; SetLocation is the interface's way to
		/// change the position.
		/// </summary>
		bool HasLocation{ get;}

		// 現在の適用範囲
		Region Region{ get; set;}	

		void Reset();

		// 盤面上の位置情報をセットする
		void SetLocation( ILocation loc );

		//条件文、効果式を上書き。プライマリ・セカンダリなどの情報は上書きしない
		void Override_Condition_Start( string cond );
		void Override_Condition( string cond );
		void Override_UqId( string newUqId );
		void Override_Param( JSONNode newVariable );
		void Override_Method( string method );
	}
}
