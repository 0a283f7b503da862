/*
 * Adjusts a perspective camera so a world-space mesh matches a canvas rect. The rect's corners are
 * projected through the canvas camera, and the mesh height over the camera depth sets the field of
 * view. The camera is then shifted vertically onto the rect's centre. It runs once, one frame
 * after Start, in edit mode as well as at play time.
 */
namespace BraleZo.ReversiD.UGUI {
	using UnityEngine;
	using System.Collections;

	///
	/// 世界座標系で作成されたグラフィックを、FOVのカメラでフィットするようにします。
	///
	[ExecuteInEditMode]
	public class CameraFieldOfViewFitter : MonoBehaviour {

		[SerializeField]
		Camera m_CanvasCamera;

		[SerializeField]
		RectTransform m_CanvasRect;
		[SerializeField]
		MeshFilter m_WorldMesh;
	
		Camera m_Camera;
		Transform m_CameraTf;
	
		void Awake() {
			m_Camera = GetComponent<Camera>();
			m_CameraTf = transform;
		}
	
		IEnumerator Start() {
			yield return null;
			UpdateCamera();
		}
	
		void UpdateCamera() {
			if (m_CanvasCamera == null || m_CanvasRect == null || m_WorldMesh == null) {
				return;
			}

			Vector3[] corners = new Vector3[4];
			m_CanvasRect.GetWorldCorners(corners);
	
			Vector3 bottomLeft = m_CanvasCamera.WorldToScreenPoint(corners[0]);
			Vector3 topRight = m_CanvasCamera.WorldToScreenPoint(corners[2]);
			float rectHeight = Mathf.Abs(topRight.y - bottomLeft.y);
			// A rect under one pixel tall gives no usable ratio, so the camera is left unchanged.
			if (rectHeight < 1) {
				Debug.LogWarning("カメラの準備ができていない？ rectHeight=" + rectHeight);
				return;
			}
			// Screen-to-rect ratio: a 1080 px screen over a rect 540 px tall gives 2.
			float rectUnitSize = Screen.height / rectHeight;
	
			Vector3[] vertices = m_WorldMesh.sharedMesh.vertices;
			// Only vertices 0 and 1 set the mesh height, so their y values must span it.
			float meshHeight = Mathf.Abs(vertices[1].y - vertices[0].y);
	
			float tanHalfOfFOV = meshHeight / Mathf.Abs(m_CameraTf.localPosition.z);
			// With mesh height 1 at depth 1, atan(1) is 45 degrees, and times a ratio of 2 that
			// gives a 90-degree field of view.
			m_Camera.fieldOfView = Mathf.Atan(tanHalfOfFOV) * Mathf.Rad2Deg  * rectUnitSize;
	
			Vector3 middleTopScreen = Vector3.Lerp(bottomLeft, topRight, 0.5f);
			middleTopScreen.z = -m_CameraTf.localPosition.z;
			Vector3 middleTopWorld = m_Camera.ScreenToWorldPoint(middleTopScreen);
			Vector3 middleTopCamera = m_CameraTf.InverseTransformPoint(middleTopWorld);
	
			Vector3 cameraPos = m_CameraTf.localPosition;
			// Negating the centre's local y moves the camera so that point lands on its axis.
			cameraPos.y = -middleTopCamera.y;
			m_CameraTf.localPosition = cameraPos;
		}
	}
}
