/*
 * Shows a floating negative damage number by an HP bar on the overlay layer, shakes it, fades it
 * out and then destroys it. Create is the entry point: it builds the instance, runs Show and Hide
 * in parallel, and then calls Destroy. The constructor also re-adds every overlay display named
 * actualDisp in ascending x order.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
	public class ActualDNGDisplay
	{
		BitmapFontDisplay actualDisp;
		float initX;
		float initY;

		public ActualDNGDisplay(Vector2 loc, HpBar hpbar, int dmg, PlayerType type)
		{
            actualDisp = BitmapFontDisplay.Create(LinkageSWF.BATTLE_HP_BAR, NumberStyle.RED126, Align.CENTER, 0.8f);
			actualDisp.Size = 84;
			// Negated, so a damage of 120 displays as -120.
			actualDisp.Num = -dmg;

			actualDisp.x = loc.x;
			actualDisp.name = "actualDisp";

			// The y used is hpbar.y + 15 for non-player bars and hpbar.y - 60 for the player's
			// bar, in the bar's parent space. It is converted to global coordinates next.
			float bottomEndPositionY = type != PlayerType.PLAYER ? hpbar.y + 15 : hpbar.y - 60;

			Vector2 wPosition = hpbar.parent.localToGlobal(new Vector2(0, bottomEndPositionY));
			actualDisp.y = wPosition.y;

			var childrenDisplays = UniSWFUtils
				.getAllChildren<DisplayObject>(UniSWFUtils.GetLayer(Layer.OVERLAY))
				.Where(disp => disp.name == "actualDisp")
				.ToList();
			childrenDisplays.Add(actualDisp);

			// Sorted by x, then each display is removed and re-added in that order, so displays
			// further right end up added later on the overlay.
			childrenDisplays.Sort((a, b) =>
			{
				if (a.x == b.x) return 0;
				return a.x > b.x ? 1 : -1;
			});

			childrenDisplays.ForEach(disp =>
			{
				UniSWFUtils.RemoveFromDisplayList(disp);
				UniSWFUtils.AddToDisplayList(disp, layer: Layer.OVERLAY); //上の方に持ってくる
            });

			// The start position is recorded after clamping, so the shake centres on the on-screen
			// point.
			UniSWFUtils.ForceInStageRect(actualDisp);

			initX = actualDisp.x;
			initY = actualDisp.y;
		}

		public static void Create(Vector2 loc, HpBar hpbar, int dmg, PlayerType type)
		{
			var argInstance = new ActualDNGDisplay(loc, hpbar, dmg, type);
			UnityUtils.StartCoroutine(Routine2.Serial(Routine2.Parallel(argInstance.Show(), argInstance.Hide()), Routine2.Func(argInstance.Destroy)));
		}

		IEnumerator Show()
		{
			float t = 0;
			var strength = 2f;

			// strength falls 0.05 a frame from 2, so the shake lasts about 40 frames. It stops
			// early if Destroy has cleared actualDisp.
			while (strength > 0 && actualDisp != null)
			{
				// t moves about a quarter turn each frame, cycling the offset through roughly four
				// positions. The added strength keeps x at or right of initX.
				actualDisp.x = initX + Mathf.Cos(t) * (strength) + strength;
				actualDisp.y = initY + Mathf.Cos(t + 0.2f) * (strength);
				strength -= 0.05f;
				t += 1.57f;
				yield return null;
			}
		}

		IEnumerator Hide()
		{
			return Tween
                .Create(1f, 0f, 0.4f, 0.7f, Easing.easeInOutExpo)
                .OnUpdate((v) => actualDisp.alpha = v)
                .ToRoutine();
        }

		void Destroy()
		{
            actualDisp.Destroy();
			actualDisp = null;
		}
	}
}
