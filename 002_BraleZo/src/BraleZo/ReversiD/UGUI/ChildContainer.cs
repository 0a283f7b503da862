/*
 * Keeps a serialized list of child objects for lookup by GameObject name, returning the first
 * match or null.
 */
using UnityEngine;
using System;

namespace BraleZo.ReversiD.UGUI
{
	/// <summary>
	/// UIの子コンテナ.
	/// UIの子が読み込まれた時に、各子に ChildContext を
	/// アタッチするのに使用する.
	/// </summary>
	public class ChildContainer : MonoBehaviour
	{
		[SerializeField]
		GameObject[] m_Childs;

		public GameObject GetChildByName(string name)
		{
			var go = Array.Find(m_Childs, (c) => c.name == name);
			return go;
		}
	}
}
