/*
 * Shows a row of skill status icons, each keyed by a unique skill instance id. Every public method
 * returns an IEnumerator that the caller must run, and ids that are unknown, already present or
 * filtered out get an empty routine. The dictionary changes as soon as a method is called, but the
 * display list and positions change only when the returned routine runs. AddIcon fades an icon in
 * with a flash particle, SetPrevent fades the icon's "avoid" overlay, and RemoveIcon fades the
 * icon out with smoke, then slides the remaining icons into consecutive slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using UniLinq;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class SkillIcon_Status : DisplayObjectContainer
	{
		private Dictionary<string, MovieClip> icons;

		public SkillIcon_Status ()
		{
			Clear();
		}

		public static SkillIcon_Status Create()
		{
			var statusIcon = new SkillIcon_Status ();
			statusIcon.name = "statusIcons";
			return statusIcon;
		}

		public void Clear()
		{
			removeAllChildren ();
			icons = new Dictionary<string, MovieClip> ();
		}

		public IEnumerator AddIcon(string skillID, string skillUqId)
		{
			if (icons.ContainsKey(skillUqId))
			{
				return Routine.Empty();
			}
			// Skill ids containing "lifetime_watcher" never get an icon.
			if (skillID.Contains("lifetime_watcher"))
			{
				return Routine.Empty();
			}

			// The frame label is the skill's group id plus "_s", so skills in one group share an
			// icon frame.
			skillID = SkillUtils.ToSkillGroupID(skillID);
			skillID += "_s";
            var icon = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_SKILL_ICON, "skillStatus" );
            icon.name = skillID;
			icon.gotoAndStop(skillID);
			icon.scaleY = icon.scaleX = 0.6f;
			icon.alpha = 0;

			// The id is registered before the routine runs, so a second AddIcon with the same id
			// is rejected even if the first routine has not started yet.
			icons.Add (skillUqId, icon);

			icon.x = GetX (numChildren);

			// The "avoid" overlay starts hidden and fully transparent, and only SetPrevent reveals
			// it.
			var avoidIcon = icon.getChildByName("avoid");
			avoidIcon.alpha = 0;
			avoidIcon.visible = false;

			return Routine2.Parallel (
				Routine2.Func (() => {
					// The slot is computed again because icons may have been added or removed
					// between the call and the routine running. numChildren is read before
					// addChild, so the new icon takes the next free slot.
					icon.x = GetX (numChildren);
					addChild (icon);
				}),
				Tween.Create (0f, 1f, 0.2f, 0, Utils.Easing.easeInOutExpo).OnUpdate (v => {
					icon.alpha = v;
				}).ToRoutine (),
				CreateLight (icon)
			);
		}

		private IEnumerator CreateLight(DisplayObject icon)
		{
			var igj = AssetBundleUtils.LoadBattleParticle( "EFFECT_ICON_FLASH" );
            while (igj.keepWaiting)
            {
                yield return null;
            }

            var igk = UnityUtils.CreateParticle( igj.GetAsset<GameObject>() );
            OverlayParticlesCamera.AddGameObject( igk, icon );
		}

		private IEnumerator CreateSmoke(DisplayObject icon)
		{
			var igo = AssetBundleUtils.LoadBattleParticle( "EFFECT_ICON_FADE" );
            while (igo.keepWaiting)
            {
                yield return null;
            }

            var igp = UnityUtils.CreateParticle( igo.GetAsset<GameObject>() );
            OverlayParticlesCamera.AddGameObject( igp, icon );
		}

		public IEnumerator FlashIcon(string skillUqId)
		{
			if(!icons.ContainsKey (skillUqId))
			{
				return Routine.Empty();
			}

			var icon = icons [skillUqId];
			return CreateLight (icon);
		}

		public IEnumerator SetPrevent(bool isPrevent, string skillUqId)
		{
			if (!icons.ContainsKey (skillUqId))
			{
				return Routine.Empty();
			}

			var icon      = icons [skillUqId];
			var avoidIcon = icon.getChildByName ("avoid");
			// The tween starts from the overlay's current alpha, so reversing mid-fade does not
			// jump.
			var targetAlpha = isPrevent ? 1f : 0f ;

			return Routine.Parallel (
				Routine.Tween (
					Tween.Create (avoidIcon.alpha, targetAlpha, 1f, 0, Utils.Easing.easeOutExpo)
						.OnStart(()=> {
						// The overlay becomes visible as the fade-in starts and is hidden only
						// after the fade-out ends. It is therefore never visible at zero alpha
						// after a completed fade-out.
						if (targetAlpha == 1) avoidIcon.visible = true;
					}).OnUpdate (v => {
						avoidIcon.alpha = v;
					}).OnComplete(() => {
						if (targetAlpha == 0f) avoidIcon.visible = false;
					})
				)
			);
		}

		public IEnumerator RemoveIcon(string skillUqId)
		{
			if (!icons.ContainsKey (skillUqId))
			{
				return Routine.Empty();
			}

			var icon = icons [skillUqId];
			icons.Remove (skillUqId);

			// This counter is shared by the lambdas below. ToArray builds every tween right away,
			// so the remaining icons get slots 0, 1, 2… in dictionary enumeration order.
			int index = 0;

			return Routine.Serial (
				Routine.Parallel (
					CreateSmoke(icon),
					Routine.Tween(
						Tween.Create (1f, 0f, 1f, 0, Utils.Easing.easeOutExpo).OnUpdate (v => {
							icon.alpha = v;
						}).OnComplete (() => {
							// The icon leaves the display list only when its fade-out has
							// finished.
							removeChild (icon);
						})
					)
				),
				Routine.Parallel (
					icons.Values.Where (icn => icn != icon).Select (icn => {
						var prevX = icn.x;
						return Routine.Tween (
							Tween.Create (prevX, (GetX (index++)), 0.4f, 0.3f, Utils.Easing.easeInOutExpo).OnUpdate (v => {
							icn.x = v;
							})
						);
					}).ToArray()
				)
			);
		}

		/// <summary>
		/// Returns the slot position in local coordinates: x = 5 + index × 120 × parent.scaleX ×
		/// 0.6 in global space. For example, index 2 with parent.scaleX 1 gives 149. The container
		/// needs a parent when this is called.
		/// </summary>
		private int GetX(int index)
		{
			var x = 5f;
			x += index * 120 * parent.scaleX * 0.6f;

			Vector2 pos = new Vector2(x, 0f);
			pos = globalToLocal(pos);

			return Mathf.RoundToInt(pos.x);
		}
	}
}
