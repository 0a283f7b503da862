/*
 * A calc method that holds one constant float. It is read from the JSON "param" entry, returned by
 * Value(turnModel) and exposed as Mlt. Equality compares that float through
 * ReversidUtils.IsEqualsFloat.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    public class DefaultCalcMethod : AbstractCalcMethod
    {
        [JsonProperty]
        private readonly float value;

        public DefaultCalcMethod(JSONNode param)
        {
            JSONArray paramArray = param["param"] as JSONArray;
            // When "param" is an array, the first child with an "absl" key is resolved. If no
            // child has one, FirstOrDefault passes null to the resolver.
            value = paramArray == null ? BattleUtils.ResolveParam_ForCalcMethod(param["param"]) : BattleUtils.ResolveParam_ForCalcMethod(paramArray.Childs.FirstOrDefault(child => child["absl"] != null));
        }

        [JsonConstructor]
        public DefaultCalcMethod(float value)
        {
            this.value = value;
        }

        public float Mlt
        {
            get { return value; }
        }

        /// <summary>
        /// 計算値を返します。
        /// </summary>
        public override float Value(ModelVisitor turnModel)
        {
            // turnModel is ignored. The other overloads keep the base defaults, so the
            // parameterless Value() still returns 0.
            return value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var o = obj as DefaultCalcMethod;
            return o != null && ReversidUtils.IsEqualsFloat(o.value, value);
        }
    }
}
