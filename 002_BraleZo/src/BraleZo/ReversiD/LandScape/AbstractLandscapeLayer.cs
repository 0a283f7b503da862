/*
 * Manages one landscape layer made of two plane objects loaded from an asset bundle, and the
 * preloading of its tile textures. Initialize first calls Reset to derive the plane size, tile
 * count and camera-space image width from a resource width. It then asynchronously instantiates
 * the head and tail planes and marks the layer initialized once both exist. Preload builds one
 * texture entry per tile, named from Region and the object name, and caches, one after another,
 * those not already in storage. Region should therefore be set before Preload. Dispose clears the
 * flag, then destroys the plane materials, this component and its game object.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.LandScape
{
    public class AbstractLandscapeLayer : MonoBehaviour
    {
        /// <summary>
        /// Static, so the counter is shared by every layer; each Initialize takes two values,
        /// giving every plane a distinct name.
        /// </summary>
        protected static int planeID = 0;
        protected string texName;
        internal int PreloadRange;

        protected int Tiles;
        protected int camCoordImgWidth;

        protected GameObject img_head;
        protected GameObject img_tail;

        protected float location;
        protected string plane_resourceName = "Plane";

        internal string Region { set { this.texName = string.Format("{0}_{1}", value, gameObject.name); } }
        internal bool IsInitialize { get; private set; }
        internal float Size { get; private set; }

        public virtual void Initialize(int resource_width, Action callback = null)
        {
            Reset(resource_width);

            StartCoroutine(AssetBundleUtils.GetAreaMapMisc(bundle =>
            {
                var scale = new Vector3(Size, 0, Size);

                img_head = Instantiate(bundle.Load(plane_resourceName)) as GameObject;
                img_head.name = planeID.ToString();
                img_head.renderer.material.name = "img_head" + planeID;
                img_head.transform.parent = transform;
                img_head.transform.localScale = scale;

                planeID++;

                img_tail = Instantiate(bundle.Load(plane_resourceName)) as GameObject;
                img_tail.name = planeID.ToString();
                img_tail.renderer.material.name = "img_tail" + planeID;
                img_tail.transform.parent = transform;
                img_tail.transform.localScale = scale;

                planeID++;

                if (callback != null) { callback(); }

                // The flag is set only after the callback runs, so the callback still sees
                // IsInitialize as false.
                IsInitialize = true;
            }));
        }

        internal virtual void Reset(int resource_width)
        {
            Size = Mathf.RoundToInt(LandScapeDefinition.TEXTURE_WIDTH_SCREEN);
            // For example, a resource_width of 2.5 times RESOURCE_WIDTH rounds up to 3 tiles.
            Tiles = Mathf.CeilToInt((float)resource_width / (float)LandScapeDefinition.RESOURCE_WIDTH); // 画面分のテスクチャを敷き詰めるために必要なファイルの枚数
            // Converts resource_width into plane units at Size per RESOURCE_WIDTH.
            camCoordImgWidth = Mathf.RoundToInt(Size / LandScapeDefinition.RESOURCE_WIDTH * resource_width);
        }

        private List<LandscapeTexture> CreateTextures()
        {
            // Tiles are numbered from 1 to Tiles; a Tiles of zero gives an empty list.
            return Enumerable.Range(1, Tiles).Select(i => LandscapeTexture.Create(this.texName, i)).ToList();
        }

        internal IEnumerator Preload()
        {
            var preloads = CreateTextures().Where(ltex => !ltex.HasBundleInsideStorage).ToList();

            // preload の行
            if (preloads.Count > 1)
            {
                Debug.Log("required preloading...");
                preloads.ForEach(ltex => Debug.Log(ltex.BundleURL));
            }


            // The caller must run the returned routine for caching to happen.
            return preloads.Count != 0
                ? Routine.Serial(preloads.Select(ltex => ltex.Cache()).ToArray())
                : Routine.Empty();
        }

        public virtual float Location
        {
            get { return this.location; }
            // Out-of-range values are clamped, so 1.3 becomes 1.
            set { this.location = Mathf.Clamp(value, 0f, 1f); }
        }

        public void Dispose()
        {
            IsInitialize = false;

            if (img_head != null) Destroy(img_head.renderer.material);
            if (img_tail != null) Destroy(img_tail.renderer.material);

            Destroy(this);
            Destroy(gameObject);
        }
    }
}
