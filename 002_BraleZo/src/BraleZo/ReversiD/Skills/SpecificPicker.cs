using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// Class that implements interface ICalcMethod.<br />
    /// This class (method) outputs an object specified by argument.
    /// arguments : format<br />
	/// something : Any object<br />
	///	<br />
	/// インターフェース ICalcMethod を実装したクラス.<br />
	/// 引数に指定されたオブジェクトを返すクラス.<br />
	/// <br />
	/// 引数 : 型<br />
	/// something : 任意のオブジェクト<br />
	/// <br />
    /// </summary>
    public class SpecificPicker : AbstractCalcMethod
    {
		/// <summary>
		/// 返却するオブジェクト.
		/// </summary>
		[JsonProperty]
        private object _somethig;

        [JsonConstructor]
        public SpecificPicker(object something)
        {
            _somethig = something;
        }

        public override T Value<T>()
        {
            // A stored object of another type, or null, gives default(T) instead of an exception.
            return _somethig is T ? (T) _somethig : default (T);
        }

        /// <summary>
        /// ハッシュコード取得.
        /// </summary>
        /// <returns> コード. </returns>
        public override int GetHashCode()
        {
            // This throws when the stored object is null.
            return _somethig.GetHashCode();
        }

        /// <summary>
        /// 等価比較する.
        /// </summary>
        /// <param name="obj"> 比較対象. </param>
        /// <returns> 正しければ true. </returns>
        public override bool Equals(object obj)
        {
            var other = obj as SpecificPicker;
            // Objects are compared by value, so two boxed copies of the same value compare equal.
            return other != null && object.Equals(other._somethig, _somethig);
        }
    }
}
