/*
 * Gives every ICalcMethod overload a neutral default, so a subclass overrides only the overloads
 * it needs. Float overloads return 0 and collection overloads return new empty lists. The
 * skill-list and card overloads return null, and the generic parameterless Value<T> throws. Two
 * static helpers turn JSON or string values into enum members for subclasses to use.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 計算方法のデフォルトの実装クラスを提供します。
    /// </summary>
    public abstract class AbstractCalcMethod : ICalcMethod
    {
        protected AbstractCalcMethod()
        {
        }

        /// <summary>
        /// Reads param[propName] and upper-cases its text before parsing it as a name of T. For
        /// example, "self" becomes SELF. Enum.Parse throws when the name is not a member of T.
        /// </summary>
        protected static T ToEnum<T>(string propName, JSONNode param)
        {
            if (string.IsNullOrEmpty(propName))
            {
                throw new Exception("invalid property name");
            }

            if (param[propName] != null)
            {
                return (T)Enum.Parse(typeof(T), param[propName].Value.ToUpper());
            }

            // When the property is missing, only "target" and "tribe" have defaults, SELF and ALL,
            // and T must define those names. Any other missing property throws with the whole
            // param node in the message.
            switch (propName)
            {
                case "target":
                    return (T)Enum.Parse(typeof(T), "SELF");
                case "tribe":
                    return (T)Enum.Parse(typeof(T), "ALL");
                default:
                    break;
            }
            throw new Exception(string.Format("invalid skill enum : {0}", param));
        }

        protected static T StringToEnum<T>(string str)
        {
            // A null string falls back to the first declared name of T, and parsing ignores case.
            // An empty or unknown name still makes Enum.Parse throw.
            str = str ?? Enum.GetNames(typeof(T))[0];
            return (T)Enum.Parse(typeof(T), str, true);
        }

        #region ICalcMethod 実装

        /// <summary>
        /// 計算値を返します。
        /// </summary>
        public virtual float Value()
        {
            return 0;
        }

        /// <summary>
        /// 計算値を返します。
        /// </summary>
        public virtual float Value(ModelVisitor turnModel)
        {
            return 0;
        }

        public virtual float Value(ModelVisitor turnModel, string skillUqId)
        {
            return 0;
        }

        public virtual IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
        {
            return new List<T>();
        }

        public virtual List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills)
        {
            // Unlike the other collection overloads, this default returns null rather than an
            // empty list.
            return null;
        }

        public virtual ICard Value(ModelVisitor turnModel, IEnumerable<ICard> collection)
        {
            return null;
        }

        public virtual T Value<T>()
        {
            // Any subclass that is called through this overload without overriding it throws here.
            // Curse relies on this overload when a skill has no picker method.
            throw new Exception("not support override.");
        }

        public virtual IEnumerable<ICard> Value(IEnumerable<ICard> cards)
        {
            return new List<ICard>();
        }

        public virtual IEnumerable<ICell> Value(IEnumerable<ICell> cells, IEnumerable<ICellFilter> filters, ILocation center, Region skillRegion, RandomSeed seed)
        {
            return new List<ICell>();
        }

        #endregion
    }
}
