/*
 * Builds a stack of parallax landscape layers (near, mid, far, veryfar and a background) as child
 * GameObjects of one container, placed for either a heaven or a hell variant, and drives them
 * together. Initialize must run first: it stores the width factors, creates and positions the
 * layers, derives each layer's width from the mid width and initializes them. After that, Location
 * sends one scroll value to all five layers, Zoom scales the container, and Width_mid or Apply
 * recompute widths and reset the four parallax layers. IsInTitanSession adds or removes an extra
 * titan layer plus a lightning clip, and Dispose tears everything down, including this component
 * and its GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.LandScape
{
    public class LandscapeLayerContainer : MonoBehaviour
    {
        LandscapeBackground bg;
        LandscapeLayer mid;
        LandscapeLayer far;
        LandscapeLayer veryfar;
        LandscapeLayer near;
        /// <summary>
        /// Holds the five base layers only; the titan layer is kept separately and is released
        /// through DisposeTitanLayer.
        /// </summary>
        List<AbstractLandscapeLayer> layers;

        /// <summary>
        /// Multipliers applied to the mid width by SetLayerWidth; they must be set before any width
        /// is derived.
        /// </summary>
        float Near;
        float Far;
        float VeryFar;
        LandscapeType Type;

        /// <summary>
        /// Zoom 0 gives scale 1 and zoom 1 gives scale 1.4.
        /// </summary>
        public readonly float MaxZoom = 0.4f;

        int width_near;
        int width_mid;
        int width_far;
        int width_veryfar;

        float zoom;

        LandscapeTitanLayer titan;
        MovieClip thunder;

        /// <summary>
        /// Always 0, so Heaven_btm and Hell_top below both come out as 0.
        /// </summary>
        private float TexHeight_half { get { return 0; } }
        /// <summary>
        /// Header edge in camera space minus the container's world z, used as the local z of the
        /// background (and titan) in heaven.
        /// </summary>
        private float Heaven_top { get { return Mathf.RoundToInt(LandScapeDefinition.HEADER_BOTTOM_CAMERA.y - transform.position.z); } }
        private float Heaven_btm { get { return Mathf.RoundToInt(TexHeight_half); } }
        private float Hell_bottom { get { return Mathf.RoundToInt(LandScapeDefinition.FOOTER_TOP_CAMERA.y - transform.position.z); } }
        private float Hell_top { get { return Mathf.RoundToInt(-TexHeight_half); } }

        /// <summary>
        /// The titan layer is not part of this check.
        /// </summary>
        internal bool IsInitialize { get { return near.IsInitialize && mid.IsInitialize && veryfar.IsInitialize && far.IsInitialize && bg.IsInitialize; } }

        /// <summary>
        /// Order matters here: the factors are stored before SetLayerWidth multiplies by them, and
        /// the layers exist before they are positioned or initialized.
        /// </summary>
        internal void Initialize(LandscapeType type, int width, float factor_veryFar, float factor_far, float factor_near)
        {
            Type = type;
            SetFactors(factor_veryFar, factor_far, factor_near);

            // The second argument becomes each layer's PreloadRange; mid and bg get 3, the rest 2.
            near = CreateLayer<LandscapeLayer>("near", 2);
            mid = CreateLayer<LandscapeLayer>("mid", 3);
            veryfar = CreateLayer<LandscapeLayer>("veryfar", 2);
            far = CreateLayer<LandscapeLayer>("far", 2);
            bg = CreateLayer<LandscapeBackground>("bg", 3);
            layers = new List<AbstractLandscapeLayer>(new AbstractLandscapeLayer[] {near, mid, far, veryfar, bg});

            // Heaven puts the background at the header edge and the other layers at Heaven_btm;
            // hell mirrors this with the footer edge and Hell_top, and the y offsets run from -0.2
            // for near to -0.6 for the background.
            if (Type == LandscapeType.HEAVEN)
            {
                bg.transform.localPosition = new Vector3(0, -0.6f, Heaven_top);
                veryfar.transform.localPosition = new Vector3(0, -0.5f, Heaven_btm);
                far.transform.localPosition = new Vector3(0, -0.4f, Heaven_btm);
                mid.transform.localPosition = new Vector3(0, -0.3f, Heaven_btm);
                near.transform.localPosition = new Vector3(0, -0.2f, Heaven_btm);
            }
            else
            {
                bg.transform.localPosition = new Vector3(0, -0.6f, Hell_bottom);
                near.transform.localPosition = new Vector3(0, -0.2f, Hell_top);
                mid.transform.localPosition = new Vector3(0, -0.3f, Hell_top);
                far.transform.localPosition = new Vector3(0, -0.4f, Hell_top);
                veryfar.transform.localPosition = new Vector3(0, -0.5f, Hell_top);
            }

            // Example: width 1000 with factors near 1.5, far 0.5 and veryfar 0.25 gives 1500,
            // 1000, 500 and 250 for near, mid, far and veryfar.
            SetLayerWidth(width);
            // The background ignores the factors and always uses twice the resource width.
            bg.Initialize(LandScapeDefinition.RESOURCE_WIDTH * 2);
            near.Initialize(width_near);
            mid.Initialize(width_mid);
            far.Initialize(width_far);
            veryfar.Initialize(width_veryfar);
        }

        /// <summary>
        /// New factors take effect only through the Width_mid setter, which resets near, mid, far
        /// and veryfar; the background keeps its width.
        /// </summary>
        internal void Apply(float factor_veryFar, float factor_far, float factor_near, int width)
        {
            SetFactors(factor_veryFar, factor_far, factor_near);
            Width_mid = width;
        }

        void SetFactors(float factor_veryFar, float factor_far, float factor_near)
        {
            VeryFar = factor_veryFar;
            Far = factor_far;
            Near = factor_near;
        }

        /// <summary>
        /// Each layer gets a new GameObject parented to this container, with Region set to the
        /// container's GameObject name in lower case.
        /// </summary>
        T CreateLayer<T>(string name, int preloadRange) where T : AbstractLandscapeLayer
        {
            var layer = new GameObject(name).AddComponent<T>();
            layer.Region = gameObject.name.ToLower();
            layer.PreloadRange = preloadRange;
            layer.transform.parent = transform;
            return layer;
        }

        internal float Location
        {
            // Reads mid only, since the setter gives every layer the same value.
            get { return mid.Location; }
            set
            {
                near.Location = value;
                mid.Location = value;
                far.Location = value;
                veryfar.Location = value;
                bg.Location = value;
            }
        }

        public int Width_mid
        {
            get { return width_mid; }
            set
            {
                // Recomputes all four widths first so each Reset receives the new value.
                SetLayerWidth(value);
                near.Reset(width_near);
                mid.Reset(width_mid);
                far.Reset(width_far);
                veryfar.Reset(width_veryfar);
            }
        }

        void SetLayerWidth(int layerMidWidth)
        {
            width_mid = layerMidWidth;
            width_near = Mathf.RoundToInt(width_mid * Near);
            width_far = Mathf.RoundToInt(width_mid * Far);
            width_veryfar = Mathf.RoundToInt(width_mid * VeryFar);
        }

        /// <summary>
        /// Chains the five preloads in the order background, mid, far, veryfar, near.
        /// </summary>
        public IEnumerator Preload()
        {
            return Routine.Serial(
                bg.Preload(),
                mid.Preload(),
                far.Preload(),
                veryfar.Preload(),
                near.Preload()
            );
        }

        internal float Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                // Only x and z are scaled; for example, zoom 0.5 gives s = 0.4 × 0.5 + 1 = 1.2.
                var s = (MaxZoom * zoom) + 1;
                transform.localScale = new Vector3(s, 1, s);
            }
        }


        /// <summary>
        /// Write-only: true builds the titan extras and false removes them.
        /// </summary>
        public bool IsInTitanSession
        {
            set
            {
                if (value)
                    CreateTitanLayer();
                else
                    DisposeTitanLayer();
            }
        }

        void CreateTitanLayer()
        {
            // Returns early when a titan layer exists, so setting true twice creates nothing new.
            if (titan != null)
                return;

            bool isHeaven = Type == LandscapeType.HEAVEN;
            titan = CreateLayer<LandscapeTitanLayer>("titan", 0);
            titan.Initialize(LandScapeDefinition.RESOURCE_WIDTH * 2);

            float depth = isHeaven ? Heaven_top : Hell_bottom;
            Vector3 rot = Type == LandscapeType.HEAVEN ? Vector3.zero : new Vector3(0, 180, 0);
            // Its y of -0.35 places the titan between the mid (-0.3) and far (-0.4) layers, at the
            // same depth as the background, and hell turns it 180 degrees about y.
            titan.transform.localPosition = new Vector3(0, -0.35f, depth);
            titan.transform.localRotation = Quaternion.Euler(rot);

            thunder = new MovieClip("swf/areamap/lightening.swf:lightening");
            // Scales the clip by screen width relative to 1024; a 2048-pixel-wide screen gives
            // scale 2.
            thunder.scaleY = thunder.scaleX = (Screen.width / 1024f);
            if (Type == LandscapeType.HEAVEN)
            {
                thunder.y = LandScapeDefinition.CameraToScreen(LandScapeDefinition.HEADER_BOTTOM_CAMERA).y;
            }
            else
            {
                thunder.rotation = 180;
                // After the 180-degree turn about its origin, the clip is moved right by the
                // screen width.
                thunder.x = Screen.width;
                thunder.y = LandScapeDefinition.CameraToScreen(LandScapeDefinition.FOOTER_TOP_CAMERA).y;
            }

            // Index 0 puts the lightning beneath the container's other children.
            AreaLabel.Container.addChildAt(thunder, 0);
        }

        /// <summary>
        /// Each part is null-checked and then cleared, so a second call does nothing.
        /// </summary>
        void DisposeTitanLayer()
        {
            if (titan != null)
                titan.Dispose();
            titan = null;

            if (thunder != null)
            {
                thunder.stop();
                thunder.parent.removeChild(thunder);
                // Also releases the lightning SWF asset, looked up by its version key.
                UniSWFUtils.DisposeSWF(AssetsVersions.Instance.GetAssetVersion(AssetType.SWF, "areamap@lightening.swf"));
                thunder = null;
            }
        }

        internal void Dispose()
        {
            // Null after the first Dispose, so a repeat call skips the layers.
            if (layers != null)
                layers.ForEach(layer => layer.Dispose());

            layers = null;

            DisposeTitanLayer();

            // Destroying the GameObject also removes the child layers parented to it.
            Destroy(this);
            Destroy(gameObject);
        }
    }
}
