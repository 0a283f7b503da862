/*
 * Shows a mesh arrow briefly as an attention cue. Awake caches the renderer and rest position,
 * then hides the arrow. Attention plays a fade-and-drop sequence that ignores timescale. Hide
 * switches the arrow off and restores its rest position.
 */
using UnityEngine;
using DG.Tweening;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
  public class GachaMachineArrow : MonoBehaviour
  {
    private MeshRenderer mRenderer;
    private Vector3 mPosition;

    private void Awake()
    {
      mRenderer = gameObject.GetComponent<MeshRenderer>();
      mPosition = transform.localPosition;
      Hide();
    }

    public void Hide()
    {
      mRenderer.enabled = false;
      gameObject.transform.localPosition = mPosition;
    }

    public void Attention()
    {
      mRenderer.enabled = true;
      var sequence = DOTween.Sequence();

      sequence.SetUpdate(true);
      // Each loop fades in over 0.1 s while dropping from 0.015 above rest over 0.5 s, then fades
      // out: 0.6 s per loop, 1.2 s in total.
      sequence.SetLoops(2);

      sequence.Append(DOTween.ToAlpha(() => mRenderer.material.color,
        (Color color) => { mRenderer.material.color = color; }, 1f, 0.1f))
        .Join(gameObject.transform
          .DOLocalMoveY(mPosition.y + 0.015f, 0.5f).From().SetEase(Ease.OutQuart))
        .Append(DOTween.ToAlpha(() => mRenderer.material.color,
          (Color color) => { mRenderer.material.color = color; }, 0f, 0.1f));
    }
  }
}
