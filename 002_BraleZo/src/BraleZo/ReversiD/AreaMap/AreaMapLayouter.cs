/*
 * Keeps world-space transforms lined up with UI RectTransforms. At the end of the first frame
 * after Start, and again whenever bannerHeight is set, each Layout copies its rect's world x and y
 * onto its transform. Setting bannerHeight first rescales the spacing of each listed
 * VerticalLayoutGroup. It then waits for the frame to end so positions are read after the groups
 * have re-laid out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BraleZo.ReversiD.AreaMap
{
    /***
     *
     * UIを配置するためのクラス
     *
     **/

    public class AreaMapLayouter : MonoBehaviour
    {
        [SerializeField]
        Layout[] m_Layouts = new Layout[0];

        [SerializeField]
        VerticalLayoutGroupFactor[] m_VGroups = new VerticalLayoutGroupFactor[0];

        void Start()
        {
            StartCoroutine(UpdateLayout());
        }

        public int bannerHeight
        {
            set
            {
                foreach (var vg in m_VGroups)
                {
                    vg.SetSpace(value);
                }
                StartCoroutine(UpdateLayout());
            }
        }

        IEnumerator UpdateLayout()
        {
            yield return new WaitForEndOfFrame();

            foreach (var layout in m_Layouts)
            {
                layout.Apply();
            }
        }

        [Serializable]
        public class Layout
        {
            public RectTransform rect;

            public Transform transform;

            public void Apply()
            {
                // z comes from the transform itself, so only its placement in the plane follows
                // the UI.
                transform.position = new Vector3(rect.position.x, rect.position.y, transform.position.z);
            }
        }

        [Serializable]
        public class VerticalLayoutGroupFactor
        {
            public VerticalLayoutGroup layoutGroup;

            /// <summary>
            /// Per-group multiplier on the banner height; example: height 100 with factor 0.5 gives
            /// spacing 50.
            /// </summary>
            public float factor = 1f;

            public void SetSpace(float value)
            {
                layoutGroup.spacing = value*factor;
            }
        }
    }
}
