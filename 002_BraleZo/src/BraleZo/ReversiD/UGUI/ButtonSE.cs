/*
 * Plays a click sound through AudioManager whenever the sibling Button is clicked. It uses
 * seClick, or a default event id when seClick is empty.
 */
using BraleZo.ReversiD.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.UGUI
{
    [RequireComponent(typeof(Button))]
    public class ButtonSE : MonoBehaviour
    {
        public string seClick;

        private bool m_IsSetupped;

        private static readonly string SE_CLICK_DEFAULT = "sfx_sys002";

        void Start()
        {
            Setup();
        }

        public void Setup()
        {
            // Guards against adding the listener twice when other code calls Setup before Start,
            // which would play the sound twice.
            if (m_IsSetupped)
            {
                return;
            }

            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);

            m_IsSetupped = true;
        }

        void OnClick()
        {
            // A null or empty seClick falls back to the default event.
            string audioEventId = string.IsNullOrEmpty(seClick) ? SE_CLICK_DEFAULT : seClick;
            AudioManager.PlayAudioEvent(audioEventId);
        }
    }
}
