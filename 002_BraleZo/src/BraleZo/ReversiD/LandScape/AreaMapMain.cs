/*
 * Drives the area-map scene. Start sets up the UniSWF stage for the labels, connects landscape
 * input to its presentation and runs a serial routine: landscape setup, label build, a wait for
 * the landscape, then IsInitialize. Static members, fed by the completed-area count stored through
 * CompleteArea, set the starting scroll position, the label states, the scroll limit and automatic
 * scrolling. OnDestroy tears down the landscape and labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using pumpkin.events;

using UnityEngine;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Routine = BraleZo.ReversiD.Utils.Routine;

namespace BraleZo.ReversiD.LandScape {
    public class AreaMapMain : MonoBehaviour {
        private static Landscape landscape;

        public static AreaMapMain Instance { get; private set; }
        public bool IsInitialize { get; private set; }

        public static int COMP_LIMIT { get; set; }

        private Routine setup;

        void Start() {
            Instance = this;
            //----
            // UniSWF初期化
            if (AreaLabel.Container == null) {
                // The stage is set up only when no label container exists; AreaLabel.Dispose
                // clears it, so each fresh scene does this again.
                UniSWFUtils.Initialize(string.Empty);
                AreaLabel.Container = UniSWFUtils.StageRef;
            }

            landscape = GameObject.Find("landscape").GetComponent<Landscape>();

            this.MediateLandscape();

            // The steps run in order, and IsInitialize only becomes true after the labels are
            // built and the landscape reports it is initialized.
            setup = Routine.Serial(landscape.Initialize(), // ランドスケープ初期化
                                    AreaLabel.Build(),     // ラベル要素を作成
                                    WaitLandscape(),       // ランドスケープ初期化終了を待つ
                                    Routine.Func(delegate {
                                                     IsInitialize = true;
                                                 })
                                    );
            StartCoroutine(setup);

        }

        /**
         * ランドスケープオブジェクトが見つかるまで待つメソッド
         */
        static IEnumerator WaitLandscapeObj() {
            while (landscape == null) {
                yield return null;
            }
        }

        /**
         * ランドスケープ初期化終了を待つメソッド
         */
        IEnumerator WaitLandscape() {
            while (!landscape.IsInitialized) {
                yield return null;
            }
        }

        private void MediateLandscape() {
            LandscapeInteraction.LandscapeChangedHandler += LandscapePresentation.OnLandscapeChange;
            LandscapeInteraction.LandscapeAreaSelectedHandler += LandscapePresentation.OnLandscapeAreaSelected;
        }

        private void UnMediateLandscape() {
            LandscapeInteraction.LandscapeChangedHandler -= LandscapePresentation.OnLandscapeChange;
            LandscapeInteraction.LandscapeAreaSelectedHandler -= LandscapePresentation.OnLandscapeAreaSelected;
        }

        private static int _compArea;

        /// <summary>
        /// Stores the count for SetUpScrollLimit and AutoScroll and sets the landscape's starting
        /// location just short of the completed area.
        /// </summary>
        public static int CompleteArea {
            set {
                _compArea = value;
                var scrollInfo = GetScrollInfo(_compArea);
                Landscape.BeginningLocation = scrollInfo["begin"];
            }
        }

        public static IEnumerator ScrollTargetArea(int targetArea) {
            return Routine.Serial(WaitLandscapeObj(),
                                  Routine.Lazy(() => AutoScroll(targetArea))
            );
        }

        public static IEnumerator SetUpScrollLimit() {
            // _compArea is read when this is called, so CompleteArea must be set first; the label
            // states wait for initialization and then the limit is applied.
            return Routine.Serial(SetAreaLabels(_compArea),
                                  SetLimitScroll(_compArea)
            );
        }

        private static Dictionary<string, float> GetScrollInfo(int destArea) {
            // Two areas share one map position: destArea 5 gives 5/2 = 2, so num is 3 and dest is
            // AREAS[2]; 20 gives 11, clamped to 10. Begin sits 0.2 before dest.
            var num = Mathf.FloorToInt(destArea / 2) + 1;
            num = Mathf.Clamp(num, 0, 10);
            var dest = LandScapeDefinition.AREAS[num - 1];
            var begin = dest - 0.2f;

            return new Dictionary<string, float>{
                                                    {"begin", begin}, 
                                                    {"dest", dest}
                                                };
        }

        private static IEnumerator SetAreaLabels(int compArea) {
            while (Instance == null) {
                yield return null;
            }
            while (Instance.IsInitialize == false) {
                yield return null;
            }
            AreaLabel.CompleteArea = compArea;
        }

        private static IEnumerator SetLimitScroll(int compArea) {
            // For compArea 3 with COMP_LIMIT 20: ceil(1.5) = 2 and ceil(10) − 1 = 9, so areaLimit
            // is 2. Counts of 19 or more use 1, and counts below 1 use AREAS[0].
            var areaLimit = Mathf.Min(Mathf.CeilToInt(compArea / 2.0f), Mathf.CeilToInt(COMP_LIMIT / 2.0f) - 1);
            float limit =
                (compArea >= 1) ? (compArea < 19) ? LandScapeDefinition.AREAS[areaLimit] : 1 : LandScapeDefinition.AREAS[0];

            // An odd count stops 0.05 short of the next map position (3 gives AREAS[2] − 0.05),
            // except at COMP_LIMIT − 1.
            if (compArea % 2 == 1 && compArea != COMP_LIMIT - 1) {
                limit -= 0.05f;
            }
            landscape.scrollLimit = limit;

            yield return null;
        }

        private static IEnumerator AutoScroll(int destArea) {
            // Only areas 1 to 20 that are at most one past the completed count can be targeted;
            // others log an error and run an empty routine.
            if (destArea < 1 || destArea > 20 || destArea > (_compArea + 1)) {
                Debug.LogError(String.Format("指定したエリア<<{0}>>はスクロール範囲外です. range1~{1}", destArea, _compArea));
                return Routine.Empty();
            }
            // Scrolls from 0.2 before to the map position of destArea − 1, so areas 4 and 5 both
            // land on AREAS[1].
            var scrollInfo = GetScrollInfo(destArea - 1);
            return LandscapeUtils.MoveTo(landscape, scrollInfo["begin"], scrollInfo["dest"], 0.05f);
        }

        public static void ToPrevArea() {
            ToArea(-1);
        }

        public static void ToNextArea() {
            ToArea(1);
        }

        private static void ToArea(Int32 direction) {
            if (landscape == null) return;

            float c = landscape.Location;
            float near = LandscapeUtils.GetNearestArea(c, 0);
            float dest = near + LandScapeDefinition.AREA_UNIT * direction;
            // Steps one area unit from the nearest area, clamped between the first and tenth area,
            // and starts a move only when the destination differs from the current location.
            dest = Mathf.Clamp(dest, LandScapeDefinition.AREA_1, LandScapeDefinition.AREA_10);

            if (c != dest)
                UnityUtils.StartCoroutine(LandscapeUtils.MoveTo(landscape, c, dest, 0.05f));
        }

        private void OnDestroy() {
            // Any exception during teardown is logged, and GC.Collect still runs afterwards.
            try {
                IsInitialize = false;
                if (setup != null) setup.Stop();
                LandscapeInteraction.Dispose();
                this.UnMediateLandscape();

                LandscapeUtils.Dispose();
                LandscapePresentation.Dispose();
                LandscapeParticle.Dispose();
                landscape.Dispose();

                AreaLabel.Dispose();

                Destroy(this);
                Destroy(gameObject);

                LandscapeTextureManager.Dispose();
            } catch (Exception e) {
                Debug.LogError(e);
            }
            GC.Collect();
        }
    }
}
