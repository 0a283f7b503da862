/*
 * Drives a poison symbol particle and two child effects whose size, frame rate and colour follow a
 * level that starts at 1. Awake finds the children by name and applies the level-1 look. LvUp
 * returns a routine that waits for a phase window in the particle cycle, spawns a bubble with a
 * sound at Location, waits 1.4 seconds, then raises the level and reapplies the look. Location
 * must be set before that routine reaches the bubble step.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using System.Collections;
using UnityEngine;


namespace BraleZo.ReversiD.Battles.Presentations {
  public class DeadlyPoison : MonoBehaviour {
    ParticleSystem symbol;
    //追加で付いてる2つのエフェクト(波紋っぽい方、キラキラ)
    ParticleSystem fx1, fx2;

    /// <summary>
    /// Unity particle modules are handles into their system, so setting fields on these stored
    /// copies changes the live particles.
    /// </summary>
    ParticleSystem.TextureSheetAnimationModule _texSheetAnim_symbol;
    ParticleSystem.TextureSheetAnimationModule _texSheetAnim_fx;
    int level = 1;
    bool lvupProcessing = false;

    public Transform Location { get; set; }

    void Awake() {
      var trForSymbol = gameObject.transform.Find("BD_PS_SYMBOL");
      symbol = trForSymbol.GetComponent<ParticleSystem>();
      _texSheetAnim_symbol = symbol.textureSheetAnimation;

      var symbolRndr = trForSymbol.GetComponent<ParticleSystemRenderer>();
      symbolRndr.maxParticleSize = 1;

      var trForFX1 = symbol.transform.Find("BD_PS_SYMBOL_LIGHT");
      fx1 = trForFX1.GetComponent<ParticleSystem>();

      var trForFX2 = symbol.transform.Find("BD_PS_SYMBOL_ADD");
      fx2 = trForFX2.GetComponent<ParticleSystem>();
      _texSheetAnim_fx = fx2.textureSheetAnimation;

      ResetByLevel();
    }
    
    void ResetByLevel() {
      // Above level 5 the level still rises but the look stays at level 5.
      if (level > 5) return;
      var size = GetStartSize(level);
      symbol.startSize = size[0];
      fx2.startSize    = size[1];

      _texSheetAnim_symbol.frameOverTime = GetFrameOverTime(level);
      _texSheetAnim_fx    .frameOverTime = GetFrameOverTime(level);
      
      var color = GetColor(level);
      fx1.startColor = ColorUtils.HexToColor(color[0]);
      fx2.startColor = ColorUtils.HexToColor(color[1]);
    }

    static float[] GetStartSize(int lv) {
      var value = new float[2];
      // Symbol size is 0.9 for levels 1-3, 1.0 at 4 and 1.2 beyond; the second size is 0.8, 1.0,
      // 1.0, 1.1, then 1.3.
      value[0] = (lv > 3) ? ((lv != 4) ? 1.2f : 1f) : 0.9f;
      value[1] = (lv == 1) ? 0.8f : (((lv == 2) || (lv == 3)) ? 1f : ((lv == 4) ? 1.1f : 1.3f));
      return value;
    }

    static ParticleSystem.MinMaxCurve GetFrameOverTime(int lv) {
      // Frame rate is (level - 1) / 9 capped at 4/9: level 1 gives 0, level 3 about 0.22, level 5
      // about 0.44.
      var rate = (float)((lv <= 5) ? lv - 1 : 4) / 9;
      return new ParticleSystem.MinMaxCurve(rate) {
        constant    = rate,
        constantMin = 0,
        constantMax = rate,
      };
    }

    static uint[] GetColor(int lv) {
      var value = new uint[2];
      // Each packed value goes through ColorUtils.HexToColor; levels 5 and above share the default
      // pair.
      switch (lv) {
        case 1:
          value[0] = 0x5E1EADFF;
          value[1] = 0xA124FFFF;
          break;
        case 2:
          value[0] = 0xD672F9FF;
          value[1] = 0xD672F9FF;
          break;
        case 3:
          value[0] = 0xF972BDFF;
          value[1] = 0xA124FFFF;
          break;
        case 4:
          value[0] = 0xF972BDFF;
          value[1] = 0xF972BDB4;
          break;
        default:
          value[0] = 0xF97280FF;
          value[1] = 0xF97280FF;
          break;
      }
      return value;
    }

    public IEnumerator LvUp() {
      // The busy flag is set only when the routine starts, so it blocks level-ups asked for while
      // one is already running.
      if (lvupProcessing) return Routine2.Empty();
      return Routine2.Serial(
        Routine2.Func(() => { lvupProcessing = true; }),
        WaitDeadlyLvupTiming(),
        Routine2.Func(() => { DeadlyPoisonEffectBubble(Location); }),
        Routine2.Wait(1.4f),
        Routine2.Func(() => { level++; ResetByLevel(); lvupProcessing = false; })
      );
    }

    static void DeadlyPoisonEffectBubble(Transform location) {
      ParticleManager.CreateDeadlyUpdateParticle(location);
      AudioManager.PlayAudioEvent("sfx_btl018");
    }
    
    /// <summary>
    /// Polls wall-clock time modulo the cycle each frame until it falls in (0.6, 0.7]. With a
    /// 2-second cycle at 1.5, that is about 1.1 seconds. If it is already inside the window, no
    /// frame passes.
    /// </summary>
    static IEnumerator WaitDeadlyLvupTiming() {
      var cycleTime = ParticleManager.PARTICLE_CYCLE_TIME;
      var rt        = Time.realtimeSinceStartup % cycleTime;
      while (!(rt > 0.6f && rt <= 0.7f)) {
        rt = Time.realtimeSinceStartup % cycleTime;
        yield return null;
      }
    }
  }
}
