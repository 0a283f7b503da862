using System;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui.Mock
{
    /// <summary>
    /// The editor's stand-in for a native dialog: a box with a message in the given colour and up to two
    /// buttons, drawn in OnGUI. Pressing a button closes it and passes the button's label on.
    /// </summary>
    public class MockDialog : MonoBehaviour
    {
        private string message;
        private int width;
        private int height;
        private Color color;
        private Action<string> onClose;
        private string okLabel;
        private string cancelLabel;
        private GUIStyle style;

        /// <summary>
        /// A null or empty label leaves that button out.
        /// </summary>
        public static void ShowDialog(string message, int width, int height, Color color, Action<string> onClose, string okLabel, string cancelLabel)
        {
            MockDialog dialog = new GameObject("MockDialog").AddComponent<MockDialog>();
            dialog.message = message;
            dialog.width = width;
            dialog.height = height;
            dialog.color = color;
            dialog.onClose = onClose;
            dialog.okLabel = okLabel;
            dialog.cancelLabel = cancelLabel;
        }

        void OnGUI()
        {
            Rect rect = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
            if (style == null)
            {
                style = new GUIStyle(GUI.skin.label);
                style.normal.textColor = color;
            }
            GUI.Box(rect, string.Empty);
            GUI.Label(new Rect(rect.x + 10, rect.y + 10, width - 20, height - 70), message, style);
            float buttonWidth = (width - 30) / 2;
            Rect okRect = new Rect(rect.x + 10, rect.y + height - 50, buttonWidth, 40);
            Rect cancelRect = new Rect(rect.x + 20 + buttonWidth, rect.y + height - 50, buttonWidth, 40);
            if (!string.IsNullOrEmpty(okLabel) && GUI.Button(okRect, okLabel))
            {
                Press(okLabel);
            }
            if (!string.IsNullOrEmpty(cancelLabel) && GUI.Button(cancelRect, cancelLabel))
            {
                Press(cancelLabel);
            }
        }

        /// <summary>
        /// Closes the dialog as if the button with this label was pressed.
        /// </summary>
        public void Press(string label)
        {
            Destroy(this.gameObject);
            if (onClose != null)
            {
                onClose(label);
            }
        }
    }
}
