/*
 * A calculation that yields a float with or without a turn model and skill UqId, or picks values:
 * one card from a collection, filtered cards, items minus exceptions, target skills, or board
 * cells chosen by filters around a center within a region using a random seed.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills
{
	public interface ICalcMethod
	{
		float Value();
		float Value(ModelVisitor turnModel);
		float Value(ModelVisitor turnModel, string skillUqId);

		ICard Value( ModelVisitor turnModel, IEnumerable<ICard> collection );
		IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions);
		List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills);

		T Value<T>();


		// 盤面上
		// 自由意志により引数地獄に進む ToArray()ってつけたくないから

		IEnumerable<ICard> Value(IEnumerable<ICard> cards);
		IEnumerable<ICell> Value( IEnumerable<ICell> cells, IEnumerable<ICellFilter> filters, ILocation center, Region skillRegion, RandomSeed seed );
	}
}
