/*
 * Exposes a list of child Unity GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations {
	public interface IGameObjectContainer {
		List<GameObject> Children { get;}
	}
}
