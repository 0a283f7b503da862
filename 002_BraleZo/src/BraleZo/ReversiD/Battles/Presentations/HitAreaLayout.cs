using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.geom;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Presentations
{
	/// <summary>
	/// Fits touch meshes to viewport rectangles sized from the SWF status panels, with 0 to 1
	/// running bottom-left to top-right.
	/// </summary>
	public static class HitAreaLayout
	{
		/// <summary>
		/// メニューのヒットエリアをエネミーステータス表示を参照してセットする
		/// </summary>
		/// <param name="enemyUI">エネミーUI.</param>
		/// <param name="hitArea">Left towards by clockwise(左上、右上、右下、左下).</param>
		public static void LayoutMenuHitArea(DisplayObject enemyUI, GameObject hitArea)
		{
			var bounds = enemyUI.getBounds(UniSWFUtils.StageRef);
			// Panel height in pixels becomes a viewport fraction; a 300 px panel on a 1000 px
			// screen gives 0.21.
			var size = bounds.height * 0.7f / Screen.height;
			var guide = new Rect(0.8f, 1f-size, 0.2f, size);
			SetPlane(hitArea, ToWorldVertices(guide));
		}

		/// <summary>
		/// プレイヤー手札にあるピースのヒットエリアをプレイヤーステータス表示を参照してセットする
		/// </summary>
		/// <param name="playerUI">プレイヤーUI.</param>
		/// <param name="hitAreas">Left towards by clockwise(左上、右上、右下、左下).</param>
		public static void LayoutBackStagePieceHitArea(DisplayObject playerUI, List<GameObject> hitAreas)
		{
			var bounds = playerUI.getBounds(UniSWFUtils.StageRef);

			// In PvP the hand areas cover 70% of the panel height instead of 80%.
			var height = ApplicationSettings.IsGameModePvP ? 0.7f : 0.8f;
			var _size = bounds.height * height / Screen.height;

			// Four 0.21-wide slots with 0.04 gaps starting at 0.02 reach 0.98, so they fit the
			// screen width.
			var _hand1 = new Rect(0.02f, 0f,   0.21f, _size);
			var _hand2 = new Rect(_hand1.xMax + 0.04f, 0f,   0.21f, _size);
			var _hand3 = new Rect(_hand2.xMax + 0.04f, 0f,   0.21f, _size);
			var _hand4 = new Rect(_hand3.xMax + 0.04f, 0f,   0.21f, _size);

			var guides = new List<Rect>() { 
				_hand1, _hand2, _hand3, _hand4,
			};

			// hitAreas must hold at least four entries, or indexing throws.
			guides.Select((guide, i) => new { i, guide}).ToList().ForEach(obj =>
			{
				SetPlane(hitAreas[obj.i], ToWorldVertices(obj.guide));
			});
		}

		/// <summary>
		/// チャットエリアのヒットエリアをプレイヤーステータス表示を参照してセットする
		/// </summary>
		/// <param name="playerUI">プレイヤーUI.</param>
		/// <param name="hitArea">Left towards by clockwise(左上、右上、右下、左下).</param>
		public static void LayoutChatHitArea(DisplayObject playerUI, GameObject hitArea)
		{
			var bounds = playerUI.getBounds(UniSWFUtils.StageRef);
			var size = bounds.height * 0.7f / Screen.height;
			// The chat area sits just above the player panel height and is 40% of that height.
			var guide = new Rect(0.75f, size, 0.25f, size * 0.4f);
			SetPlane(hitArea, ToWorldVertices(guide));
		}

		// from left lower of screen they are left towards by clockwise 
		static Vector3[] ToWorldVertices(Rect rect)
		{
			var cam = CameraWork.Camera ?? Camera.main;
			// Each corner is placed at the camera's distance from the world origin, which puts the
			// plane through the origin's depth.
			return Vertices(rect)
				.Select((v, i) => cam.ViewportToWorldPoint(
					new Vector3(v.x, v.y, Vector3.Distance(cam.transform.position, new Vector3())))
				).ToArray();
		}

		// 'vertices_world' are left towards by clockwise from left lower of screen   
		static void SetPlane(GameObject plane, Vector3[] vertices_world)
		{
			if (plane == null) { Debug.LogError("plane is null"); return; }

			var collider = plane.GetComponent<MeshCollider>();
			if (collider == null) { Debug.LogError("collider is null"); return; }

			var mesh = plane.GetComponent<MeshFilter>().mesh;
			if (mesh == null) { Debug.LogError("mesh is null"); return; }

			// The plane mesh must have exactly four vertices, one for each rectangle corner.
			if (mesh.vertices.Length != vertices_world.Length) { Debug.LogError("vertices amount's not match"); return; }

			var trans = plane.transform;

			// set mesh vertices(vertices in mesh are toward clockwise from left lower of screen)
			mesh.vertices = mesh.vertices
				.Select((v, i) => {
					// The mesh stores the upper corners in the opposite order to Vertices, so
					// indices 2 and 3 are swapped.
					if (i == 2) { i = 3; }
					else if (i == 3) { i = 2; }
					var vltgv = vertices_world[i];
					vltgv = trans.InverseTransformPoint(vltgv);
					v.x = vltgv.x;
					v.y = vltgv.y;
					v.z = vltgv.z;
					return v;
				}).ToArray();

			// Reassigning sharedMesh makes the collider pick up the edited vertices.
			collider.sharedMesh = mesh;
		}

		//  left lower from screen, to right lower, to right upper, to left upper.
		static IEnumerable<Vector2> Vertices(Rect rect)
		{
			return new Iterator<Vector2>(_Vertices(rect));
		}
		
		static IEnumerator<Vector2> _Vertices(Rect rect)
		{
			yield return new Vector2(rect.x, rect.y);
			yield return new Vector2(rect.xMax, rect.y);
			yield return new Vector2(rect.xMax, rect.yMax);
			yield return new Vector2(rect.x, rect.yMax);
		}
	}
}
