/*
 * Gives shared access to the main scene's 2D and 3D layer GameObjects, stages and display layers.
 * Every accessor reads MainScene.Instance.LayerInfo at call time, so they depend on the main scene
 * instance existing. The methods activate or deactivate those layers, switch mouse and touch input
 * on the 2D overlay cameras, and convert between world and screen coordinates through UnityUtils.
 * The touch methods catch exceptions and log them as warnings so a failure does not propagate to
 * the caller. TestGUI is an IMGUI panel for toggling layers by hand.
 */
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class CameraHelper
    {
        /// <summary>
        /// These two flags change only in TestGUI, so they reflect the last toggle made there, not
        /// calls to Activate2Ds or Activate3Ds from elsewhere.
        /// </summary>
        private static bool actived_3d_all;
        private static bool actived_2d_all = true;

        public static void EnableAllTouch(bool enable)
        {
            // Covers the front and back 2D cameras only; Foreground2D is not included.
            EnableFront2DTouch(enable);
            EnableBack2DTouch(enable);
        }

        public static void EnableFront2DTouch(bool enable)
        {
            // Catching here lets EnableAllTouch still reach the back camera when the front one
            // fails.
            try
            {
                EnableTouch(Front2D, enable);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        public static void EnableBack2DTouch(bool enable)
        {
            try
            {
                EnableTouch(Back2D, enable);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        public static void EnableTouch(GameObject gameObject, bool enable)
        {
            try
            {
                // Mouse and touch are always set to the same value. An exception, for example from
                // a null gameObject, is logged as a warning instead of thrown.
                gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().enableMouse = enable;
                gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().enableTouch = enable;
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        public static GameObject Foreground2D
        {
            get { return Layers.Foreground2D; }
        }

        public static GameObject Front2D
        {
            get { return Layers.Front2D; }
        }

        public static GameObject Back2D
        {
            get { return Layers.Back2D; }
        }

        public static GameObject Front3D
        {
            get { return Layers.Front3D; }
        }

        public static GameObject Back3D
        {
            get { return Layers.Back3D; }
        }

        public static Stage Foreground2DStage
        {
            get { return Layers.Foreground2DStage; }
        }

        public static Stage Front2DStage
        {
            get { return Layers.Front2DStage; }
        }

        public static Stage Back2DStage
        {
            get { return Layers.Back2DStage; }
        }

        public static DisplayObjectContainer BgLayer
        {
            // The display layers come from LayerInfo.LayerAt keyed by a MainLayer value.
            get { return Layers.LayerAt(MainLayer.BG); }
        }

        public static DisplayObjectContainer AlertLayer
        {
            get { return Layers.LayerAt(MainLayer.ALERT); }
        }

        public static DisplayObjectContainer ModalLayer
        {
            get { return Layers.LayerAt(MainLayer.MODAL); }
        }

        public static DisplayObjectContainer PvPReadyLayer
        {
            get { return Layers.LayerAt(MainLayer.PVP_READY); }
        }

        public static DisplayObjectContainer UILayer
        {
            get { return Layers.LayerAt(MainLayer.UI); }
        }

        public static MainSceneLayer Layers
        {
            get { return MainScene.Instance.LayerInfo; }
        }

        public static int Front3DLayer
        {
            // A Unity layer number (0 to 31) taken from the Front3D object, not a GameObject.
            get { return Front3D.layer; }
        }

        public static int Back3DLayer
        {
            get { return Back3D.layer; }
        }

        public static void ActivateMain(bool active)
        {
            // Deactivating the MainScene GameObject also deactivates everything beneath it in the
            // hierarchy.
            MainScene.Instance.gameObject.SetActive(active);
        }

        public static void Activate3Ds(bool active)
        {
            Front3D.SetActive(active);
            Back3D.SetActive(active);
        }

        public static void Activate2Ds(bool active)
        {
            // Front, back and foreground 2D are switched; the 3D layers are untouched.
            ActivateFront2D(active);
            ActivateBack2D(active);
            ActivateForeground2D(active);
        }

        public static void ActivateFront2D(bool active)
        {
            Front2D.SetActive(active);
        }

        public static void ActivateBack2D(bool active)
        {
            Back2D.SetActive(active);
        }

        public static void ActivateForeground2D(bool active)
        {
            Foreground2D.SetActive(active);
        }

        /// <summary>
        /// スクリーン座標まるペケに対応したスクリーン座標を返す。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static Vector2 ToScreen(float x, float y, Camera camera)
        {
            var v = new Vector2(x, y);
            // x and y are treated as world coordinates and converted to screen coordinates by
            // UnityUtils.WorldToScreen with the given camera.
            return UnityUtils.WorldToScreen(v, camera);
        }

        public static Vector2 ToScreen(DisplayObject mc, Camera camera, float offsetX = 0, float offsetY = 0)
        {
            // Uses the display object's own x and y plus the offsets, so with zero offsets it
            // converts the object's position.
            return ToScreen(mc.x + offsetX, mc.y + offsetY, camera);
        }

        /// <summary>
        /// スクリーン座標まるペケに対応したワールド座標を返す。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static Vector3 ToWorld(float x, float y, Camera camera)
        {
            var v = new Vector2(x, y);
            // Converts from screen to world with UnityUtils.ScreenToWorld and returns the result
            // as a Vector3.
            return UnityUtils.ScreenToWorld(v, camera);
        }

        public static void TestGUI()
        {
            // GUI.Button draws and reports clicks only when called from OnGUI. The buttons are 100
            // by 40, in two rows at y 0 and y 50.
            if (GUI.Button(new Rect(0, 0, 100, 40), "2D All : " + actived_2d_all))
            {
                actived_2d_all = !actived_2d_all;
                Activate2Ds(actived_2d_all);
            }

            if (GUI.Button(new Rect(100, 0, 100, 40), "3D All : " + actived_3d_all))
            {
                actived_3d_all = !actived_3d_all;
                Activate3Ds(actived_3d_all);
            }

            // The second row reads activeSelf directly, so its labels show the real state of each
            // layer.
            if (GUI.Button(new Rect(0, 50, 100, 40), "2D Front : " + Front2D.activeSelf))
            {
                ActivateFront2D(!Front2D.activeSelf);
            }

            if (GUI.Button(new Rect(100, 50, 100, 40), "2D Back : " + Back2D.activeSelf))
            {
                ActivateBack2D(!Back2D.activeSelf);
            }

            if (GUI.Button(new Rect(200, 50, 100, 40), "2D Fore : " + Foreground2D.activeSelf))
            {
                ActivateForeground2D(!Foreground2D.activeSelf);
            }
        }
    }
}
