/*
 * Post-battle EXP panel: it shows a yellow and a red fill bar, the rank, the EXP left to the next
 * rank and the EXP gained. Build must run before ExpTask, because UpdateBar uses the number
 * displays that Build creates. ExpTask moves the EXP from its before value to its after value a
 * little each frame and keeps a particle emitter at the bar's tip. A tap on a full-screen overlay
 * skips to the end, and the task can then wait for one more tap. Hide shrinks the panel away and
 * removes it.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Views
{

	public class ExpView : pumpkin.display.DisplayObjectContainer
	{
		protected MovieClip exp_bar;
		protected MovieClip exp_redbar;
		protected MovieClip exp_bluebar;
		protected MovieClip rank;
		protected MovieClip remain;
		protected BitmapFontDisplay expDisp;
		protected BitmapFontDisplay rankDisp;
		protected BitmapFontDisplay remainDisp;
		protected DisplayObjectContainer rankDispContainer;

		public ExpView(MovieClip asset)
		{
			// The asset's authored position moves to this container and the asset sits at the
			// origin, so the scaling in Hide pivots on that point.
			Vector2 v = new Vector2(asset.x, asset.y);

			asset.x = 0f;
			asset.y = 0f;

			addChild(asset);

			x = v.x;
			y = v.y;

			asset.mouseEnabled = asset.mouseChildrenEnabled = false;

			exp_bar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("yellow");
			// Each bar's scaleX is its fill fraction from 0 to 1, so the bars start empty.
			exp_bar.scaleX = 0f;

			exp_redbar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("red");
			exp_redbar.scaleX = 0f;

			exp_bluebar = asset.getChildByName<MovieClip>("bar").getChildByName<MovieClip>("blue");
			exp_bluebar.scaleX = 0f;

			rank = asset.getChildByName<MovieClip>("rank");
			remain = asset.getChildByName<MovieClip>("remain");

			remain.visible = false;
		}

		public virtual IEnumerator Build()
		{
			DisplayObjectContainer expDispContainer = new DisplayObjectContainer();

			// Net offset is 0: the container sits 42 below, so the scale pulse in UpdateBar pivots
			// there.
			expDispContainer.y = -135;

			expDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.CENTER, 1f);
			expDisp.Size = 135f;
			expDisp.Num = 0;

			rankDispContainer = new DisplayObjectContainer();

			rankDispContainer.y = 42;

			rankDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 0.9f);
			rankDisp.Size = 85f;
			rankDisp.Num = 1;
			rankDisp.y = -rankDispContainer.y;
			rankDispContainer.addChild(rankDisp);

			remainDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT, 0.9f);
			remainDisp.Size = 85f;
			remainDisp.Num = 0;
			// Right-aligns the number so its right edge sits at x = 430; UpdateBar repeats this
			// whenever the number changes.
			remain.x = 430 - remainDisp.width;
			remain.visible = true;

			expDispContainer.addChild(expDisp);
			rank.addChild(rankDispContainer);
			remain.addChild(remainDisp);
			addChild(expDispContainer);

			yield return null;
		}

		public IEnumerator Hide()
		{
			float scale = scaleX;

			return Tween.Create(scale, 0f, 0.4f, 0f, Easing.easeInBack)
			.OnUpdate((v) => { scaleX = scaleY = v; } )
			.OnComplete(() => this.RemoveFromDisplayList())
			.ToRoutine();
		}

		public IEnumerator ExpTask (RankUpInfo rankup, bool reqWaitTap = true)
		{
			// The first tap on the overlay sets this flag, which ends the fill loop early.
			bool clicked = false;

			MovieClip moviebase = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");

			moviebase.mouseChildrenEnabled = false;
			moviebase.name = "expHit";
			moviebase.width = (float)Screen.width;
			moviebase.height = (float)Screen.height;

			UniSWFUtils.StageRef.addChild(moviebase);
			moviebase.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
				// The listener removes itself, so only one tap is counted.
				moviebase.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				clicked = true;
			});

			AssetBundleLoadAssetOperation loader = AssetBundleUtils.LoadBattleParticle("ExpStar", true);
			while(loader.keepWaiting) yield return null;

			GameObject go = UnityUtils.CreateParticle(loader.GetAsset<GameObject>(), 16);
			OverlayParticlesCamera.AddGameObject(go, GetBarPos());

			OverlayParticlesCamera.SetGoLocation(go, GetBarPos());

			ParticleSystem system = go.GetComponent<ParticleSystem>();
			ParticleSystem.EmissionModule emission = system.emission;
			// Emission starts off; UpdateBar turns it on only on frames when the emitter barely
			// moves.
			emission.enabled = false;

			ExpTable table = new ExpTable(rankup);

			int destRank = rankup.Rank_After;

			int curExp = rankup.EXP_Before;
			int destExp = rankup.EXP_After;
			int aquiredExp = destExp - curExp;

			Debug.Log(string.Format("[Battle]\nRANK: {0} -> {1} <<maxRank>>{2}\nEXP: {3} -> {4} <<aquired>>{5}\n"
										,rankup.Rank_Before , destRank, rankup.MaxRank
										,rankup.EXP_Before, rankup.EXP_After, aquiredExp));

			int lowerExp = 0;
			int upperExp = 0;

			// At max rank the span of the previous rank is used instead of the span of destRank
			// itself.
			if(destRank == rankup.MaxRank)
			{
				Debug.Log("[Battle] rank will be max.");

				lowerExp = table.RankToNextExp(destRank - 2);
				upperExp = table.RankToNextExp(destRank - 1);
			}
			else
			{
				lowerExp = table.RankToNextExp(destRank - 1);
				upperExp = table.RankToNextExp(destRank);
			}

			// Final fill within that span: lower 100, upper 300 and destExp 250 give (250-100)/200
			// = 0.75.
			float per_curExp_div_destExp = (float)(destExp - lowerExp) / (float)(upperExp - lowerExp);

			float per_curExp_div_aquired = 0;
			float curve = 0f;

			while(curExp < destExp && !clicked)
			{
				// Looks up the rank and the EXP span for the current value on each frame, so the
				// bars reset when a rank boundary is passed.
				int current = table.ExpToRank(curExp);
				int lower = table.RankToNextExp(current - 1);
				int upper = table.RankToNextExp(current);
				int currentNext = curExp - lower;

				int currentExpLen = upper - lower;

				float per_curExp_div_curExpLen = (float)currentNext / (float)currentExpLen;
				int left = upper - curExp;
				per_curExp_div_aquired = (float)(curExp - rankup.EXP_Before) / (float)aquiredExp;

				// The yellow bar gets the fill within the current rank. The red bar stays full
				// below destRank and shows the final fill once destRank is reached.
				UpdateBar(aquiredExp, per_curExp_div_curExpLen, per_curExp_div_aquired,
							current != destRank ? 1f : per_curExp_div_destExp, left, current, system);

				//EXP量による可変時間にするので
				float vLen = aquiredExp * 0.03f;
				// The minimum step is at least 1. The sine term is smallest at the start and end
				// of the gain and largest in the middle. With a gain of 1000, vLen is 30 and o is
				// 3, so steps run from 3 up to 30.
				float o = Mathf.Max(1, vLen * 0.1f);

                float f = Mathf.Sin(Mathf.PI * per_curExp_div_aquired) * vLen + o;
				curve = Mathf.Clamp(f, o, vLen);

				int tO = curExp;
				curExp = Mathf.RoundToInt(curExp + curve);

				// For small gains the step can round away to nothing. With a gain of 10 the step
				// is clamped to 0.3, so forcing +1 keeps the loop moving.
				if(tO == curExp)
				{
					curExp += 1;
				}

				yield return null;
			}

			// Sets the exact end state, whether the loop finished or was skipped by a tap.
			UpdateBar(aquiredExp, per_curExp_div_destExp, 1, per_curExp_div_destExp, upperExp - destExp, destRank, system);

			// NEXTボタンによるイベントの削除を行う
			moviebase.removeAllEventListeners(MouseEvent.MOUSE_DOWN);

			if(!reqWaitTap)
			{
				moviebase.RemoveFromDisplayList();
			}
			else
			{
				// Stays true until the next tap removes the overlay, which ends the wait.
				bool nextClicked = true;

				moviebase.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
					moviebase.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
					moviebase.RemoveFromDisplayList();
					nextClicked = false;
				});

				while(nextClicked) yield return null;
			}
		}

		private void UpdateBar(int aquiredExp, float per_curExp_div_destExp, float per_curExp_div_aquired, float per_curExp_div_len, int left, int currentRank, ParticleSystem p)
		{
			ParticleSystem.EmissionModule emission = p.emission;

			exp_bar.scaleX = per_curExp_div_destExp;
			exp_redbar.scaleX = per_curExp_div_len;

			// A rank change pulses the rank digits from scale 3 down to 1 and stops emission for
			// that frame.
			if(rankDisp.Num != currentRank)
			{
				rankDisp.Num = currentRank;
				Tween.Create(3, 1, 0.2f, 0, Easing.easeOutExpo).OnUpdate(s => rankDispContainer.scaleX = rankDispContainer.scaleY = s).Play();
				emission.enabled = false;
			}

			Vector3 v = p.transform.position;
			OverlayParticlesCamera.SetGoLocation(p.gameObject, GetBarPos());
			// Emission runs only when the bar's tip moved less than 0.5 units, so a jump such as
			// the bar resetting after a rank-up emits nothing.
			emission.enabled = Vector3.Distance(v, p.transform.position) < 0.5f;

			if(remainDisp.Num != left)
			{
				remainDisp.Num = left;
				remain.x = 430 - remainDisp.width;
			}

			// The gained-EXP number equals the total gain times the fraction shown so far.
			this.expDisp.Num = Mathf.RoundToInt(aquiredExp * per_curExp_div_aquired);
		}

		protected Vector2 GetBarPos()
		{
			// The yellow bar's right edge, converted to global coordinates through its parent.
			return exp_bar.parent.localToGlobal(new Vector2(exp_bar.x + exp_bar.width, exp_bar.y));
		}
	}
}
