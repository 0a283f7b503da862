/*
 * Static helpers that create a canvas, build objects by type and remove UI objects from the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using obvato.unity.ui.uGUIProvider.Core;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;

namespace obvato.unity.ui.uGUIProvider
{
    public class nGUIUtils
    {
        public static uGUICanvas Initialize()
        {
            uGUICanvas mainCanvas = new uGUICanvas();
            return mainCanvas;
        }

        /// <summary>
        /// default(T) is null for reference types, so classes are made with new T(). Value types
        /// come back as their default value without a constructor call.
        /// </summary>
        public static T Build<T>() where T : new()
        {
            T obj = default(T);
            if (obj != null)
            {
                obj = default(T);
            }
            else
            {
                obj = new T();
            }

            return obj;
        }

        public static T Build<T, Canvas>(Canvas canvas)
        {
            // Canvas here is the method's own type parameter, not UnityEngine.Canvas. If T has no
            // public constructor taking exactly that type, GetConstructor returns null and the
            // Invoke call then throws.
            var ctor = typeof(T).GetConstructor(new Type[] { typeof(Canvas) });
            return (T)ctor.Invoke(new object[] { canvas });
        }

        public static void DestroyUGUIObject()
        {
            //Find EventSystem
            GameObject eventSys = GameObject.Find("EventSystem");
            if (eventSys != null)
            {
                GameObject.Destroy(eventSys);
            }
            //Find Canvas in Scene
            Canvas[] canvasList = GameObject.FindObjectsOfType<Canvas>();
            foreach (Canvas can in canvasList)
            {
                GameObject.Destroy(can.gameObject);
            }
        }
    }
}
