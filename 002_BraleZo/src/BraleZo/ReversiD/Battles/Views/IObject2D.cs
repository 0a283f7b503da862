using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// 2Dオブジェクトのインターフェース
	/// </summary>
	public interface IObject2D {
		/// <summary>
		/// Vector2 is a struct, so read it, change the copy, and assign it back. Setting x or y
		/// directly on the property does not compile.
		/// </summary>
		Vector2 Location { get; set; }
	}
}
