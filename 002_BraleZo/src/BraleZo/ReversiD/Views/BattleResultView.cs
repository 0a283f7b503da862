/*
 * Builds and plays the end-of-battle presentation: a darkening strip, a particle burst, win/lose
 * reactions from the two battle UIs and the board pieces, and a result caption that animates in
 * and then slides away. The constructor composes all of these into the parallel routine stored in
 * Show, and the caller must run it. Because ShowTypo, HideTypo and PieceEffects are plain methods
 * rather than iterators, they execute while the constructor builds the routine. This creates the
 * caption clip and snapshots the board's pieces up front. The caption appears after 0.5 s, is
 * hidden 2.5 s later, and Destroy then removes both clips.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
	public class BattleResultView
	{
		public BattleResultView(BattleResult result, Region winRegion, IBattleUI winUI, IBattleUI loseUI)
		{
			var isWin = result == BattleResult.WIN || result == BattleResult.CLEAR;

			dark = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_UI, "dark");
			// Scale maps a 1024-unit design width to the screen. For a 2048×1536 screen the scale
			// is 2, y = 382, the design height is 768, and the strip height is (768 − 546) × 2 =
			// 444.
			dark.scaleX = Screen.width / 1024f;
			dark.y = 191 * dark.scaleX;

			var height = 1 / dark.scaleX * Screen.height;
			dark.height = (height - (2 * 273)) * dark.scaleX;
			// Starts invisible; ShowDark fades it in only on a win.
			dark.alpha = 0;

			dark.AddToDisplayList(false, Layer.BACKGROUND);

			// Argument order matters: ShowTypo must be evaluated before HideTypo, because it
			// assigns Typo and HideTypo reads Typo immediately.
			this.Show = Routine2.Parallel(
				ShowDark(dark, isWin),
				ShowParticle(result),
				PieceEffects (winRegion, winUI, loseUI, isWin),
				Routine2.Func (() => {
					ClockView.HideAll();
				}),
				Routine2.Then (0.5f,
					ShowTypo (result),
                    Routine2.Then(2.5f,
                        HideTypo (result),
						Routine2.Func (() => {
							Destroy ();
						})
					)
				)
			);
		}
		
		public static BattleResultView Create(BattleResult result, Region winRegion, IBattleUI winUI, IBattleUI loseUI)
		{
			return new BattleResultView (result, winRegion, winUI, loseUI);
		}

		public IEnumerator Show { get; private set; }

		IEnumerator ShowParticle(BattleResult result)
		{
			if(result == BattleResult.WIN || result == BattleResult.CLEAR)
			{
				GameObject particle = null;

				// WIN always uses the "Win" prefab, and so does CLEAR in first-play or PvP mode;
				// any other CLEAR uses "Clear". Non-winning results yield nothing.
				if(result == BattleResult.WIN || ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModePvP)
				{
					AssetBundleLoadAssetOperation particlePrefab = AssetBundleUtils.LoadBattleParticle("Win");
					while(particlePrefab.keepWaiting) yield return null;

					particle = UnityUtils.CreateParticle (particlePrefab.GetAsset<GameObject>(), 16, 3f);
				}
				else if(result == BattleResult.CLEAR)
				{
					AssetBundleLoadAssetOperation particlePrefab = AssetBundleUtils.LoadBattleParticle("Clear");
					while(particlePrefab.keepWaiting) yield return null;

					particle = UnityUtils.CreateParticle (particlePrefab.GetAsset<GameObject>(), 16, 4f);
				}

				if(particle != null)
				{
					// Anchored at the screen projection of world point (0, 1.1, 0), the same point
					// as the caption, then pushed to z = 50.
					OverlayParticlesCamera.AddGameObject(particle, UnityUtils.WorldToScreen (new Vector3 (0,1.1f,0)));
					var pi = particle.transform.position;
					pi.z = 50;
					particle.transform.position = pi;
				}
			}
		}

		IEnumerator PieceEffects(Region winRegion, IBattleUI winUI, IBattleUI loseUI, bool isWin)
		{
			if (winUI == null || loseUI == null)
				return Routine2.Empty ();

			// The lookup is built once, here, so pieces placed afterwards are not affected; a
			// region with no pieces yields an empty group.
			var pieces = GameBoardView.Instance.AllCells.Where (cell => cell.HasPiece).Select (cell => cell.Piece).ToLookup (piece => piece.Region);

			return Routine2.Parallel(
				Routine2.Then (0.5f,
					winUI.Win ()
				),
				loseUI.Lose (),
				Routine2.Func (() => {
					// Winning-side pieces play Win only when the player actually won.
					pieces [winRegion].ToList ().ForEach ((GamePiece piece) => {
						if(isWin)
							piece.Win ();
					});
				}),
				Routine2.Parallel(pieces [BattleUtils.InvertRegion (winRegion)].Select (piece => Routine2.Then (UnityEngine.Random.value * 0.3f,																													 
					Routine2.Func (() => piece.Lose()))).Cast<IEnumerator>()
				),

				Routine2.Func (() => {
					AudioManager.PlayAudioEvent("sfx_btl035");
				})
			);
		}
		
		IEnumerator ShowTypo(BattleResult result)
		{
			var src = 
				result == BattleResult.WIN   ? "win" :
				result == BattleResult.LOSE  ? !ApplicationSettings.IsGameModeQuest                                       ? "lose"  : "gameover" :
				result == BattleResult.CLEAR ? !ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModeHowToBattle ? "win" : "clear" :
				string.Empty;

			Typo = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_RESULT, src);

			var offset = UnityUtils.WorldToScreen(new Vector3(0f, 1.1f, 0.0f));
			Typo.x = offset.x;
			Typo.y = offset.y;

			// Held on frame 1 and invisible until the serial routine actually starts.
			Typo.gotoAndStop(1);
			Typo.visible = false;

			Typo.AddToDisplayList(true, Layer.OVERLAY);

            return Routine2.Serial(
					Routine2.Func(() =>
				{
					Typo.visible = true;
				}),

                CreateTypoAnim(result)
			);
        }

		IEnumerator HideTypo(BattleResult result)
		{
			// A lose caption is not slid away; it stays until Destroy removes it.
			if(result == BattleResult.LOSE)
				return Routine2.Empty();
				
			// Each child slides to x = −1000 over 1 s, starting 0.06 s after the previous one.
			return Routine2.Parallel((Typo.getAllChildren<MovieClip>().Select((mc, i) => 
			Routine2.Then(i * 0.06f,
				 Tween.Create(mc.x, -1000.0f, 1.0f, 0f, Easing.easeOutExpo).OnUpdate((v) => { mc.x = v; }).ToRoutine()
		)).Cast<IEnumerator>()));
		}
		
		public void Destroy()
        {
			dark.RemoveFromDisplayList();
			Typo.RemoveFromDisplayList();
		}
		
		IEnumerator CreateTypoAnim(BattleResult result)
		{
			if(result == BattleResult.WIN)
			{
				return CreateTypoAnim_Win();
			}
			else if(result == BattleResult.CLEAR)
			{
				return CreateTypoAnim_Win();
			}
			else if(result == BattleResult.LOSE)
			{
				return CreateTypoAnim_Lose();
			}
			return Routine2.Empty();
		}
		
		IEnumerator CreateTypoAnim_Win()
		{
			return Routine2.Parallel(
				Typo.getAllChildren<MovieClip>().Select((mc, i) =>
				{
					mc.gotoAndStop(1);
					// Child i shows frame i + 1 of its inner "typo" clip and starts i × 0.06 s
					// after the first. The target position is the child's current x/y, read when
					// the routine is built.
					var typo = mc.getChildByName<MovieClip>("typo");
					typo.gotoAndStop(i + 1);

					return Routine2.Serial(
									Routine2.Wait(i * 0.06f),
									PlayAnim(mc, EaseType.linear(1024, -1024, i / 5f), mc.x, mc.y)
							);
				}).Cast<IEnumerator>()
			);
        }
		
		IEnumerator CreateTypoAnim_Lose()
		{
			return Typo.PlayOneShoot(1);
        }

		IEnumerator ShowDark(DisplayObject mc, bool isWin)
		{
			// On a loss the strip stays transparent and LightsManager.Revert runs instead; without
			// an initialized LightsManager nothing happens.
			return LightsManager.IsInitialize
				? 
					(isWin ? Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo).OnUpdate((v) => {mc.alpha = v;}).ToRoutine()
					       : LightsManager.Revert())
				: 
					Routine2.Empty();
		}

		IEnumerator PlayAnim(MovieClip mc, float x_from, float x_to, float y_to)
		{
			// Frame playback runs as its own coroutine, and this loop samples its progress each
			// frame.
			UnityUtils.StartCoroutine (mc.PlayOneShoot (1));

            while (mc.currentFrame < mc.totalFrames)
            {
                // Progress is currentFrame / totalFrames. Rotation eases from 90 to 0, x from
                // x_from, and y from half of x_from.
                float f = (float)mc.currentFrame / (float)mc.totalFrames;
                mc.rotation = EaseType.easeOutBack(90.0f, 0.0f, f);
                mc.x = EaseType.easeOutBack(x_from, x_to, f);
                mc.y = EaseType.easeOutBack(x_from*0.5f, y_to, f);

                yield return null;
            }

            // Snaps to exact final values, since the loop exits before progress reaches 1.
            mc.rotation = 0;
            mc.x = x_to;
            mc.y = y_to;

            mc.stop();
        }

		MovieClip dark;
        MovieClip Typo;
    }
}
