//
// GamePieceBehaviour.cs
//
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Data;
using BraleZo.ReversiD.Domains;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
	/// <summary>
	/// ゲームのオセロコマ共用のビヘイビアをまとめます
	/// ビヘイビア（状態に直接関わるコルーチン）は、メソッドで提供するようにする
	/// </summary>
	static class GamePieceBehaviour
	{
		public static readonly Vector3 PIECE_SCALE = new Vector3(1.66875f, 1.66875f, 1.66875f);
		public static readonly Vector3 PIECE_SCALE_FROM = new Vector3(2.7f, 2.7f, 2.7f);
		public static readonly float FLIP_HEIGHT = 2.4f;
		public static readonly float OUTWARD_TIME = 0.15f;
		public static readonly float HOMEWARD_TIME = 0.15f;
		public static readonly float FLIP_ROT_TIME = 0.3f;

		/// <summary>
		/// Drops the piece from 1.5 units above its resting spot while shrinking from
		/// PIECE_SCALE_FROM to PIECE_SCALE and untilting from -30 degrees, over 0.2 seconds.
		/// </summary>
		internal static IEnumerator AppearPieceAnimationTask(GamePiece piece)
		{
			Vector3 loc_from = Vector3.zero, 
			loc_to = Vector3.zero,
			scale_from = PIECE_SCALE_FROM,
			scale_to = PIECE_SCALE;
			return
			Tween
			.Create(0f, 1f, 0.2f, 0f, Easing.easeInQuad)
			.OnStart(() => {
				piece.gameObject.SetActive(true);
				piece.ActivateSkillIcon();
				// The resting position is read in OnStart, not when the routine is built, so it
				// uses wherever the piece sits when the animation actually begins.
				loc_to = piece.transform.localPosition;
				loc_from = loc_to + new Vector3(0, 1.5f, 0);
				piece.transform.localPosition = loc_from;
			})
			.OnUpdate((v) => {
				piece.transform.localRotation = Quaternion.Euler(new Vector3(-30f * (1f-v), 0f, 0f));
				piece.transform.localPosition = MathUtils.Vector3Lerp(loc_from, loc_to, v);
				piece.transform.localScale = MathUtils.Vector3Lerp(scale_from, scale_to, v);
				if (piece.Thumb != null) piece.Thumb.Sync(false);
			})
			.OnComplete(() => {
				// Snaps to exact final values so the piece ends level and at rest even if the last
				// eased update fell short of 1.
				piece.transform.localRotation = Quaternion.identity;
				piece.transform.localPosition = loc_to;
				piece.transform.localScale = scale_to;
				if (piece.Thumb != null)
					piece.Thumb.Sync(false);
			})
			.ToRoutine();
		}

		/// <summary>
		/// The body turns half a turn in FLIP_ROT_TIME (0.3s) while the piece rises and falls in
		/// OUTWARD_TIME plus HOMEWARD_TIME (0.15s + 0.15s), so the arc and the flip end together.
		/// </summary>
		internal static IEnumerator Flip(GamePiece piece)
		{
			Vector3 p = piece.transform.localPosition;
			var from_z = piece.Body.transform.localRotation.eulerAngles.z;
			// Rotates relative to the current angle, so each flip adds another -180 degrees, e.g.
			// 0 to -180, then 180 to 0.
			var to_z = from_z-180f;
			var low_y = GamePiece.PositionY;
			var high_y = low_y+FLIP_HEIGHT;
			Vector3 rvec = Vector3.zero;

			return
			Routine2.Parallel(
				Routine.Serial(
					Tween
					.Create(low_y, high_y, OUTWARD_TIME, 0f, Easing.easeOutQuad)
					.OnStart(() => {
						// The flare is hidden during the arc and shown again only when the piece
						// lands back at low_y.
						piece.Piece_flare.GetComponent<Renderer>().enabled = false;
					})
					.OnUpdate((v) => {
						p.y = v;
						piece.transform.localPosition = p;
					})
					.ToRoutine(),
					Tween
					.Create(high_y,low_y, HOMEWARD_TIME, 0f, Easing.easeInQuad)
					.OnUpdate((v) => {
						p.y = v;
						piece.transform.localPosition = p;
					})
					.OnComplete(() => {
						piece.Piece_flare.GetComponent<Renderer>().enabled = true;
					})
					.ToRoutine()
				),
				Tween
				.Create(from_z, to_z, FLIP_ROT_TIME, 0f, Easing.easeInQuad)
				.OnUpdate((z) => {
					rvec.z = z;
					piece.Body.transform.localRotation = Quaternion.Euler(rvec);
				})
				.ToRoutine()
			);
		}

	}
}
