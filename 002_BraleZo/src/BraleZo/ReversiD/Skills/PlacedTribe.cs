/*
 * Condition that passes when the card at the head of the routing visitor's lines belongs to a
 * configured tribe, with Tribe.ALL matching any card. Equality and hashing depend on the tribe
 * alone.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class PlacedTribe : DefaultCondition
	{
		[JsonProperty]
		private readonly Tribe _tribe;

		public PlacedTribe(JSONNode param)
		{
			// A missing var.tribe means Tribe.ALL.
			_tribe =  param["var"]["tribe"] != null ? param["var"]["tribe"].ToEnum<Tribe>() : Tribe.ALL;
		}

		[JsonConstructor]
		public PlacedTribe(Tribe tribe)
		{
			_tribe = tribe;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// A group element skips the base check. For ALL, the head card is never read.
			return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && 
			       (_tribe == Tribe.ALL || visitor.Flines.Head.CardTribe == _tribe);
		}

		public override int GetHashCode()
		{
			return (int)_tribe;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as PlacedTribe;
			if (null == instance)
			{
				return false;
			}

			return instance._tribe == this._tribe;
		}
	}
}
