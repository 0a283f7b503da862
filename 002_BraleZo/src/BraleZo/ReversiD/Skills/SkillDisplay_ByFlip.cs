/*
 * Shows a skill's effect on each flipped piece in turn, as a particle plus a bonus expression, and
 * starts a caller-supplied routine near the end of the sequence. Each particle asset is loaded
 * from a bundle, attached to its piece and given a five-second LifeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using UniLinq;
using Views = BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Skills
{
	public class SkillDisplay_ByFlip : SkillDisplay
	{
		public List<Transform> TargetLocations { get; private set; }
		public SkillDisplay_ByFlip(GameObject cell, string skillID, float value, HpBar dest, List<Transform> pieces, Rect? range=null)
			:base(cell, skillID, value, dest, true, range)
		{
			TargetLocations = pieces;
			HasOnBoardEffect = true;
		}

		public override IEnumerator FxOnBoard(IEnumerator callback)
		{
			int i = 0;
			int c = TargetLocations.Count;
			// The captured counter i rises as ToArray enumerates the Select, so with three targets
			// the routines start after 0, 0.1 and 0.2 seconds; only the last one also schedules
			// the callback, 0.1 seconds after it starts and in parallel with its effects.
			return (c != 1) ? Routine.Parallel(
										TargetLocations.Select((t, j) => {
											var itr = Routine2.Parallel(		//以下を同時に行う。
											                    ShowParticle(t),    //SKill演出
											                    GetExpression(ExpressionType.BONUS).Increment(true)				//表情演出
										                        );
											return Routine
										                   .Then(					//n秒後に
														        i++ * 0.1f,
														        j != c - 1 ?
														        itr: //halfway
										                        Routine2.Parallel(		//以下を同時に行う。
											                    	itr,			//v Skill演出を行う。
											                    	Routine2.Then( 0.1f, callback)		//Skill演出後、 callback を0.1秒後に行う。
								                        ));
										}).ToArray())
			: Routine.Empty();
		}

		IEnumerator ShowParticle(Transform t)
		{
			// Skills whose id contains "DMG" get one particle and all other skills get the other.
			string _particleName = (_skillID.Contains ("DMG")) ? "B_DMG2" : "B_HL2";
			var op = AssetBundleUtils.LoadBattleSkillParticle (_particleName);
			while (op.keepWaiting) {
				yield return null;
			}
			
			var particle = op.GetAsset<GameObject> ();
			var gObj = GameObject.Instantiate (particle) as GameObject;
			gObj.tag = Common.Tags.BOARD_PARTICLE.ToString ();
			var gtrans = gObj.transform;
			// Parenting to the piece and resetting the local transform makes the particle sit on
			// the piece and follow it.
			gtrans.parent = t;
			gtrans.localPosition = Vector3.zero;
			gtrans.localRotation = Quaternion.identity;
			gtrans.localScale = Vector3.one;
			
			gObj.AddComponent<LifeTime>().Time = 5.0f;
		}
	}
}
