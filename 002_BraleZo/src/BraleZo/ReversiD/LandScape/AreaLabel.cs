/*
 * Builds and positions the clickable area labels on the landscape map. Heaven and hell labels are
 * created from a JSON asset, and each one gets an AreaLabelController that moves it to the
 * projected screen position of its area whenever LandscapePresentation raises a scroll event. A
 * separate TITAN label is placed at a fixed screen spot and shows a title, a count, a time string
 * and a character thumbnail. All labels share one static container. Static members handle fading,
 * hit testing and the cleared, active and visible state per area, and the container must be set
 * before any label is created.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;

using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using pumpkin.geom;
using pumpkin.text;

using System.Collections.Generic;
using UnityEngine;


using SimpleJSON;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

using Rect = UnityEngine.Rect;
using Color = UnityEngine.Color;
using Routine = BraleZo.ReversiD.Utils.Routine;

namespace BraleZo.ReversiD.LandScape {
    public class AreaLabel : Sprite {
        /// <summary>
        /// One alpha tween shared by all labels; Show and Hide stop the running one before starting
        /// another, so only one fade runs at a time.
        /// </summary>
        static Tween showing;

        private MovieClip bg;
        private MovieClip tx;
        private MovieClip label_clear;
        private readonly MovieClip label_new;
        private AreaLabelController alc;

        private DisplayObjectContainer titleContainer;
        private DisplayObjectContainer restContainer;
        private DisplayObjectContainer restTimeContainer;
        private DisplayObjectContainer thumbContainer;

        /// <summary>
        /// Create adds AllLabelContainer to this container, so it has to be assigned first;
        /// AreaMapMain sets it to the UniSWF stage.
        /// </summary>
        public static DisplayObjectContainer Container { get; set; }

        public static IEnumerator Build() {
            return AssetBundleUtils.GetAreaMapMisc((bundle) => {
                //----
                // parse json
                var acstTxt = bundle.Load("areamap", typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
                var node = JSON.Parse(acstTxt.text);
                // Each JSON entry yields two labels, heaven first and then hell, so the
                // container's children alternate between the two environments in JSON order.
                foreach(JSONNode child in node.Childs) {
                    BuildLabels(child, Env.HEAVEN);
                    BuildLabels(child, Env.HELL);
                }
                // The controllers created above only place their labels when a scroll event
                // arrives, so one is raised here to place them right away.
                LandscapePresentation.DispatchScrollEvent();
            });
        }

        private static void BuildLabels(JSONNode node, Env env) {
            var envNode = node[env.ToString().ToLower()];
            // Offsets are stored as integer hundredths: a JSON value of 25 becomes 0.25, which the
            // controller later multiplies by the screen width or content height.
            Create(env, node["area"].AsInt, envNode["labelOffsetX"].AsInt * 0.01f, envNode["labelOffsetY"].AsInt * 0.01f);
        }

        /// <summary>
        /// Destroys every label, including any titan label, and rebuilds the heaven and hell labels
        /// from the bundle. Destroying a label disposes its controller, which also clears the titan
        /// flag; the flag is cleared again here.
        /// </summary>
        public static void DisposeTitan() {
            DisposeLabels();
            UnityUtils.StartCoroutine(Build());
            AreaLabelController.IsIsTitanSession = false;
        }

        public static AreaLabel BuildTitan(Env env) {
            var lbName = "titan" + env;
            // A titan label is looked up by name, so a second call with the same env returns the
            // existing label instead of creating another.
            AreaLabel lbTitan = AllLabelContainer.getChildByName<AreaLabel>(lbName);
            if(lbTitan != null) return lbTitan;
            // The constructor names it "label_TITAN0"; it is renamed so that the lookup above
            // finds it on later calls.
            lbTitan = Create(Env.TITAN, 0, 0, 0);
            lbTitan.name = lbName;

			lbTitan.x = Screen.width / 2;
			// The label is centred horizontally, just under the header for HEAVEN and just above
			// the footer otherwise. It has no controller, so scrolling never moves it.
			lbTitan.y = env == Env.HEAVEN ? LandScapeDefinition.HEADER_HEIGHT_SCREEN * 1.5f : Screen.height - LandScapeDefinition.FOOTER_HEIGHT_SCREEN * 1.65f;

			// While this flag is set, every heaven and hell controller shifts its label by half
			// the titan height (see TitanOffset).
			AreaLabelController.IsIsTitanSession = true;

            return lbTitan;
        }

        //********************************************************************************
        // set prop
        //********************************************************************************
        internal static int CompleteArea {
            set {
                // Accepts 0 to 20 completed areas, and never more than the number of labels that
                // exist.
                if (value < 0 || value > 20) {
                    Debug.LogWarning("invalid area.");
                    return;
                }
                if (AllLabelContainer == null) {
                    Debug.LogWarning("tring to set CompleteArea prop before building AreaLabel.");
                    return;
                }
                if (AllLabelContainer.numChildren < value) {
                    Debug.LogWarning("invalid area.");
                    return;
                }

                // The index i is 1-based and follows container child order. For value 3 with
                // COMP_LIMIT 20: children 1–3 are cleared, 1–4 are active (clickable), 1–5 are
                // visible, and the rest are hidden.
                for (int i = 1; i <= AllLabelContainer.numChildren; i++) {
                    AreaLabel label = AllLabelContainer.getChildAt<AreaLabel>(i - 1);
                    label.IsClear = (i <= value);
                    label.IsActive = (i <= Mathf.Min(value + 1, AreaMapMain.COMP_LIMIT));
                    label.visible = (i <= Mathf.Min(value + 2, AreaMapMain.COMP_LIMIT));
                }
            }
        }

        public static DisplayObjectContainer AllLabelContainer { get; private set; }

        public static AreaLabel Create(Env env, int area, float offsetX, float offsetY) {
            // The shared container is created lazily on the first label and lives until Dispose.
            if (AllLabelContainer == null) {
                AllLabelContainer = new DisplayObjectContainer();
                AreaLabel.Container.addChild(AllLabelContainer);
            }

            var label = new AreaLabel(new MovieClip("swf/areamap.swf:label_" + env.ToString().ToLower()), env, area, offsetX, offsetY);
            // Labels are authored at one size and scaled by the layout factor so they match the
            // screen.
            label.scaleX = label.scaleY = LayoutUtils.SCALE_X;
            AllLabelContainer.addChild(label);
            return label;
        }

        public static void Dispose() {
            // Does nothing when no label was ever built. Otherwise it nulls both containers, so
            // the next AreaMapMain.Start sets up UniSWF again.
            if (AllLabelContainer == null) return;

            DisposeLabels();
            DisposeContainer();
            AssetBundleUtils.DisposeAreaMapBundle();

            if (showing != null) showing.Stop();
        }

        private static void DisposeContainer() {
            AreaLabel.Container.removeChild(AllLabelContainer);
            AreaLabel.Container = null;
            AllLabelContainer = null;
        }

        private static void DisposeLabels() {
            UniSWFUtils.getAllChildren<AreaLabel>(AllLabelContainer).ForEach(delegate(AreaLabel label) {
                label.Destroy();
            });
        }


        // animation
        public static void Hide() {
            StopShowingAnim();
            // Fades the whole label layer from alpha 1 to 0 over 0.2 seconds.
            showing = Tween.Create(
                        1, 0, 0.2f, 0,
                        Easing.easeOutQuad).OnUpdate(delegate(float v) {
                            AllLabelContainer.alpha = v;
                        });
            showing.Play();
        }

        public static void Show() {
            StopShowingAnim();
            showing = Tween.Create(
                        0, 1, 0.3f, 0,
                        Easing.easeInOutQuad).OnUpdate(delegate(float v) {
                            // The fade-in stops itself if the labels are disposed while it runs.
                            if (AllLabelContainer != null) AllLabelContainer.alpha = v;
                            else showing.Stop();
                        });
            showing.Play();
        }

        private static void StopShowingAnim() {
            if (showing != null) showing.Stop();
            showing = null;
        }

        // utils
        public static AreaLabel HitTest(Vector2 loc) {
            // Unity screen input has its origin at the bottom left, while the display list has it
            // at the top left, so y is flipped before testing.
            loc.y = Screen.height - loc.y;
            return UniSWFUtils.getAllChildren<AreaLabel>(AllLabelContainer)
                .FirstOrDefault((label) => {
                    // Only active, visible labels can be hit, and the first one in child order
                    // whose box contains the point is returned, or null.
                    if (!label.IsActive) return false;
                    if (!label.visible) return false;
                    var bounds = label.getBounds(AllLabelContainer);
                    // The bounds are recentred on the label's x/y, which treats the label's
                    // position as its centre.
                    bounds.x = label.x - bounds.width / 2f;
                    bounds.y = label.y - bounds.height / 2f;
                    return bounds.contains(loc.x, loc.y);
                });
        }

        // props
        public Env Env { get; private set; }

        // constructor
        public AreaLabel(MovieClip asset, Env env, int area, float offsetX, float offsetY) {
            // TITAN labels get four text and thumbnail slots and no controller. Heaven and hell
            // labels get a controller and use the clear, new, tx and base clips from the asset.
            Env = env;
            this.addChild(asset);
            this.name = "label_" + env + area;

            titleContainer = new DisplayObjectContainer();
            titleContainer.x = 5;
            titleContainer.y = -5;
            this.addChild(titleContainer);

            if (env == Env.TITAN) {
                titleContainer.x = 0;
                titleContainer.y = -15;

                restContainer = new DisplayObjectContainer();
                restContainer.x = 218;
                restContainer.y = -17;
                this.addChild(restContainer);

                thumbContainer = new DisplayObjectContainer();
                thumbContainer.x = -218;
                thumbContainer.y = -5;
                // The thumbnail slot sits left of the title at 69% scale, and the count slot sits
                // to the right.
                thumbContainer.scaleY = thumbContainer.scaleX = 0.69f;
                this.addChild(thumbContainer);

                restTimeContainer = new DisplayObjectContainer();
                restTimeContainer.x = 0;
                restTimeContainer.y = 28;
                this.addChild(restTimeContainer);
            } else {
                asset.gotoAndStop(1);
                // The controller subscribes to scroll events in its constructor, so from here on
                // this label follows the landscape.
                this.alc = new AreaLabelController(this) {
                    Type = (env == Env.HEAVEN) ? LandscapeType.HEAVEN : LandscapeType.HELL,
                    Area = area,
                    LocationX = offsetX,
                    LocationY = offsetY
                };

                label_clear = asset.getChildByName<MovieClip>("clear");
                label_clear.visible = false;

                label_new = asset.getChildByName<MovieClip>("labelnew");
                label_new.visible = false;

                tx = asset.getChildByName<MovieClip>("tx");

                bg = asset.getChildByName<MovieClip>("base");
                bg.gotoAndStop(1);
            }
            // Shows the area number by jumping the tx clip to that frame. For TITAN labels tx is
            // null and this does nothing.
            this.AreaID = area;
            // Child clips do not receive mouse events, so hits register on the label itself.
            this.mouseChildrenEnabled = false;
        }

        // methods
        public void Destroy() {
            // The label leaves the display list first. Only heaven and hell labels have a
            // controller to dispose, which unsubscribes it from scroll events.
            UniSWFUtils.RemoveFromDisplayList(this);
            if (alc == null) return;
            alc.Dispose();
            alc = null;
        }

        //--------------------
        // prop
        //--------------------
        public string Title {
           // Each setter below replaces whatever the slot held before. The rest, rest-time and
           // thumbnail slots exist only on TITAN labels; the title slot exists on every label.
           set {
               titleContainer.removeAllChildren();
               DisplayObjectContainer title = ReversidText.CreateShadowText(FontFace.MODEMIN, 32, 
                                                                            ReversidColor.AREAMAP_TITAN_WHITE, 
                                                                            ReversidColor.PURE_BLACK, 
                                                                            value, 
                                                                            TextFieldAlign.CENTER,
                                                                            5, 0.8f, 2f);
               titleContainer.addChild(title);
           }
        }

        public int RestTitan {
            set {
                restContainer.removeAllChildren();
                DisplayObjectContainer rest = ReversidText.CreateShadowText(FontFace.MODEMIN, 24, 
                                                                            ReversidColor.AREAMAP_TITAN_WHITE, 
                                                                            ReversidColor.BLACK, 
                                                                            value.ToString(),
                                                                            TextFieldAlign.CENTER,
                                                                            5, 1, 2);
                restContainer.addChild(rest);
            }
        }

        public string RestTimeStr {
            set {
                restTimeContainer.removeAllChildren();
                DisplayObjectContainer restTime = ReversidText.CreateShadowText(FontFace.MODEMIN, 22, 
                                                                                ReversidColor.TITAN_GRAY, 
                                                                                ReversidColor.PURE_BLACK, 
                                                                                value,
                                                                                TextFieldAlign.CENTER,
                                                                                5, 0.8f, 2f);
                restTimeContainer.addChild(restTime);
            }
        }

        public string CharaID {
            set {
				thumbContainer.removeAllChildren();
				Sprite thumb = new Sprite();
				thumb.x = -128;
				thumb.y = -128;
                thumbContainer.addChild(thumb);
                // The thumbnail texture loads in a coroutine, so the empty sprite is added at once
                // and filled in later.
                UnityUtils.StartCoroutine(AssetBundleUtils.LoadPieceTextureAndDraw(value, thumb));
            }
        }
        public int AreaID {
            set {
                if (tx == null) return;
                tx.gotoAndStop(value);
            }
        }

        /// <summary>
        /// Active state is kept as mouseEnabled. Frame 1 of the base clip shows the active look and
        /// frame 2 the inactive one. The setter does nothing on TITAN labels, which have no base
        /// clip.
        /// </summary>
        public bool IsActive {
            get {
                return this.mouseEnabled;
            }
            set {
                if (bg == null) return;
                bg.gotoAndStop(value ? 1 : 2);
                this.mouseEnabled = value;
            }
        }

        public bool IsClear {
            get {
                return label_clear.visible;
            }
            set {
                if (label_clear == null) return;
                label_clear.visible = value;
            }
        }

        public bool IsNew {
            set {
                if (label_new == null) return;
                label_new.visible = value;
            }
        }
    }


    public class AreaLabelController {
        /// <summary>
        /// The landscape and camera are shared by all controllers and found by GameObject name on
        /// the first construction. Disposing any controller clears them, and until another
        /// controller is built, every remaining controller skips its scroll updates.
        /// </summary>
        private static Landscape landscape;
        private static Camera landscapeCam;

        public static bool IsIsTitanSession;

        private float distance;
        private float _locationX;
        private float _locationY;
        private Vector3 loc = Vector3.zero;

        public LandscapeType Type { get; set; }
        public int Area { get; set; }
        public float LocationX { get; set; }
        public float LocationY { get; set; }
        public AreaLabel Target { get; set; }

        public AreaLabelController(AreaLabel areaLabel) {
            this.Target = areaLabel;
            LandscapePresentation.LandscapeScrollEvent += OnLandscapeScrollEvent;
            if (landscape == null) landscape = GameObject.Find("landscape").GetComponent<Landscape>();
            if (landscapeCam == null) landscapeCam = GameObject.Find("Landscape Camera").GetComponent<Camera>();
        }

        /// <summary>
        /// Besides unsubscribing, this clears the shared landscape, camera and titan flag for all
        /// controllers.
        /// </summary>
        public void Dispose() {
            landscape = null;
            landscapeCam = null;
            IsIsTitanSession = false;
            LandscapePresentation.LandscapeScrollEvent -= OnLandscapeScrollEvent;
        }

        private void Calc() {
            // The distance is the span from the first to the tenth area centre, converted by
            // LocationToParticle; it is how far the map moves over the landscape's full Location
            // range.
            distance = LandScapeDefinition.CENTERS[9] - LandScapeDefinition.CENTERS[0];
            distance *= LocationToParticle;

            // Area is 1-based, and the label sits at its area centre's offset from area 1, plus
            // its JSON fraction of the screen width; for LocationX 0.25 on an 800-pixel screen
            // that adds 200.
            float posX = LandScapeDefinition.CENTERS[this.Area - 1] - LandScapeDefinition.CENTERS[0];
            posX *= LocationToParticle;
            _locationX = posX + Screen.width * this.LocationX;

            // The base line starts at the heaven or hell centre. During a titan session it moves
            // by TitanOffset (subtracted for heaven, added for hell), and the usable height for
            // the Y fraction shrinks by the same amount.
            int baseHeight = this.Type == LandscapeType.HEAVEN ? LandScapeDefinition.HEAVEN_CENTER_Y - TitanOffset : LandScapeDefinition.HELL_CENTER_Y + TitanOffset;
            _locationY = baseHeight - (LandScapeDefinition.CONTENT_PURE_HEIGHT_SCREEN - TitanOffset) * this.LocationY;
        }

        private int TitanOffset {
            get {
                // This is non-zero only during a titan session and only for non-titan labels: half
                // the titan height, converted to screen units and rounded.
                return (IsIsTitanSession && Target.Env != Env.TITAN) ? Mathf.RoundToInt(LandScapeDefinition.TITAN_HEIGHT_SCREEN * 0.5f * LandScapeDefinition.ResourceToScreen) : 0;
            }
        }

        private void OnLandscapeScrollEvent(object sender, LandscapeScrollEventArgs args) {
            if (landscape == null) return;

            // Recomputed on every event, so screen size and titan-session changes take effect on
            // the next scroll.
            Calc();

            // Zoom spreads the label positions: s is 1 at zoom 0 and 1.4 at zoom 1. The map offset
            // from Location is not scaled.
            float s = 0.4f * landscape.Zoom + 1;
            loc.x = distance * -landscape.Location;
            loc.x += _locationX * s;
            loc.z = _locationY * s;
            // The point lies on the world XZ plane with y 0, and the landscape camera projects it
            // to the label's screen coordinates.
            Vector2 pos = UnityUtils.WorldToScreen(loc, landscapeCam);
            Target.x = pos.x;
            Target.y = pos.y;
        }

        private float LocationToParticle {
            get {
                return Screen.width / LandScapeDefinition.SCREEN_LOCATION;
            }
        }
    }
}
