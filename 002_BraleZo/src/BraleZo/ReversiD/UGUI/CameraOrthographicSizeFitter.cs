/*
 * Fits an orthographic camera so a world-space mesh matches a canvas rect. On Start the
 * orthographic size becomes mesh height over rect height, and the camera moves vertically to the
 * rect's scaled centre, in edit mode too.
 */
namespace BraleZo.ReversiD.UGUI {
	using UnityEngine;

	///
	/// 世界座標系で作成されたグラフィックを、
	/// Orthographicのカメラでフィットするようにします。
	///
	[ExecuteInEditMode]
	public class CameraOrthographicSizeFitter : MonoBehaviour {
		[SerializeField]
		RectTransform m_CanvasRect;
		[SerializeField]
		MeshFilter m_WorldMesh;

		Camera m_Camera;
		Transform m_CameraTf;
	
		void Awake() {
			m_Camera = GetComponent<Camera>();
			m_CameraTf = m_Camera.transform;
		}
	
		void Start() {
			UpdateCamera();
		}
	
		void UpdateCamera() {
			if (m_CanvasRect == null || m_WorldMesh == null) {
				return;
			}

			Vector3[] corners = new Vector3[4];
			m_CanvasRect.GetWorldCorners(corners);
	
			float rectHeight = Mathf.Abs(corners[2].y - corners[0].y);
	
			Vector3[] vertices = m_WorldMesh.sharedMesh.vertices;
			float meshHeight = Mathf.Abs(vertices[1].y - vertices[0].y);
	
			// A mesh 10 units tall over a rect 5 units tall gives an orthographic size of 2.
			float sizeRatio = meshHeight / rectHeight;
			m_Camera.orthographicSize = sizeRatio;
	
			Vector3 rectCenter = Vector3.Lerp(corners[2], corners[0], 0.5f);
			Vector3 cameraPos = m_CameraTf.localPosition;
			// The rect centre is scaled by the same ratio before being negated into the camera's
			// local y.
			cameraPos.y = -rectCenter.y * sizeRatio;
			m_CameraTf.localPosition = cameraPos;
		}
	}
}
