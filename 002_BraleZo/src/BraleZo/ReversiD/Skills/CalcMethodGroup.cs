/*
 * Forms the base of calculation methods composed of an ordered list of children. Its scalar and
 * skill Value overloads throw, and subclasses override the ones they combine. The hash is computed
 * once from the children at construction and serialized with them, and the Json.NET constructor
 * restores it unchanged.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills {
	public abstract class CalcMethodGroup : ICalcMethod {
		/// <summary>
		/// One exception instance is shared and rethrown by every throwing overload.
		/// </summary>
		static readonly Exception invalidOperation = new Exception ("MultipleCalcMethod can't call Value() directly. use indexer to get composed ICalcMethod.");

		[JsonProperty]
		protected readonly List<ICalcMethod> Methods;
		[JsonIgnore]
		public List<ICalcMethod> Children { get { return Methods; } }

		public CalcMethodGroup(params ICalcMethod[] calcMethods) {
			Methods = new List<ICalcMethod>( calcMethods );
			_hash = 17;
			// Starting from 17, each child adds 23 and is multiplied in. For example, child hashes
			// 1 and 2 give 17 × 24 × 25 = 10200.
			Methods.ForEach(i => _hash *= (23 + i.GetHashCode()));
		}


		[JsonConstructor]
		public CalcMethodGroup(List<ICalcMethod> methods, int hash){
			Methods = methods;
			_hash = hash;
		}

		[JsonProperty]
		protected int _hash;

		public virtual float Value() { throw invalidOperation; }
		public virtual float Value(ModelVisitor turnModel) { throw invalidOperation; }
		public virtual float Value(ModelVisitor turnModel, string skillUqId) { throw invalidOperation; }
        public virtual IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions) { throw invalidOperation; }
        public virtual List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills) { throw invalidOperation; }
        public ICard Value(ModelVisitor turnModel, IEnumerable<ICard> collection) { throw invalidOperation; }

		public T Value<T>() { throw invalidOperation; }

        /// <summary>
        /// The card and cell overloads do not throw. They return a new empty list.
        /// </summary>
        public virtual IEnumerable<ICard> Value(IEnumerable<ICard> cards)
        {
            return new List<ICard>();
        }

        public virtual IEnumerable<ICell> Value(IEnumerable<ICell> cells, IEnumerable<ICellFilter> filters, ILocation center, Region skillRegion, RandomSeed seed)
        {
            return new List<ICell>();
        }


		/// <summary>
		/// Returns the first child of type T in list order, or null when the list is null or
		/// nothing matches.
		/// </summary>
		public ICalcMethod GetMethodByType<T> () {
			if (Methods == null)
				return null;
			return Methods.FirstOrDefault (m => m is T);
		}


		public override int GetHashCode () {
			return _hash;
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			CalcMethodGroup x = obj as CalcMethodGroup;
			// Children are compared in order, whatever the concrete group type of obj is.
			return x != null && x.Methods.SequenceEqual (Methods);
		}
	}
}
