/*
 * Scrolls a horizontal layer of child transforms for a parallax-style map. Each child is
 * registered with a start position, converted from resource pixels to world units. On every scroll
 * event, each child is shifted left from its start by the normalized scroll position times the
 * layer's scrollable width, which is min(resourceWidth, limitWidth) − 1024 in world units. A wider
 * layer therefore travels farther for the same scroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapLayer : MonoBehaviour, IAreaMapScrollHandler
    {
        public int resourceWidth;

        [SerializeField, Range(0f, 1f)]
        float m_NormalizedPosition;

        Transform m_Transform;
        /// <summary>
        /// int.MaxValue means no limit until a value is assigned, so the Min in
        /// UpdateChildPositions falls back to resourceWidth.
        /// </summary>
        int m_LimitWidth = int.MaxValue;
        Dictionary<Transform, Vector3> m_ChildStartPositions = new Dictionary<Transform, Vector3>();

        public int limitWidth { get { return m_LimitWidth; } set { m_LimitWidth = value; } }

        void Awake()
        {
            m_Transform = transform;
        }

        public virtual void AddChild(Transform child, Vector2 resourcePos)
        {
            child.SetParent(m_Transform, false);
            child.localPosition = AreaMapWorldScaler.ResourceToWorldSize(resourcePos);
            // Dictionary.Add throws if the same child is added twice.
            m_ChildStartPositions.Add(child, child.localPosition);
        }

        protected virtual void UpdateChildPositions()
        {
            var limitedWidth = Mathf.Min(resourceWidth, m_LimitWidth);
            // Example: resourceWidth 3072 with no limit and a normalized position of 0.5 gives
            // (3072 − 1024) / 160 × 0.5 = 6.4 world units of shift.
            var shiftWidth = AreaMapWorldScaler.ResourceToWorldSize(limitedWidth - 1024) * m_NormalizedPosition;

            foreach (Transform child in m_Transform)
            {
                // Every child under the layer must have been added through AddChild, or this
                // lookup throws KeyNotFoundException.
                var pos = m_ChildStartPositions[child];
                child.localPosition = pos + Vector3.left * shiftWidth;
            }
        }

        #region IAreaMapScrollHandler implementation

        public void OnScroll(AreaMapScrollEventData scrollEventData)
        {
            m_NormalizedPosition = scrollEventData.normalizedPosition;
            UpdateChildPositions();
        }

        #endregion
    }
}
