/*
 * Holds the battle top scene's cameras, content roots, centre area and UI raycaster, so other code
 * can switch rendering and UI input from one place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class BattleTopScene : MonoBehaviour
    {
        public bool RaycastEnabled
        {
            get { return this.m_GraphicRaycaster.enabled; }
            // Disabling the raycaster stops this canvas's UI from receiving pointer input.
            set { this.m_GraphicRaycaster.enabled = value; }
        }

        public void EnableCameras(bool state = true)
        {
            bool cameraState = state;
            // Both cameras always receive the same state.
            Camera2D.enabled = Camera3D.enabled = cameraState;
        }

        public RectTransform CenterArea;

        public Camera Camera2D;
        public Transform Content2D;
        public Camera Camera3D;
        public Transform Content3D;

        [SerializeField]
        private GraphicRaycaster m_GraphicRaycaster;

    }
}
