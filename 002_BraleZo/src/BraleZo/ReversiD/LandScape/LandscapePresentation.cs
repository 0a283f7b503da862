/*
 * Static hub for landscape scrolling and zooming. Drag deltas set a velocity acc, and Update adds
 * it to landscape.Location, decays it and raises scroll events. Area selection runs a zoom-in or
 * zoom-out coroutine and raises start and end events around it. All state is static and shared:
 * landscape is set in Start, and Dispose clears it and stops the momentum. The static constructor
 * gives every event an empty handler so they can be raised without a null check.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

using UnityEngine;

namespace BraleZo.ReversiD.LandScape
{
    public class LandscapePresentation : MonoBehaviour
    {
        /// <summary>
        /// Upper bound on the per-frame scroll step, applied in OnLandscapeChange.
        /// </summary>
        internal static readonly float MaxSpeed = 0.01f;
        /// <summary>
        /// Once the momentum's magnitude drops below this, it is snapped to zero, which stops
        /// Update.
        /// </summary>
        static readonly float sameThreshould = 0.0001f;

        static Landscape landscape;
        internal static float acc;

        public static EventHandler<LandscapeScrollEventArgs> LandscapeScrollEvent;
        public static EventHandler<LandscapeAreaSelectEventArgs> LandscapeAreaSelectEvent;
        public static EventHandler<LandscapeStartZoomInEventArgs> LandscapeStartZoomInEvent;
        public static EventHandler<LandscapeEndZoomInEventArgs> LandscapeEndZoomInEvent;
        public static EventHandler<LandscapeStartZoomOutEventArgs> LandscapeStartZoomOutEvent;
        public static EventHandler<LandscapeEndZoomOutEventArgs> LandscapeEndZoomOutEvent;

        static bool isZoomed;
        static bool isZooming;

        static LandscapeScrollEventArgs scrollEventArgs;

        static LandscapePresentation()
        {
            LandscapeScrollEvent = (sender, args) => { };
            LandscapeAreaSelectEvent = (sender, args) => { };
            LandscapeStartZoomInEvent = (sender, args) => { };
            LandscapeEndZoomInEvent = (sender, args) => { };
            LandscapeStartZoomOutEvent = (sender, args) => { };
            LandscapeEndZoomOutEvent = (sender, args) => { };
            // One instance is reused for every scroll event, so handlers see its fields
            // overwritten on the next dispatch.
            scrollEventArgs = new LandscapeScrollEventArgs();
        }

        public static void Dispose()
        {
            landscape = null;
            ResetAcc();
        }

        void Start()
        {
            landscape = GetComponent<Landscape>();
            isZooming = false;
            isZoomed = false;
            ResetAcc();
        }

        void Update()
        {
            if (acc == 0.0f)
                return;

            var prev = landscape.Location;
            landscape.Location += acc;
            // A 3% decay per frame; starting at 0.01 it falls below the threshold after about 150
            // frames.
            acc *= 0.97f;

            if (Mathf.Abs(acc) < sameThreshould)
                ResetAcc();

            // Raises an event only when the Location setter actually changed the value.
            if (prev != landscape.Location)
                DispatchScrollEvent();
        }

        public static void ResetAcc()
        {
            acc = 0.0f;
        }

        /// <summary>
        /// Heaven maps to odd numbers and hell to even; index 2 gives 5 in heaven and 6 in hell.
        /// </summary>
        public static int ConvertAreaNo(LandscapeType tapRegion, int nearestAreaIndex)
        {
            if (tapRegion == LandscapeType.HEAVEN)
                return (nearestAreaIndex * 2) + 1;
            else
                return (nearestAreaIndex * 2) + 2;
        }

        public static bool allowDisposeTexture
        {
            get
            {
                // LandscapeTexture waits on this before a non-forced release, so textures are not
                // freed while scrolling or zooming.
                return acc == 0 && !isZooming;
            }
        }

        public static void OnLandscapeAreaSelected(object sender, AreaSelectedEventArgs arg)
        {
            var label = sender as AreaLabel;

            if (label == null)
                return;

            bool isTitan = (label.Env == Env.TITAN);
            int area = arg.SelectedArea;
            int areaNo = ConvertAreaNo(arg.Region, area);
            SelectArea(areaNo, isTitan, sender);
        }

        /// <summary>
        /// isZooming is set before anything else and is cleared only after the zoom finishes plus a
        /// 0.5 second wait.
        /// </summary>
        public static void SelectArea(int areaNo, bool isTitan = false, object sender=null)
        {
            isZooming = true;
            LandscapeAreaSelectEvent(sender, new LandscapeAreaSelectEventArgs(areaNo));

            // Reverses ConvertAreaNo; integer division happens before CeilToInt, so areaNo 5 and 6
            // both give (6 or 7) / 2 - 1 = 2.
            int area = Mathf.CeilToInt((areaNo + 1) / 2) - 1;
            LandscapeType tapRegion = (areaNo % 2 != 0 ? LandscapeType.HEAVEN : LandscapeType.HELL);

            // While zoomed, any selection zooms out, whichever area was chosen.
            UnityUtils.StartCoroutine(
                Routine.Serial(
                    isZoomed ? ZoomOut() : ZoomIn(isTitan, area, tapRegion),
                    Routine.Wait(0.5f),
                    Routine.Func(() => { isZooming = false; })
                )
            );
        }

        public static void OnLandscapeChange(object sender, LandscapeEventArgs arg)
        {
            var delta = arg.DeltaPos;
            // The sign is flipped, so dragging right gives a negative step; the result replaces
            // acc rather than adding to it, then is clamped to ±0.01.
            var sx = -1 * delta.x;
            var wg = sx * LandScapeDefinition.ScreenToLocation;

            acc = wg;
            acc = Mathf.Clamp(acc, -MaxSpeed, MaxSpeed);
        }

        static IEnumerator ZoomIn(bool isTitan, int nearestArea, LandscapeType tapRegion)
        {
            // Not an iterator, so this call happens as soon as SelectArea builds the sequence,
            // before the coroutine starts.
            LandscapeInteraction.StopInteraction();

            return Routine.Serial(
                Routine.Func(() =>
                {
                    isZoomed = true;
                    AreaLabel.Hide();
                    ResetAcc();
                }),
                (isTitan ? Routine.Empty() : LandscapeUtils.MoveTo(landscape, landscape.Location, LandScapeDefinition.AREAS[nearestArea], 0.2f)),
                Routine.Func(() => {
                    var id = ConvertAreaNo(tapRegion, nearestArea);
                    LandscapeStartZoomInEvent(null, new LandscapeStartZoomInEventArgs(id));
                }),
                LandscapeUtils.ZoomIn(landscape, nearestArea, tapRegion),
                Routine.Func(() => {
                    LandscapeEndZoomInEvent(null, new LandscapeEndZoomInEventArgs());
                })
            );
        }

        internal static IEnumerator ZoomOut()
        {
            // Raised when the sequence is built rather than when the coroutine reaches it.
            LandscapeStartZoomOutEvent(null, new LandscapeStartZoomOutEventArgs());

            return Routine.Serial(
                Routine.Func(() => { AreaLabel.Show(); }),
                LandscapeUtils.ZoomOut(landscape),
                Routine.Func(() =>
                {
                    isZoomed = false;
                    LandscapeEndZoomOutEvent(null, new LandscapeEndZoomOutEventArgs());
                })
            );
        }

        internal static void DispatchScrollEvent()
        {
            // Leaves a margin of 10% of an area unit at each end; for example, with AREA_UNIT 1,
            // left is allowed only once Location > 0.1.
            var lim = LandScapeDefinition.AREA_UNIT * 0.1f;
            var loc = landscape.Location;
            scrollEventArgs.Location = loc;
            scrollEventArgs.CanMoveToLeft = (loc > lim);
            scrollEventArgs.CanMoveToRight = (loc < landscape.scrollLimit - lim);
            LandscapeScrollEvent(null, scrollEventArgs);
        }
    }

    public class LandscapeScrollEventArgs : EventArgs
    {
        public float Location;
        public bool CanMoveToRight;
        public bool CanMoveToLeft;
    }

    public class LandscapeAreaSelectEventArgs : EventArgs
    {
        public LandscapeAreaSelectEventArgs(int areaNo)
        {
            AreaNo = areaNo;
        }

        public int AreaNo { get; private set; }
    }

    public class LandscapeStartZoomInEventArgs : LandscapeAreaSelectEventArgs
    {
        public LandscapeStartZoomInEventArgs(int areaNo):base(areaNo){}
    }

    public class LandscapeEndZoomInEventArgs : EventArgs
    {
        public LandscapeEndZoomInEventArgs(){}
    }

    public class LandscapeStartZoomOutEventArgs : EventArgs
    {
        public LandscapeStartZoomOutEventArgs() { }
    }

    public class LandscapeEndZoomOutEventArgs : EventArgs
    {
        public LandscapeEndZoomOutEventArgs() { }
    }
}
