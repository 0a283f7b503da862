/*
 * Sizes a particle system's emission shape to its own RectTransform. On Start, the rect's
 * world-space width and height, scaled by scaleX and scaleY, become a flat box shape.
 */
using UnityEngine;

namespace BraleZo.ReversiD.UGUI {
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleRectShape : MonoBehaviour {
		//Pc or Sp specific value.
		[Range(0f,1f)]
		public float scaleX = 1f;
		[Range(0f,1f)]
		public float  scaleY = 1f;
		
		void Start(){
			var rectTransform = GetComponent<RectTransform>();
			var corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			
			var width = Mathf.Abs(corners[2].x - corners[0].x);
			var height = Mathf.Abs(corners[2].y - corners[0].y);
			
			width *= scaleX;
			height *= scaleY;
			
			var ps = GetComponent<ParticleSystem>();
			
			var shape = ps.shape;
			shape.enabled = true;
			shape.shapeType = ParticleSystemShapeType.Box;
			// Depth is zero, so particles spawn in the rect's plane.
			shape.box = new Vector3(width, height, 0);
		}
	}

}
