/*
 * A count-based damage display whose per-piece particle is one fixed asset, attached to each piece
 * with a five-second LifeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
	public class SkillDisplay_Corp : SkillDisplay_DMGByCount{
		public SkillDisplay_Corp(GameObject cell, string skillID, float value, HpBar dest, List<Transform> pieces, Rect? range=null)
			:base(cell, skillID, value, dest, pieces, range)
		{
			HasOnBoardEffect = true;
		}

		protected override IEnumerator ShowParticle(Transform t)
		{
			// Unlike the flip display, the particle does not depend on the skill id; the loop
			// waits for the bundle load to finish before the asset is read.
			var op = AssetBundleUtils.LoadBattleSkillParticle ("B_HL1");
			while (op.keepWaiting) {
				yield return null;
			}
			var particle = op.GetAsset<GameObject> ();
			var gObj = GameObject.Instantiate (particle) as GameObject;
			gObj.tag = Common.Tags.BOARD_PARTICLE.ToString ();
			var gtrans = gObj.transform;
			gtrans.parent = t;
			gtrans.localPosition = Vector3.zero;
			gtrans.localRotation = Quaternion.identity;
			gtrans.localScale = Vector3.one;
			gObj.AddComponent<LifeTime>().Time = 5.0f;
		}
	}
}
