/*
 * Builds the coroutines that animate a board piece: a drop-in appearance and a flip that lifts the
 * piece while turning its body half a turn. Each method returns an IEnumerator from the project's
 * tween helpers, so nothing moves until the caller runs it, and both write the piece's local
 * transform directly.
 */
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Battles.Presentations
{
	internal static class GamePieceBehaviour
	{
		public static readonly Vector3 PIECE_SCALE = new Vector3(1.66875f, 1.66875f, 1.66875f);
		/// <summary>
		/// The appearance starts at this larger scale and shrinks to PIECE_SCALE.
		/// </summary>
		public static readonly Vector3 PIECE_SCALE_FROM = new Vector3(2.7f, 2.7f, 2.7f);
		public static readonly float FLIP_HEIGHT = 2.4f;
		/// <summary>
		/// OUTWARD_TIME plus HOMEWARD_TIME equals FLIP_ROT_TIME (0.15 + 0.15 = 0.3), so the lift
		/// and the turn end together.
		/// </summary>
		public static readonly float OUTWARD_TIME = 0.15f;
		public static readonly float HOMEWARD_TIME = 0.15f;
		public static readonly float FLIP_ROT_TIME = 0.3f;

		internal static IEnumerator AppearPieceAnimationTask(GamePiece piece)
		{
			var loc_from = Vector3.zero;
			var loc_to = Vector3.zero;
			var scale_from = PIECE_SCALE_FROM;
			var scale_to = PIECE_SCALE;

			return Tween.Create(0f, 1f, 0.2f, 0f, Easing.easeInQuad)
				.OnStart(() =>
				{
					piece.gameObject.SetActive(true);
					// The resting position is read when the tween starts, not when the routine is
					// built, so it is wherever the piece sits at that moment; the drop then starts
					// 1.5 units above it.
					loc_to = piece.gameObject.transform.localPosition;
					loc_from = loc_to + new Vector3(0f, 1.5f, 0f);
					piece.gameObject.transform.localPosition = loc_from;
				})
				.OnUpdate(v =>
				{
					// 回転
					piece.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(-30 * (1f-v), 0f, 0f)); // -30→0

					// 移動
					piece.gameObject.transform.localPosition = loc_from.Vector3Lerp(loc_to, v);

					// スケール
					piece.gameObject.transform.localScale = scale_from.Vector3Lerp(scale_to, v);
				
					// ピースのサムネイルを表示
					if (piece.Thumb != null)
					{
						piece.Thumb.Sync(false);
					}
				})
				.OnComplete(() =>
				{
					// 設定を最終値に合わせる
					piece.gameObject.transform.localRotation = Quaternion.identity;
					piece.gameObject.transform.localPosition = loc_to;
					piece.gameObject.transform.localScale = scale_to;

					// スキルアイコンを表示
					piece.ActivateSkillIcon();

					// ピースのサムネイルを表示
					if (piece.Thumb != null)
					{
						piece.Thumb.Sync(false);
					}
				})
				.ToRoutine();
		}

		internal static IEnumerator Flip(GamePiece piece)
		{
			// piece.transform.position.yが‐1に下がってしまう箇所あるので下3行ローカルで動かし方を変えています
			var p = piece.transform.localPosition;

			var a = piece.Body.transform.localRotation.eulerAngles.z;
			// eulerAngles.z lies in 0–360, so for example a = 180 turns to b = 0.
			var b = a - 180;

			var c = GamePiece.PositionY;
			var d = c + FLIP_HEIGHT;

			var rvec = Vector3.zero;

			return Routine2.Parallel(
				Routine.Serial(
					Tween.Create(c, d, OUTWARD_TIME, 0f, Easing.easeOutQuad)
						.OnStart(() => {
							piece.Piece_flare.GetComponent<Renderer>().enabled = false;
						})
						.OnUpdate(v =>
						{
							p.y = v;
							piece.transform.localPosition = p;
						})
						.ToRoutine(),
					Tween.Create(d, c, HOMEWARD_TIME, 0f, Easing.easeInQuad)
						.OnUpdate(v =>
						{
							p.y = v;
							piece.transform.localPosition = p;
						})
						.OnComplete(() => {
							piece.Piece_flare.GetComponent<Renderer>().enabled = true;
						})
						.ToRoutine()
				),
				Tween.Create(a, b, FLIP_ROT_TIME, 0f, Easing.easeInQuad)
					.OnUpdate(z =>
					{
						// rvec keeps x and y at zero, so the body's other rotation axes are set to
						// zero during the turn.
						rvec.z = z;
						piece.Body.transform.localRotation = Quaternion.Euler(rvec);
					})
					.ToRoutine()
			);
		}
	}
}
