/*
 * Declares callback types: one takes no arguments, the other takes a CEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Runtime.CompilerServices;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction ();

	public delegate void DataEventHandlerFunction (CEvent e);
}
