/*
 * Builds and drives the area map. Initialize loads one layout per reachable area, which is cleared
 * count + 2 capped at the maximum. It then builds every landscape's sprite layers from the last
 * layout, creates labels, backgrounds and particles per area, limits the scroll width, registers
 * the scroll handlers and unloads the area map bundle. Navigation methods pick a target layout and
 * run the SelectArea coroutine. That coroutine scrolls to the area's center and may zoom all
 * landscapes, raising will/did events around each step. Every navigation call first stops running
 * coroutines, so a new request cancels one in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using pumpkin.display;
using Sprite = UnityEngine.Sprite;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapMain : MonoBehaviour
    {
        public class AreaEvent : UnityEvent<int> { }

        [SerializeField]
        EventSystem m_EventSystem;

        [SerializeField]
        AreaMapLandscape[] m_Landscapes;

        [SerializeField]
        AreaMapLayerScroll m_LayerScroll;

        /// <summary>
        /// Kept for the cleared count and per-area flags that CreateArea reads.
        /// </summary>
        ImmutableBattleAreaListModel m_AreaListModel;
        /// <summary>
        /// Index i holds the layout loaded for area number i + 1; SelectArea(int) relies on this
        /// order.
        /// </summary>
        List<AreaMapAreaLayout> m_AreaLayouts = new List<AreaMapAreaLayout>();

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        [System.NonSerialized]
        public AreaEvent onWillScrollToArea = new AreaEvent();
        [System.NonSerialized]
        public AreaEvent onDidScrollToArea = new AreaEvent();
        [System.NonSerialized]
        public AreaEvent onWillZoomInArea = new AreaEvent();
        [System.NonSerialized]
        public UnityEvent onDidZoomOutArea = new UnityEvent();

        ////////////////////////////////////////////////////////////////////////

        public bool inputEnabled { get { return m_EventSystem.enabled; } set { m_EventSystem.enabled = value; } }

        public AreaMapLayerScroll.OnScroll onScroll { get { return m_LayerScroll.onScroll; } }
        public bool canMoveLeft { get { return m_LayerScroll.CanMoveLeft(); } }
        public bool canMoveRight { get { return m_LayerScroll.CanMoveRight(); } }

        public AreaMapLabel firstAreaLabel { get { return m_Landscapes[0].labelRects.firstLabel; } }

        public IEnumerator Initialize(ImmutableBattleAreaListModel areaListModel, pumpkin.display.DisplayObjectContainer labelContainer)
        {
            Resources.UnloadUnusedAssets();

            if (m_EventSystem == null)
                m_EventSystem = EventSystem.current;
            m_AreaListModel = areaListModel;
            // Example: 3 cleared areas out of 10 load 5 layouts; 9 cleared out of 10 loads all 10.
            var areaLen = Mathf.Min(areaListModel.ClearedAreaCount + 2, areaListModel.MaxAreaCount);

            for (int i = 0; i < areaLen; i++)
            {
                var areaReq = AssetBundleUtils.LoadAreaMapAreaLayout(i + 1);
                yield return areaReq;
                // On a load failure the bundle is unloaded and Initialize ends before any layers
                // are built or scrolling is enabled.
                if (areaReq.error != null)
                {
                    //エラー
                    Debug.LogError("AreaMap layout load failed for area " + (i + 1) + ": " + areaReq.error);
                    AssetBundleUtils.UnloadAreaMap();
                    yield break;
                }
                else
                {
                    m_AreaLayouts.Add(areaReq.GetAsset<AreaMapAreaLayout>());
                }
            }

            // The last reachable layout alone decides which layers every landscape gets and how
            // far the map scrolls; at least one layout must have loaded.
            var lastAreaLayout = m_AreaLayouts[areaLen - 1];

            foreach (var landscape in m_Landscapes)
            {
                foreach (var layerTextures in lastAreaLayout.layerTextures)
                {
                    // Layers are built one after another, each waiting for its sprite loads.
                    yield return StartCoroutine(CreateLayer(landscape, layerTextures.layerLayout, layerTextures.textures.Length));
                }

                landscape.labelRects.container = labelContainer;
                // Clicking a label scrolls to that area and zooms in (state true).
                landscape.labelRects.onLabelClick.AddListener(areaId => SelectArea(areaId, true));
            }

            for (int i = 0; i < areaLen; i++)
            {
                CreateArea(i);
            }

            // スクロールリミット＆奥行きの適応
            var baseLayerLayout = lastAreaLayout.layerTextures[0].layerLayout;
            // The first layer entry of the last layout serves as the base width for the scroll
            // limit.
            SetScrollLimit(lastAreaLayout, baseLayerLayout);

            EnableScroll();

            // Starts at the left edge; the setter also raises onScroll.
            m_LayerScroll.position = 0f;

            AssetBundleUtils.UnloadAreaMap();
        }

        IEnumerator CreateLayer(AreaMapLandscape landscape, AreaMapLayerLayout layerLayout, int length)
        {
            var layer = landscape.CreateLayer(layerLayout.name, layerLayout.width);
            for (int i = 0; i < length; i++)
            {
                var id = i + 1;

                var renderer = landscape.CreateLayerSprite(layer, id, layerLayout.order);
                var request = AssetBundleUtils.LoadAreaMapSprites(renderer.name);
                yield return request;

                var sprites = request.GetAssets<Sprite>();

                // Picks the sprite whose name equals the landscape's env; if none matches,
                // Array.Find returns null and the renderer gets no sprite.
                var sprite = Array.Find(sprites, s => s.name == landscape.env.ToString());

                renderer.sprite = sprite;
            }
        }

        void SetScrollLimit(AreaMapAreaLayout lastAreaLayout, AreaMapLayerLayout baseLayerLayout)
        {
            // Example: a last center of 4000 gives 4512, so the base width 6000 is cut to 4512.
            // The ratio is 0.752, and a layer with resourceWidth 3000 is limited to 2256, so every
            // layer stops in proportion.
            var limitRightAndWidth = lastAreaLayout.center + 1024 / 2;
            var totalWidth = Mathf.Min(baseLayerLayout.width, limitRightAndWidth);
            m_LayerScroll.totalWidth = totalWidth;

            var ratio = (float)m_LayerScroll.totalWidth / (float)baseLayerLayout.width;
            // Only active AreaMapLayer components are found by this overload.
            var rects = GetComponentsInChildren<AreaMapLayer>();
            foreach (var rect in rects)
            {
                rect.limitWidth = Mathf.FloorToInt(rect.resourceWidth * ratio);
            }
        }

        void EnableScroll()
        {
            // add handlers to layer scroll
            foreach (var handler in m_LayerScroll.GetComponentsInChildren<IAreaMapScrollHandler>())
            {
                // Each handler's GameObject becomes an ExecuteEvents target for
                // AreaMapLayerScroll.
                m_LayerScroll.targets.Add((handler as Component).gameObject);
            }
        }

        void CreateArea(int i)
        {
            // create area objects
            var areaLayout = m_AreaLayouts[i];
            var areaId = areaLayout.GetId();

            // The landscape is chosen by matching env; the area's label, background and particles
            // go onto it.
            var landscape = Array.Find(m_Landscapes, land => land.env == areaLayout.env);

            // Example: with 3 cleared areas, ids 1–3 are cleared, id 4 is unlocked but not
            // cleared, and higher ids are locked.
            var isCleared = areaId <= m_AreaListModel.ClearedAreaCount;
            var isUnLock = areaId <= m_AreaListModel.ClearedAreaCount + 1;
            // GetAreaModel returns null when the index lookup throws, so isNew is false for such
            // areas.
            var model = GetAreaModel(i);
            var isNew = model != null && model.Flag == BattleFlag.NEW;

            var labelMovie = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST_AREAS, "label_" + areaLayout.env.ToString().ToLower());
            var areaMovie = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST_AREAS, "Area_" + areaId);

            landscape.labelRects.CreateLabel(areaId, labelMovie, areaMovie, areaLayout.labelPosition.x, areaLayout.labelPosition.y, isCleared, isUnLock, isNew);
            landscape.CreateBackground(areaLayout.background, areaId, areaLayout.center);

            foreach (var particlePosition in areaLayout.particles)
            {
                landscape.CreateParticle(particlePosition.particle, particlePosition.position.x, particlePosition.position.y);
            }
        }

        ImmutableBattleAreaModel GetAreaModel(int index)
        {
            try
            {
                return m_AreaListModel[index];
            }
            catch
            {
                return null;
            }
        }

        // 新しい月ボタン、古い月ボタン、エリア選択からの操作
        public void ScrollToNextArea()
        {
            if (!inputEnabled)
                return;

            // The 10-pixel tolerance skips the area already centered. With no area further right,
            // the target is null and SelectArea only zooms out if something is zoomed.
            var targetArea = m_AreaLayouts.Find(area => area.center > m_LayerScroll.centerPosition + 10);
            StopAllCoroutines();
            StartCoroutine(SelectArea(targetArea, false));
        }

        public void ScrollToPrevArea()
        {
            if (!inputEnabled)
                return;

            // Mirror of ScrollToNextArea: the closest area more than 10 pixels left of the screen
            // center.
            var targetArea = m_AreaLayouts.FindLast(area => area.center < m_LayerScroll.centerPosition - 10);
            StopAllCoroutines();
            StartCoroutine(SelectArea(targetArea, false));
        }

        public void SelectArea(int areaId, bool state = false)
        {
            // areaId is 1-based; an id outside the loaded layouts throws
            // ArgumentOutOfRangeException.
            var targetArea = m_AreaLayouts[areaId - 1];
            StopAllCoroutines();
            StartCoroutine(SelectArea(targetArea, state));
        }

        public void UnSelectArea()
        {
            StopAllCoroutines();
            // A null target skips scrolling, so this only zooms out when some landscape is zoomed.
            StartCoroutine(SelectArea(null, false));
        }

        IEnumerator SelectArea(AreaMapAreaLayout targetArea, bool state)
        {
            if (targetArea != null)
            {
                onWillScrollToArea.Invoke(targetArea.GetId());
                yield return StartCoroutine(m_LayerScroll.ScrollTo(targetArea.center));
                onDidScrollToArea.Invoke(targetArea.GetId());
            }

            var hasZoomedLandscape = Array.Exists(m_Landscapes, land => land.zoomed);

            // Zoom in needs state true and a target; zoom out needs state false and at least one
            // zoomed landscape; any other combination ends after the scroll.
            if ((state && targetArea != null) || (!state && hasZoomedLandscape))
            {
                if (state)
                {
                    onWillZoomInArea.Invoke(targetArea.GetId());
                }

                // All landscapes zoom concurrently, but only the last started coroutine is
                // awaited; with no landscapes, yielding null waits one frame.
                Coroutine zoomCoroutine = null;
                foreach (var landscape in m_Landscapes)
                {
                    zoomCoroutine = StartCoroutine(landscape.Zoom(state));
                }
                yield return zoomCoroutine;

                if (!state)
                {
                    onDidZoomOutArea.Invoke();
                }
            }
        }

        public void Destroy()
        {
            // Calls UnityEngine.Object.Destroy on the whole map GameObject, not on this component
            // alone.
            Destroy(gameObject);
        }
    }
}
