/*
 * Every frame, moves this GameObject to the world point behind a 2D display, plus a world-space
 * offset. The conversion goes through the overlay particle camera.
 */
using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Presentation
{
    public class SyncLocation3D : MonoBehaviour
    {
        public Vector3 Offset;
        public DisplayObject Target;
        Vector2 targetLoc;

        // Use this for initialization
        void Start ()
        {
            Sync();
        }

        // Update is called once per frame
        void Update ()
        {
            Sync();
        }

        void Sync ()
        {
            if (Target == null)
                return;
			// x and y are in the parent's local space, so the parent's localToGlobal is needed to
			// get a screen point. A target without a parent is left where it is.
			if (Target.parent == null)
				return;

            targetLoc.x = Target.x;
            targetLoc.y = Target.y;
            var scr = Target.parent.localToGlobal(targetLoc);
            gameObject.transform.position = UnityUtils.ScreenToWorld(scr, OverlayParticlesCamera.OVLParticleCam) + Offset;
        }
    }
}
