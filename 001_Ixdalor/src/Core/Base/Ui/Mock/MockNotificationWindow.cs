using UnityEngine;

namespace Ixdalor.Core.Base.Ui.Mock
{
    /// <summary>
    /// The editor's stand-in for a native banner: one line of text across the screen, drawn in
    /// OnGUI at the top, or at the bottom for the bottom gravity (80). One shows at a time.
    /// </summary>
    public class MockNotificationWindow : MonoBehaviour
    {
        private const int GRAVITY_BOTTOM = 80;
        private const int HEIGHT = 48;

        private static MockNotificationWindow current;

        private string message;
        private int gravity;

        public static void Show(string message, int gravity)
        {
            Hide();
            current = new GameObject("MockNotificationWindow").AddComponent<MockNotificationWindow>();
            current.message = message;
            current.gravity = gravity;
        }

        public static void Hide()
        {
            if (current != null)
            {
                Destroy(current.gameObject);
                current = null;
            }
        }

        void OnGUI()
        {
            float y = gravity == GRAVITY_BOTTOM ? Screen.height - HEIGHT : 0;
            GUI.Box(new Rect(0, y, Screen.width, HEIGHT), message);
        }
    }
}
