/*
 * Every frame, moves a 2D display to the screen position of this object's transform plus a fixed
 * offset. A display that implements IFloating2D gets the point through its Location property, and
 * any other display gets it through x and y.
 */
using UnityEngine;

using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Presentation
{
    public class SyncLocation2D : MonoBehaviour
    {
        public DisplayObject Display;

        public float Offset_X;
        public float Offset_Y;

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

        private void Sync ()
        {
            if (Display == null)
                return;
            // The offset is added in screen coordinates, after the world-to-screen conversion.
            var loc = UnityUtils.WorldToScreen(transform.position);
            if (Display is IFloating2D)
                (Display as IFloating2D).Location = (loc + new Vector2(Offset_X, Offset_Y));
            else
            {
                Display.x = loc.x + Offset_X;
                Display.y = loc.y + Offset_Y;
            }
        }
    }
}
