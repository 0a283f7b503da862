/*
 * Holds tuning values for the bingo gacha view as an asset. It contains animation settings and
 * durations for each step, from appearing through the roulette to the bingo effect.
 */
using BraleZo.ReversiD.Assets;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// With no arguments, CreateAssetMenu uses the default menu entry and a file name taken from the
  /// class name.
  /// </summary>
  [CreateAssetMenu()]
  public class GachaBingoViewSettings : ScriptableObject
  {
    public AnimateOperation.Settings appearMoveAnim;
    public float appearFadeInDuration;

    public float waitDuration1;

    public AnimateOperation.Settings gotBlinkAnim;
    public AnimateOperation.Settings ungotBlinkAnim;

    public float waitDuration2;

    public float rouletteDurationMin;
    public float rouletteDurationMax;

    public float rouletteIntervalMin;
    public float rouletteIntervalMax;
    public float rouletteIntervalLast;

    public int rouletteLossTimeMin;
    public int rouletteLossTimeMax;

    public AnimateOperation.Settings attentionBlinkAnim;
    public AnimateOperation.Settings attentionRewardAnim;
    public AnimateOperation.Settings attentionRayAnim;

    public float waitDuration3;

    public AnimateOperation.Settings addCheckAnim;

    public AnimateOperation.Settings bingoBlinkAnim;

    public float effectFadeInDuration;
    public float effectTextFadeInDuration;
    public AnimateOperation.Settings effectTextAnim;
    public AnimateOperation.Settings effectRayAnim;
  }
}
