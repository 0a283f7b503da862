/*
 * Adapts a GameObject's mesh to ILayoutElement, exposing its vertices as screen positions.
 * ReqLayout is a plain flag with no logic here.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class LayoutElementWrapper : ILayoutElement
	{
		private readonly GameObject gameObject;
		private readonly Mesh mesh;

		public LayoutElementWrapper(GameObject go)
		{
			gameObject = go;
			mesh = gameObject.GetComponent<MeshFilter>().mesh;
		}

		#region ILayoutElement

		public bool ReqLayout { get; set; }

		/// <summary>
		/// Rebuilt on every read from the current transform, so positions follow the object.
		/// </summary>
		public Dictionary<Vector3, Vector2> Vertices3DTo2D
		{
			get
			{
				// Vertices that share a world position map to a single dictionary key.
				return mesh.vertices
					.Select(v => gameObject.transform.TransformPoint(v))
					.Distinct()
					.ToDictionary(v => v, v => UnityUtils.WorldToScreen(v));
			}
		}

		#endregion
	}
}
