/*
 * Lays out touch areas for the uniSWF UI as world-space mesh colliders. Each public method reads a
 * display object's bounds and turns them into a rectangle in camera viewport space, scaled against
 * Screen.height. ToWorldVertices then maps the rectangle's four corners, in the order Vertices
 * yields them, to world points through the camera. SetPlane writes those points into the target's
 * existing four-vertex mesh and gives it to the MeshCollider. A target without the needed
 * components or with a different vertex count is logged and left unchanged.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UniLinq;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;

namespace BraleZo.ReversiD.Presentations
{
	/// <summary>
	/// Mesh colliderタイプの当たり判定エリアをレイアウトする
	/// </summary>
	public static class HitAreaLayout
	{
		/// <summary>
		/// メニューの当たり判定
		/// </summary>
		public static void LayoutMenuHitArea(DisplayObject enemyUI, GameObject hitArea)
		{
			// The bounds height is divided by Screen.height to get a viewport fraction, for
			// example 200 * 0.7 / 1000 = 0.14, which gives a strip at the top right from x 0.8 to
			// 1 and y 0.86 to 1.
			Rectangle behind_bounds = enemyUI.getBounds(UniSWFUtils.StageRef);
			// viewport top: 1  bottom: 0
			float height_viewport = behind_bounds.height * 0.7f / Screen.height;
			// viewport left: 0  right: 1
			// rect left-up
			// viewport rect: left-up: (0.8,1-HEIGHT), right-down: (1,1) 
			Rect rect_viewport = new Rect(0.8f, 1f-height_viewport, 0.2f, height_viewport);
			SetPlane(hitArea, ToWorldVertices(rect_viewport));
		}

		/// <summary>
		/// ゲーム中にのみ使う、駒台上の駒の当たり判定
		/// </summary>
		public static void LayoutBackStagePieceHitArea(DisplayObject playerUI, List<GameObject> hitAreas)
		{
			Rectangle player_bounds = playerUI.getBounds(UniSWFUtils.StageRef);
			// viewport top: 1  bottom: 0
			float viewport_height_scale = 
				ApplicationSettings.IsGameModePvP ? 0.7f : 0.8f;
			float height_viewport = player_bounds.height * viewport_height_scale / Screen.height;
			// viewPort left: 0  right: 1
			Rect rect_a_viewport = new Rect(0.02f, 0f, 0.21f, height_viewport);
			Rect rect_b_viewport = new Rect(rect_a_viewport.xMax+0.04f, 0f, 0.21f, height_viewport);
			Rect rect_c_viewport = new Rect(rect_b_viewport.xMax+0.04f, 0f, 0.21f, height_viewport);
			Rect rect_d_viewport = new Rect(rect_c_viewport.xMax+0.04f, 0f, 0.21f, height_viewport);

			var proto_rects = new List<Rect>{ rect_a_viewport, rect_b_viewport, rect_c_viewport, rect_d_viewport };
			// Each rectangle is paired with its index, so hitAreas[i] gets slot i; a list with
			// fewer than four entries makes the indexer throw.
			proto_rects.Select((guide, i) => {
				var obj = new {guide, i};
				return obj;
			}).ToList().ForEach(obj => {
				SetPlane(hitAreas[obj.i], ToWorldVertices(obj.guide));
			});
		}

		/// <summary>
		/// 対戦時の文字チャット用当たり判定
		/// </summary>
		public static void LayoutChatHitArea(DisplayObject playerUI, GameObject hitArea)
		{
			Rectangle player_bounds = playerUI.getBounds(UniSWFUtils.StageRef);
			// viewport top: 1  bottom: 0
			float height_viewport = player_bounds.height * 0.7f / Screen.height;
			// viewport left: 0  right: 1
			// rect left-up
			// viewport rect: left-up: (0.75, BASE_HEIGHT), right-down: (X, BASE_HEIGHT+HEIGHT) 
			Rect rect_viewport = new Rect(0.75f, height_viewport, 0.25f, height_viewport*0.4f);
			SetPlane(hitArea, ToWorldVertices(rect_viewport));
		}

		/// <summary>
		/// rectの画面内での位置関係をベースに、その当たり判定を原点がx-z平面上の四角形として生成する
		/// ただしGameObjectを作っていないため、Display Object layer に最適化されたもの
		/// </summary>
		/// <returns>世界座標の頂点の配列</returns>
		static Vector3[] ToWorldVertices(Rect rect)
		{
			// 係数
			Camera cam = CameraWork.Camera ?? Camera.main;
			return Vertices(rect)
				.Select((v, i) => {
					// The depth passed is the camera's distance to the world origin, so all four
					// corners land on one plane facing the camera at that distance.
					return cam.ViewportToWorldPoint(new Vector3(v.x, v.y, Vector3.Distance(cam.transform.position, Vector3.zero)));
				})
				.ToArray()
			;
		}

		/// <summary>
		/// Meshを使って対象を面にします
		/// ここでいう面は、x-z平面上にある原点を中心とした四角形で、面の法線が上方向を指す
		/// ただし裏面にはMeshがないため触れない
		/// 
		/// 頂点(vertices)をソースの持つ頂点数を保ったままコピーしていますが（三角ポリゴン2つで立方体で1つの四角形を作っているので）
		/// </summary>
		/// <param name="plane">面にしたいGameObject</param>
		/// <param name="vertices_world">面を構成する4つ頂点を持った配列</param>
		static void SetPlane(GameObject plane, Vector3[] vertices_world)
		{
			if (plane == null) {
				Debug.LogError("plane is null"); return;
			}
			// コライダのカスタムメッシュを作る
			MeshCollider collider = plane.GetComponent<MeshCollider>();
			if (collider == null) {
				Debug.LogError("collider is null"); return;
			}
			Mesh mesh = plane.GetComponent<MeshFilter>().mesh;
			if (mesh == null) {
				Debug.LogError("mesh is null"); return;
			}
			// ソースの頂点属性を保つ（数だけは合わせておく）
			if (mesh.vertices.Length != vertices_world.Length) {
				Debug.LogError("vertices amount's not match"); return;
			}
			// なぜか逆向き（順逆で）に作られているっぽいのでスワップする
			Transform trans = plane.transform;
			// With the swap, mesh vertices 0 to 3 get the bottom-left, bottom-right, top-left and
			// top-right corners.
			mesh.vertices =
				mesh.vertices.Select((v, i) => {
					// インデックスの2と3を入れ替える
					if (i == 2) i = 3; else if (i == 3) i = 2;
					var world_v = vertices_world[i];
					// ローカル空間に変換して
					world_v = trans.InverseTransformPoint(world_v);
					v.x = world_v.x; v.y = world_v.y; v.z = world_v.z;
					return v;
				})
				.ToArray()
			;
			// The collider is given the rewritten mesh so touches follow the new shape.
			collider.sharedMesh = mesh;
		}

		static IEnumerable<Vector2> Vertices(Rect rect) { return new Iterator<Vector2>(_Vertices(rect)); }
		static IEnumerator<Vector2> _Vertices(Rect rect)
		{
			// In viewport terms, where y grows upward, the corners come out bottom-left,
			// bottom-right, top-right, then top-left.
			yield return new Vector2(rect.x, rect.y);
			yield return new Vector2(rect.xMax, rect.y);
			yield return new Vector2(rect.xMax, rect.yMax);
			yield return new Vector2(rect.x, rect.yMax);
		}
	}
}
