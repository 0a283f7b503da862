/*
 * Places a transform at one of nine screen anchors, offset by a pixel amount, at its current depth
 * in front of a camera. The eight public overloads for GameObject and Transform only fill in a
 * zero offset or the main camera, then call DoScreenPlacement. That method converts the chosen
 * screen point to world space through the camera and overwrites the target's position.
 */
using UnityEngine;
//ScreenPositionのパラメーターの置き場所に指定したパラメーターの座標を与える
public static class ScreenPlacementExtension {

	/*座標を返す関数のネストを持たす*/
	public static void ScreenPlacement(this GameObject target, ScreenPosition position) {
		target.transform.DoScreenPlacement(position, Vector2.zero, Camera.main);
	}
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera) {
		target.transform.DoScreenPlacement(position, Vector2.zero, renderingCamera);
	}
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge) {
		target.transform.DoScreenPlacement(position, pixelsFromEdge, Camera.main);
	}
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		target.transform.DoScreenPlacement(position, pixelsFromEdge, renderingCamera);
	}

	public static void ScreenPlacement(this Transform target, ScreenPosition position) {
		target.transform.DoScreenPlacement(position, Vector2.zero, Camera.main);
	}
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera) {
		target.transform.DoScreenPlacement(position, Vector2.zero, renderingCamera);
	}
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge) {
		target.transform.DoScreenPlacement(position, pixelsFromEdge, Camera.main);
	}
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		target.transform.DoScreenPlacement(position, pixelsFromEdge, renderingCamera);
	}

	/*ゲームオブジェクトを画面にあわせて配置する。*/
	private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {

		//ポジションのデフォルト値
		Vector3 newPosition = Vector3.zero;

		//カメラのZ座標
		float screenZDepth;
		Vector3 renderingCameraPos = renderingCamera.transform.position;
		//カメラの位置からオブジェクトに裏面までの座標を決める
		screenZDepth = -renderingCameraPos.z + target.position.z;

		//(パラメーター分の)ポジションに加算する
		switch (position) {
		//左上
		case ScreenPosition.UpperLeft:
			// x counts from the left edge and y from the top edge downward, so an offset of
			// (20,30) on an 800x600 screen gives the screen point (20,570).
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, screenZDepth));
			break;
		//上中央
		case ScreenPosition.UpperMiddle:
			// Middle anchors add the x offset to the right of centre. Screen.width/2 is integer
			// division, so a width of 801 gives 400.
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width/2)+pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, screenZDepth));
			break;
		//右上
		case ScreenPosition.UpperRight:
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, Screen.height-pixelsFromEdge.y, screenZDepth));
			break;

		//左中央
		case ScreenPosition.Left:
			// In the centre row the y offset moves the point down from half height.
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, (Screen.height/2)-pixelsFromEdge.y, screenZDepth));
			break;
		//中央
		case ScreenPosition.Middle:
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width/2)+pixelsFromEdge.x, (Screen.height/2)-pixelsFromEdge.y, screenZDepth));
			break;
		//右中央
		case ScreenPosition.Right:
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, (Screen.height/2)-pixelsFromEdge.y, screenZDepth));
			break;

		//左下
		case ScreenPosition.LowerLeft:
			// In the bottom row the y offset counts up from the lower edge.
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, screenZDepth));
			break;
		//下中央
		case ScreenPosition.LowerMiddle:
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width/2)+pixelsFromEdge.x, pixelsFromEdge.y, screenZDepth));
			break;
		//右下
		case ScreenPosition.LowerRight:
			newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width-pixelsFromEdge.x, pixelsFromEdge.y, screenZDepth));
			break;
		}
		// A position value outside the nine cases leaves newPosition at zero, so the target moves
		// to the world origin.
		target.transform.position = newPosition;
	}
}
