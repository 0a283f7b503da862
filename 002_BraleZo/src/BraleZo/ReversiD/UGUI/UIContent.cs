/*
 * Insets a RectTransform's top and bottom by header and footer heights given for a 1024-unit-wide
 * layout, scaled to the rect's current width. It reapplies on Start and whenever either property
 * changes to a new value, in edit mode too.
 */
using UnityEngine;

namespace BraleZo.ReversiD.UGUI
{
	[ExecuteInEditMode]
	public class UIContent : MonoBehaviour
	{
		RectTransform m_RectTransform;

		[SerializeField]
		float m_preferredHeaderHeight;

		[SerializeField]
		float m_preferredFooterHeight;

		static float ORIGINAL_WIDTH = 1024f;

		public float preferredHeaderHeight
		{
			get
			{
				return m_preferredHeaderHeight;
			}
			set
			{
				if (m_preferredHeaderHeight != value)
				{
					m_preferredHeaderHeight = value;
					UpdateRect();
				}
			}
		}

		public float preferredFooterHeight
		{
			get
			{
				return m_preferredFooterHeight;
			}
			set
			{
				if (m_preferredFooterHeight != value)
				{
					m_preferredFooterHeight = value;
					UpdateRect();
				}
			}
		}

		void Awake()
		{
			m_RectTransform = GetComponent<RectTransform>();
		}

		void Start()
		{
			UpdateRect();
		}

		void UpdateRect()
		{
			// A rect 512 wide gives a ratio of 0.5, so a header of 100 becomes a 50-unit top
			// inset.
			var ratio = m_RectTransform.rect.width / ORIGINAL_WIDTH;
			var topOffset = m_preferredHeaderHeight * ratio;
			var bottomOffset = m_preferredFooterHeight * ratio;
			m_RectTransform.offsetMin = new Vector2(m_RectTransform.offsetMin.x, bottomOffset);
			m_RectTransform.offsetMax = new Vector2(m_RectTransform.offsetMax.x, -topOffset);
		}
	}
}
