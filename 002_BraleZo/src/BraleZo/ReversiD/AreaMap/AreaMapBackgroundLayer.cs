using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapBackgroundLayer : MonoBehaviour, IAreaMapScrollHandler
    {

        [SerializeField]
        private float m_Center; // どこまで動いたか
        private List<BackgroundCenter> m_BgCenters = new List<BackgroundCenter>();

        public void AddBackground(SpriteRenderer bg, int center)
        {
            // Only the first background added starts visible. The rest wait for the first scroll.
            bg.enabled = m_BgCenters.Count == 0;
            bg.transform.SetParent(transform, false);
            m_BgCenters.Add(new BackgroundCenter(bg, center));
        }

        private void UpdateBackgroundAlpha()
        {
            for (int i = 0, ii = m_BgCenters.Count; i < ii; i++)
            {
                BackgroundCenter hoge = m_BgCenters[i];
                BackgroundCenter prev = i > 0 ? m_BgCenters[i - 1] : null;
                BackgroundCenter next = i < ii - 1 ? m_BgCenters[i + 1] : null;

                // A background is shown while the center lies between the previous center shifted
                // down by one and the next center, so the next background is already enabled
                // beneath it while it fades out.
                bool curr = (prev == null || m_Center >= prev.center - 1) && (next == null || m_Center < next.center);
                hoge.bg.enabled = curr;

                if (curr && next != null)
                {
                    Color color = hoge.bg.color;
                    // The alpha fades from 1 at this background's center to 0 at the next one.
                    // With centers 2 and 4 and a scroll position of 3, the alpha is 0.5.
                    color.a = Mathf.InverseLerp(next.center, hoge.center, m_Center);
                    hoge.bg.color = color;
                }
            }
        }

        public void OnScroll(AreaMapScrollEventData scrollEventData)
        {
            m_Center = scrollEventData.centerPosition;
            UpdateBackgroundAlpha();
        }

    }

    [System.Serializable]
    public class BackgroundCenter
    {
        public SpriteRenderer bg;
        public int center;

        public BackgroundCenter(SpriteRenderer bg, int center)
        {
            this.bg = bg;
            this.center = center;
        }
    }
}
