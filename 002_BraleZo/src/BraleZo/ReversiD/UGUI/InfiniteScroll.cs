/*
 * Recycles the children of a ScrollRect's content as a horizontal list with no end. Setup collects
 * the items and the two callbacks. Each LateUpdate then works out which item index sits at the
 * content's left edge. Only when that index changes does it move every item back under the view
 * and report each item's new index through the update callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.UGUI
{
	/// <summary>
	/// 横スクロールの無限リスト.
	/// ScrollRect の content の子をアイテムとして使い回し、スクロール位置に合わせて
	/// 各アイテムにインデックスを振り直す (インデックスは負にもなり、呼び出し側で折り返す).
	/// </summary>
	public class InfiniteScroll : MonoBehaviour
	{
		ScrollRect m_ScrollRect;
		readonly List<Component> m_Items = new List<Component>();
		Action<int, Component> m_OnUpdateItem;
		float m_ItemWidth;
		int m_FirstIndex;

		/// <summary>
		/// content の各子に T を付け (なければ追加して)、onSetupItem を一度ずつ呼び、
		/// 先頭からのインデックスで onUpdateItem を呼ぶ.
		/// </summary>
		public void Setup<T>(Action<Component> onSetupItem, Action<int, Component> onUpdateItem) where T : Component
		{
			m_ScrollRect = GetComponent<ScrollRect>();
			m_OnUpdateItem = onUpdateItem;
			m_Items.Clear();

			// Without a ScrollRect the component's own RectTransform is used, but then
			// CurrentFirstIndex always gives 0, so items never move after Setup.
			RectTransform content = m_ScrollRect != null && m_ScrollRect.content != null ? m_ScrollRect.content : transform as RectTransform;
			if (content == null)
			{
				return;
			}
			for (int i = 0; i < content.childCount; i++)
			{
				var child = content.GetChild(i).gameObject;
				T item = child.GetComponent<T>();
				if (item == null)
				{
					item = child.AddComponent<T>();
				}
				m_Items.Add(item);
				onSetupItem(item);
			}

			var first = m_Items.Count > 0 ? m_Items[0].transform as RectTransform : null;
			// Every item is taken to be as wide as the first one; with no children the width is 0
			// and the index stays 0.
			m_ItemWidth = first != null ? first.rect.width : 0f;
			m_FirstIndex = CurrentFirstIndex();
			UpdateItems();
		}

		void LateUpdate()
		{
			if (m_OnUpdateItem == null)
			{
				return;
			}
			int firstIndex = CurrentFirstIndex();
			if (firstIndex != m_FirstIndex)
			{
				m_FirstIndex = firstIndex;
				UpdateItems();
			}
		}

		/// <summary>
		/// Width 200 and content x -450 give floor(2.25) = 2, while x +50 gives floor(-0.25) = -1,
		/// which is how indices go negative.
		/// </summary>
		int CurrentFirstIndex()
		{
			if (m_ItemWidth <= 0f || m_ScrollRect == null || m_ScrollRect.content == null)
			{
				return 0;
			}
			// content は左へ動くほど先のアイテムを見せる.
			return Mathf.FloorToInt(-m_ScrollRect.content.anchoredPosition.x / m_ItemWidth);
		}

		void UpdateItems()
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				int index = m_FirstIndex + i;
				var rect = m_Items[i].transform as RectTransform;
				if (rect != null)
				{
					// With first index 2 and width 200, item i sits at x = (2 + i) × 200, so the
					// items stay side by side under the viewport.
					rect.anchoredPosition = new Vector2(index * m_ItemWidth, rect.anchoredPosition.y);
				}
				m_OnUpdateItem(index, m_Items[i]);
			}
		}
	}
}
