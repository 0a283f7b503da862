using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using Sprite = UnityEngine.Sprite;

namespace BraleZo.ReversiD.AreaMap
{
    // エリアマップで見た景色
    public class AreaMapLandscape : MonoBehaviour
    {
        public Env env;

        [SerializeField]
        private AreaMapLabelRects m_LabelRects; // UILabelRects
        [SerializeField]
        private AreaMapParticleLayer m_ParticleLayer; // AreaMapParticleLayerUI
        [SerializeField]
        private AreaMapBackgroundLayer m_BackgroundLayer;

        [SerializeField]
        private float m_ZoomInDuration;
        [SerializeField]
        private AnimationCurve m_ZoomInCurve;
        [SerializeField]
        private float m_ZoomOutDuration;
        [SerializeField]
        private AnimationCurve m_ZoomOutCurve;

        public AreaMapLabelRects labelRects { get { return m_LabelRects; } }
        /// <summary>
        /// Any scale other than one counts as zoomed in.
        /// </summary>
        public bool zoomed { get { return transform.localScale != Vector3.one; } }

        public AreaMapLayer CreateLayer(string layerName, int width)
        {
            AreaMapLayer layer = new GameObject(layerName).AddComponent<AreaMapLayer>();
            layer.resourceWidth = width; // AreaMapScrollDataに渡すため必須
            layer.transform.SetParent(m_ParticleLayer.transform.parent, false);
            // A negative width means the particle layer has no width yet, so it takes the width of
            // the first layer created.
            if (m_ParticleLayer.resourceWidth < 0)
            {
                m_ParticleLayer.resourceWidth = layer.resourceWidth;
            }
            return layer;
        }

        public SpriteRenderer CreateLayerSprite(AreaMapLayer layer, int id, int order)
        {
            GameObject go = new GameObject(layer.name + id, typeof(SpriteRenderer));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            // The order is negated, so higher orders are drawn further back.
            sr.sortingOrder = -order;
            // Each sprite takes one 1024-wide slot. Ids start at 1, so id 3 sits at x = 2048.
            layer.AddChild(go.transform, new Vector2(1024 * (id - 1), 0));
            return sr;
        }

        public GameObject CreateParticle(GameObject original, int x, int y)
        {
            GameObject go = Instantiate(original);
            m_ParticleLayer.AddChild(go.transform, new Vector2(x, y));
            return go;
        }

        public SpriteRenderer CreateBackground(Sprite bgSprite, int bgId, int center)
        {
            GameObject go = new GameObject("Bg" + bgId, typeof(SpriteRenderer));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            // Backgrounds are placed at -100 and below, behind the layer sprites.
            sr.sortingOrder = -(100 + bgId);
            sr.sprite = bgSprite;
            m_BackgroundLayer.AddBackground(sr, center);
            return sr;
        }

        public IEnumerator Zoom(bool state)
        {
            Transform tf = transform;

            float zoom_from = tf.localScale.x;
            // Zooming in goes to 1.4x, and zooming out returns to 1x.
            float zoom_to = !state? 1f : 1.4f;

            float labelAlpha_from = labelRects.labelAlpha;
            float labelAlpha_to = !state ? 1f : 0f;

            float duration = !state ? m_ZoomOutDuration : m_ZoomInDuration;
            AnimationCurve curve = !state ? m_ZoomOutCurve : m_ZoomInCurve;

            // ズーム開始と終了の時に不自然なズレが生じるので回避処理を始める
            m_ParticleLayer.gameObject.SetActive(false);

            float accum = 0f;
            while (accum < duration)
            {
                accum += Time.deltaTime;
                float t = curve.Evaluate(accum / duration);
                tf.localScale = Vector3.one * Mathf.Lerp(zoom_from, zoom_to, t);
                // Multiplying t by three makes the labels finish fading in the first third of the
                // curve. Lerp clamps t, so the value stays within range.
                labelRects.labelAlpha = Mathf.Lerp(labelAlpha_from, labelAlpha_to, t * 3f);
                yield return new WaitForEndOfFrame();
            }

            // 最終値に丸める
            tf.localScale = Vector3.one * zoom_to;
            labelRects.labelAlpha = labelAlpha_to;

            // ズーム開始と終了の時に不自然なズレが生じるので回避処理を終了する
            m_ParticleLayer.gameObject.SetActive(true);
            // The particles are reset after being re-enabled so they restart at the new scale.
            m_ParticleLayer.ResetParticles();
        }
    }
}
