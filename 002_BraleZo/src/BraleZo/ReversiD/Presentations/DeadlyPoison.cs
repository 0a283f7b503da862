/*
 * Drives a particle effect that changes with its level. Awake looks up the symbol and its two
 * child particle systems, then ResetByLevel applies the size, animation frame and colours for the
 * current level. LvUp returns a routine that waits for a point in a repeating 2-second window,
 * plays the bubble particle and sound, waits 1.4 seconds, then raises the level and reapplies its
 * settings. lvupProcessing keeps a second level-up from starting while one is running.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
	public class DeadlyPoison : MonoBehaviour
	{
		public Transform Location { get; set; }
		
		private ParticleSystem symbol;
		private ParticleSystem fx1;
		private ParticleSystem fx2;
		
		ParticleSystem.TextureSheetAnimationModule _texSheetAnim_symbol;
		ParticleSystem.TextureSheetAnimationModule _texSheetAnim_fx;
		
		private int level = 1;
		private bool lvupProcessing;
		
		private void Awake() {
			// Child names must match the object's hierarchy; Find returns null otherwise, and the
			// next GetComponent call throws.
			var child_symbol = this.gameObject.transform.Find("BD_PS_SYMBOL");
			symbol = child_symbol.GetComponent<ParticleSystem>();
			// The module is a struct that still addresses symbol's particle system, so setting
			// frameOverTime on this stored copy later changes symbol itself.
			_texSheetAnim_symbol = symbol.textureSheetAnimation;
			var renderer = child_symbol.GetComponent<ParticleSystemRenderer>();
			renderer.maxParticleSize = 1f;
			
			var child_fx1 = symbol.transform.Find("BD_PS_SYMBOL_LIGHT");
			fx1 = child_fx1.GetComponent<ParticleSystem>();
			
			var child_fx2 = symbol.transform.Find("BD_PS_SYMBOL_ADD");
			fx2 = child_fx2.GetComponent<ParticleSystem>();
			_texSheetAnim_fx = fx2.textureSheetAnimation;
			
			ResetByLevel();
		}
		
		private void ResetByLevel() {
			// Levels above 5 keep the level-5 settings, because level grows on each LvUp and is
			// never clamped.
			if (level > 5) {
				return;
			}
			
			float[] size = GetStartSize(level);
			symbol.startSize = size[0];
			fx2.startSize    = size[1];
			
			_texSheetAnim_symbol.frameOverTime = GetFrameOverTime(level);
			_texSheetAnim_fx.frameOverTime = GetFrameOverTime(level);
			
			uint[] color = GetColor(level);
			fx1.startColor = ColorUtils.HexToColor(color[0]);
			fx2.startColor = ColorUtils.HexToColor(color[1]);
		}
		
		/// <summary>
		/// レベルアップ演出呼び出し
		/// </summary>
		public IEnumerator LvUp() {
			// Returns an empty routine instead of running a second level-up while one is in
			// progress.
			if (lvupProcessing) {
				return Routine2.Empty();
			}
			
			return Routine2.Serial(
				Routine2.Func(() => {
					lvupProcessing = true;
				}),
				WaitDeadlyLvupTiming(),
				Routine2.Func(() => {
					DeadlyPoisonEffectBubble(Location);
				}),
				Routine2.Wait(1.4f),
				Routine2.Func(() => {
					level++;
					ResetByLevel();
					lvupProcessing = false;
				})
			);
		}
		
		/// <summary>
		/// ドクロバブル系パーティクル
		/// </summary>
		/// <param name="location">Location.</param>
		private static void DeadlyPoisonEffectBubble(Transform location) {
			ParticleManager.CreateDeadlyUpdateParticle(location);
			AudioManager.PlayAudioEvent("sfx_btl018", false);
		}
		
		/// <summary>
		/// ドクロエフェクトの点滅に同期する
		/// </summary>
		private static IEnumerator WaitDeadlyLvupTiming() {
			// Polls once per frame until the real time modulo 2 lies in (0.6, 0.7]. For example,
			// at 3.2 s (rt 1.2) it waits about 1.4 s, until 4.6 s. If rt is already inside the
			// window, it ends without yielding.
			float rt = Time.realtimeSinceStartup % 2f;
			
			while (! (0.6f < rt
				&& rt <= 0.7f)) {
				rt = Time.realtimeSinceStartup % 2f;
				yield return null;
			}
		}
		
		/// <summary>
		/// 演出エフェクトに応じて動的生成するモジュール
		/// </summary>
		private static float[] GetStartSize(int lv) {
			float[] src = new float[2];
			// Level 4 gives [1.0, 1.1], and level 5 or higher gives [1.2, 1.3].
			src[0] = lv <= 3 ? 0.9f : (lv == 4 ? 1.0f : 1.2f);
			src[1] = lv == 1 ? 0.8f : (lv == 2 || lv == 3) ? 1.0f : (lv == 4 ? 1.1f : 1.3f);
			return src;
		}
		
		private static ParticleSystem.MinMaxCurve GetFrameOverTime(int lv) {
			// Level 1 gives 0 and level 3 gives 2/9 ≈ 0.22; levels above 5 are held at 4/9.
			float num = lv <= 5 ? lv - 1 : 4;
			num /= 9f;
			
			return new ParticleSystem.MinMaxCurve(num) {
				constant = num,
				constantMin = 0f,
				constantMax = num
			};
		}
		
		private static uint[] GetColor(int lv) {
			uint[] src = new uint[2];
			
			// Any level other than 1 to 4, including 0 or negative values, falls to the default
			// pair.
			switch (lv) {
			case 1:
				src[0] = 0x5E1EADFF;
				src[1] = 0xA124FFFF;
				break;
			case 2:
				src[0] = 0xD672F9FF;
				src[1] = 0xD672F9FF;
				break;
			case 3:
				src[0] = 0xF972BDFF;
				src[1] = 0xA124FFFF;
				break;
			case 4:
				src[0] = 0xF972BDFF;
				src[1] = 0xF972BDB4;
				break;
			default:
				src[0] = 0xF97280FF;
				src[1] = 0xF97280FF;
				break;
			}
			return src;
		}
	}
}
