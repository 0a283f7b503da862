/*
 * Shows skill damage once per piece hit. Each location gets a particle and a one-step increase of
 * the bonus number, the steps start 0.1 seconds apart, and the callback follows the last one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

using UnityEngine;


namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// スキルにより発生するダメージ表示 ダメージは回数分だけ表示する
    /// </summary>
    public class SkillDisplay_DMGByCount : SkillDisplay
	{
		public SkillDisplay_DMGByCount(GameObject cell, string skillID, float value, HpBar dest, List<Transform> pieces, Rect? range = null)
			: base(cell, skillID, value, dest, true, range)
        {
			Locations = pieces;
			// Tells callers that this display has an on-board effect to play.
			HasOnBoardEffect = true;
        }

		// property ;

		public List<Transform> Locations { get; private set; }

		// override ;

		public override IEnumerator FxOnBoard(IEnumerator callback)
		{
			// The bonus expression is added before GetExpression reads it inside the per-location
			// routines.
			AddExpression(ExpressionType.BONUS);

			float i = 0;
			int c = Locations.Count;

			// With one location, nothing is shown and the callback is not run. With three, the
			// steps start at 0, 0.1 and 0.2 seconds, and the callback runs 0.1 seconds after the
			// last step starts. The counter i advances as ToArray enumerates the locations in
			// order.
			return c == 1
				? Routine.Empty()
				: Routine.Parallel((Locations.Select((t, j) =>
					{
						IEnumerator e = Routine2.Parallel(
							ShowParticle(t),
							GetExpression(ExpressionType.BONUS).Increment(true)
						);
						return Routine.Then(i++ * 0.1f,
							j != c - 1
								? e
								: Routine2.Parallel(
									e,
									Routine2.Then(0.1f,
										callback
									)
								));
					}
				)).ToArray());
		}

		// method ;

        /// <summary>
        /// ボードにパーティクル表示
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        protected virtual IEnumerator ShowParticle(Transform t)
        {
			// Waits for the asset bundle load to finish before instantiating.
			var op = AssetBundleUtils.LoadBattleSkillParticle("B_DMG1");

			while(op.keepWaiting)
			{
				yield return null;
			}

			var obj = Object.Instantiate(op.GetAsset<GameObject>());
			// Parented to the piece with an identity local transform, so the particle sits exactly
			// on the piece. LifeTime is set to 5 seconds.
			obj.transform.parent = t;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;

			obj.tag = Tags.BOARD_PARTICLE.ToString();

			LifeTime lt = obj.AddComponent<LifeTime>();
			lt.Time = 5.0f;
        }
    }
}
