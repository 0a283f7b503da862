/*
 * Setup reads the page width once; LateUpdate then nudges content toward a page edge every frame
 * while horizontal speed is at most STOP_VELOCITY.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.UGUI
{
	/// <summary>
	/// ScrollRect のページ送り: 指を離して速度が落ちたら、content を一番近いページ (アイテム幅の倍数) に寄せる.
	/// </summary>
	public class ScrollRectSnap : MonoBehaviour
	{
		const float SNAP_SPEED = 10f;
		const float STOP_VELOCITY = 100f;

		ScrollRect m_ScrollRect;
		float m_PageWidth;

		/// <summary>
		/// ページ幅を content の先頭の子の幅から取る. content の子が並んだ後に呼ぶ.
		/// </summary>
		public void Setup()
		{
			m_ScrollRect = GetComponent<ScrollRect>();
			m_PageWidth = 0f;
			if (m_ScrollRect != null && m_ScrollRect.content != null && m_ScrollRect.content.childCount > 0)
			{
				var first = m_ScrollRect.content.GetChild(0) as RectTransform;
				if (first != null)
				{
					m_PageWidth = first.rect.width;
				}
			}
		}

		void LateUpdate()
		{
			if (m_ScrollRect == null || m_ScrollRect.content == null || m_PageWidth <= 0f)
			{
				return;
			}
			if (Mathf.Abs(m_ScrollRect.velocity.x) > STOP_VELOCITY)
			{
				return;
			}
			var position = m_ScrollRect.content.anchoredPosition;
			// Page 300 and x -420 give round(-1.4) = -1, so the target is -300; Unity rounds
			// halves to even, so -1.5 gives -2.
			float target = Mathf.Round(position.x / m_PageWidth) * m_PageWidth;
			// At 60 fps the factor is about 0.17, so each frame closes about a sixth of the
			// remaining gap.
			position.x = Mathf.Lerp(position.x, target, Mathf.Min(1f, Time.deltaTime * SNAP_SPEED));
			m_ScrollRect.content.anchoredPosition = position;
		}
	}
}
