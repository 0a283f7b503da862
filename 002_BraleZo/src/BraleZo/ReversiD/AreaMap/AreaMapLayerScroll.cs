/*
 * Connects a ScrollRect to the map layers. Positions are in resource pixels, measured at the left
 * edge of a 1024-wide screen. They map onto the ScrollRect's 0..1 horizontal value across
 * totalWidth − 1024. Each LateUpdate reads the ScrollRect back; if the position changed, it sends
 * OnScroll to every target GameObject through ExecuteEvents and then raises onScroll. ScrollTo
 * animates the ScrollRect along a curve and finishes by setting position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapLayerScroll : MonoBehaviour
    {
        /// <summary>
        /// Filled by the owner after setup; these are the GameObjects that receive
        /// IAreaMapScrollHandler calls.
        /// </summary>
        [System.NonSerialized]
        public List<GameObject> targets = new List<GameObject>();

        ////////////////////////////////////////////////////////////////////////

        [SerializeField]
        ScrollRect m_ScrollRect;

        /// <summary>
        /// Left edge of the visible screen in resource pixels; centerPosition adds half of the 1024
        /// screen width.
        /// </summary>
        float m_Position;

        /// <summary>
        /// The content RectTransform's width defines the scrollable extent; the setter keeps the
        /// content's height.
        /// </summary>
        public float totalWidth { get { return m_ScrollRect.content.sizeDelta.x; } set { m_ScrollRect.content.sizeDelta = new Vector2(value, m_ScrollRect.content.sizeDelta.y); } }
        static float screenWidth { get { return 1024f; } }

        // スクロール位置から表示素材位置へ
        public float position { get { return m_Position; } set { m_Position = value; m_ScrollRect.horizontalNormalizedPosition = ResourceToNormalizedPoint(m_Position); onScroll.Invoke(); } }
        // スクロール位置から画面中心位置へ
        public float centerPosition { get { return m_Position + screenWidth / 2f; } set { position = value - screenWidth / 2f; } }

        void LateUpdate()
        {
            var pos = NormalizedToResourcePoint(m_ScrollRect.horizontalNormalizedPosition);
            // The setter stores m_Position before moving the ScrollRect, so handlers are notified
            // here only if the clamped round trip yields a different value.
            if (m_Position != pos)
            {
                m_Position = pos;
                // Built after m_Position is updated, so handlers receive the new center.
                var scrollEventData = new AreaMapScrollEventData(centerPosition, m_ScrollRect.horizontalNormalizedPosition);
                foreach (var target in targets)
                {
                    ExecuteEvents.Execute<IAreaMapScrollHandler>(target, null, (handler, data) =>
                        {
                            handler.OnScroll(scrollEventData);
                        });
                }
                onScroll.Invoke();
            }
        }

        public bool CanMoveLeft()
        {
            // A 100-pixel margin keeps the left button off when already near the start.
            return position >= 100f;
        }

        public bool CanMoveRight()
        {
            // Example: with totalWidth 3072, moving right is allowed while position ≤ 3072 − 1024
            // − 100 = 1948.
            return position <= totalWidth - screenWidth - 100f;
        }

        public IEnumerator ScrollTo(float targetCenterPosition)
        {
            // The ScrollRect is disabled during the animation so dragging cannot fight the
            // interpolation; it is re-enabled after the final snap.
            m_ScrollRect.enabled = false;

            var targetPosition = targetCenterPosition - screenWidth / 2f;
            var sign = Mathf.Sign(targetPosition - position);
            // The distance is capped at two screens, so long jumps start from a point 2048 pixels
            // short of the target. Example: position 0 and center 5120 give a target of 4608, a
            // start of 2560 and a duration of 2 × m_DurationPerScreen.
            var diff = Mathf.Min(Mathf.Abs(targetPosition - position), screenWidth * 2f);
            float from = ResourceToNormalizedPoint(targetPosition - diff * sign);
            float to = ResourceToNormalizedPoint(targetPosition);
            // A zero distance gives zero duration, so the loop is skipped and only the final snap
            // runs.
            float duration = diff / screenWidth * m_DurationPerScreen;
            float accum = 0f;
            while (accum < duration)
            {
                accum += Time.deltaTime;
                float t = accum / duration;
                m_ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(from, to, m_Curve.Evaluate(t));
                yield return new WaitForEndOfFrame();
            }

            // Snaps exactly to the target and raises onScroll through the setter.
            position = targetPosition;
            m_ScrollRect.enabled = true;
        }

        [SerializeField]
        float m_DurationPerScreen;

        [SerializeField]
        AnimationCurve m_Curve;

        /// <summary>
        /// Example: totalWidth 3072 gives a span of 2048, so resource point 1024 maps to 0.5;
        /// results are clamped to 0..1, and totalWidth must exceed 1024.
        /// </summary>
        float ResourceToNormalizedPoint(float resourcePoint)
        {
            float thisScreenWidth = totalWidth;
            float diff = thisScreenWidth - screenWidth;
            return Mathf.Clamp01(resourcePoint / diff);
        }

        /// <summary>
        /// Inverse of ResourceToNormalizedPoint without clamping; LateUpdate uses it to turn the
        /// ScrollRect value back into pixels.
        /// </summary>
        float NormalizedToResourcePoint(float normalizedPoint)
        {
            float thisScreenWidth = totalWidth;
            float diff = thisScreenWidth - screenWidth;
            return normalizedPoint * diff;
        }

        public OnScroll onScroll = new OnScroll();

        public class OnScroll : UnityEvent { }
    }

    /// <summary>
    /// Payload passed to each IAreaMapScrollHandler: the screen center in resource pixels and the
    /// raw normalized scroll value.
    /// </summary>
    public struct AreaMapScrollEventData
    {
        public AreaMapScrollEventData(float centerPosition, float normalizedPosition)
        {
            this.centerPosition = centerPosition;
            this.normalizedPosition = normalizedPosition;
        }

        public float centerPosition { get; private set; }

        public float normalizedPosition { get; private set; }
    }
}
