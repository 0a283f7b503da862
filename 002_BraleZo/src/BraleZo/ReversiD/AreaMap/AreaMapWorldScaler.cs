/*
 * Converts resource pixels to world units at 160 pixels per unit. On Awake it scales its transform
 * so that 1024 resource pixels span the camera's visible width. Example: WORLD_UNIT is 1024 / 160
 * = 6.4, so a view 12.8 units wide gives scale 2.
 */
using UnityEngine;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapWorldScaler : MonoBehaviour
    {
        public const int RESOURCE_UNIT = 1024; // 素材の標準サイズ
        public const int PIXELS_PER_UNIT = 160;

        [SerializeField]
        Camera m_Camera;

        public static float WORLD_UNIT { get { return ResourceToWorldSize(RESOURCE_UNIT); } }

        void Awake()
        {
            // The right viewport edge times 2 equals the full width only when the camera is
            // centered at x = 0.
            var screenWidth = m_Camera.ViewportToWorldPoint(Vector3.one).x * 2;
            var multiplier = screenWidth / WORLD_UNIT;
            transform.localScale = Vector3.one * multiplier;
        }

        public static float ResourceToWorldSize(float resourceSize)
        {
            return resourceSize / (float)PIXELS_PER_UNIT;
        }

        public static Vector2 ResourceToWorldSize(Vector2 resourceSize)
        {
            return resourceSize / (float)PIXELS_PER_UNIT;
        }
    }
}
