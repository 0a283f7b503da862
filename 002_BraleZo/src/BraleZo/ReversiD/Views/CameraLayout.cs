/*
 * Adjusts the camera's local position so registered layout elements whose projected vertices sit
 * below a screen-y threshold are brought into view. Each Update, ExistsOutsideViewPort stores the
 * first such vertex in p, which Update then reads to add a z step to the velocity vec. When no
 * target requests layout, vec instead pulls the position toward the origin, and vec is damped
 * every frame before being applied.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Views
{
	public class CameraLayout : MonoBehaviour
	{
		// カーソル付近にモデルが移動してきたら、一番近いモデルに合わせられるように
		// カメラを移動させるためのスクリプト

		private List<ILayoutElement> targets;

		void Awake()
		{
			targets = new List<ILayoutElement>();
			// scale 補正
			var ratio = Screen.width / 1024.0F;
			// The threshold scales with screen width against 1024, so a screen 2048 wide gives
			// 440.
			threshold_zoom *= ratio;
			vec = Vector3.zero;
		}

		Vector3 vec = Vector3.zero;
		Vector3 trans;
		Camera cam;

		float threshold_zoom = 220F;

		void Start()
		{
			cam = CameraWork.Camera;
		}

		void Update()
		{
			// 各登録したレイアウトオブジェクトを監視して
			// カメラのトランスフォームを調整する

			// null
			if (targets == null) return;
			// 無し
			if (targets.Count == 0) return;
			// カメラが無い
			if (cam == null) return;
			// 起動していない
			if (!cam.enabled) return;

			var exists = ExistsReqLayoutAndOutsideViewPort();
			var noLayout = !exists && IsNoReqLayout();

			var pos = cam.transform.localPosition;

			if (exists)
			{
				// 変数の初期化
				var vertice = p.Value;
				var y = vertice.y;

				if (vec == Vector3.zero)
				{
					// 初期時は奥に引く
					cam.transform.localPosition = pos + Vector3.forward;
					// diff is only measured while vec is zero and is kept in a field between
					// frames, serving as the change in screen y per unit of forward step.
					diff = UnityUtils.WorldToScreen(p.Key).y - y;
				}
				if (diff == 0F) return;

				// 画面のとりうる領域の画素上限に設定したい値
				var dest = threshold_zoom - y;

				// zoomで引くべき量を求める
				var n = dest / diff;
				if (float.IsInfinity(n))
				{
					UnityEngine.Debug.LogError(string.Format("CameraLayoutにてゼロ除算が発生 dest -> {0}\n diff -> {1} = {2} - {3}",
												dest, diff, UnityUtils.WorldToScreen(p.Key).y, y));
					n = 0F;
				}

				// カメラのトランスフォームを設定
				trans.z = n;
				vec += trans;
			}
			else if (noLayout)
			{
				vec += -pos * 0.1F;
			}

			// vec keeps 70 percent each frame, so a z of 5 becomes 3.5 when there is no new input.
			vec *= 0.7F;
			cam.transform.localPosition = pos + vec;
		}

		public void Register(ILayoutElement layoutObj)
		{
			if (targets == null) return;
			targets.Add(layoutObj);
		}

		public void UnRegister(ILayoutElement layoutObj)
		{
			if (targets == null) return;
			if (targets.Contains(layoutObj)) targets.Remove(layoutObj);
		}

		bool ExistsReqLayoutAndOutsideViewPort()
		{
			for (int i = 0, counti = targets.Count; i < counti; i++)
			{
				var target = targets[i];

				if (target.ReqLayout && ExistsOutsideViewPort(target.Vertices3DTo2D))
				{
					return true;
				}
			}

			return false;
		}

		KeyValuePair<Vector3, Vector2> p;
		float diff;
		bool ExistsOutsideViewPort(Dictionary<Vector3, Vector2> dic)
		{
			foreach (var item in dic)
			{
				var exists = item.Value.y < threshold_zoom;
				if (exists)
				{
					p = item;
					return true;
				}
			}
			return false;
		}
		
		bool IsNoReqLayout()
		{
			for (int i = 0; i < targets.Count; i++)
			{
				var target = targets[i];
				if (target.ReqLayout) return false;
			}
			return true;
		}
	}
}
