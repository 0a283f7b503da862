/*
 * Describes a card: its ids, stats, level, name, voice, tribe and two skill definitions, plus
 * serializing to JSON, cloning, cloning under a new UqId, and a strict equality test.
 */
using System;
using BraleZo.ReversiD.Common;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
	public interface ICard
	{
		string Id { get; }
		string UqId { get; }
		int HP { get; }
		int ATK { get; }
		int Level { get; }
		string Name_JP { get; }
		string CharacterVoice { get; }
		Tribe Tribe { get; }
		ISkillDef Skill_Primary { get; }
		ISkillDef Skill_Secondary { get; }
		bool HasRichVoice { get; }

		/// <summary>
		/// Unlike most members these have setters, so leader, helper and atlas index can change
		/// after the card is built.
		/// </summary>
		bool IsLeader{ get; set;}
		bool IsHelper{ get; set;}
		int AtlasIndex{ get; set;}
		int CardType { get;}
		bool IsSummoned { get;}

		JSONClass ToJSON_simple();
		ICard Clone();
		ICard CloneWithNewUqid( string newUqID );

		// 厳密な等値性比較をしたいときはこれを使う
		// UnityEngine.Object.Equalsは参照の等値性だけを比較するため
		// 手計算したデータをJSONのキャッシュと比較したりするときに使う
		// 本来はObject.Equalsをオーバーライドしたほうが良いのかもしれないが
		// オーバーライドするとテストの意図がモデルに入り込んできて気持ち悪いのでオーバーライドはしない

		bool Equals_ForTest(object obj);
	}
}
