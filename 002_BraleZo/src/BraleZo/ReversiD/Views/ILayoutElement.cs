/*
 * A layout element with a settable ReqLayout flag and a map from 3D vertices to 2D points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public interface ILayoutElement
	{
		bool ReqLayout { get; set; }
		Dictionary<Vector3, Vector2> Vertices3DTo2D { get; }
	}
}
