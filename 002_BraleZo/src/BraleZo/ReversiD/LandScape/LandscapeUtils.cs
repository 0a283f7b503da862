/*
 * Holds shared landscape math and animations: converting screen taps to landscape locations,
 * snapping to the nearest area or center, and eased scroll and zoom. Only one move and one zoom
 * can run at a time, because starting a new one stops the routine stored in the static field
 * first.
 */
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.LandScape {
	public class LandscapeUtils {
		static Routine moving = null;
		static Routine zooming = null;

		/// <summary>
		/// The visible width in location units is Screen.width * ScreenToLocation. For example,
		/// with a visible width of 0.25, the left edge is 0.75 * location, which runs from 0 to
		/// 0.75 as location goes from 0 to 1.
		/// </summary>
		internal static float GetLeft(float location)
		{
			var left = 1 - Screen.width * LandScapeDefinition.ScreenToLocation;
			left *= location;
			return left;
		}
		internal static float GetTapX(Vector2 screenLoc, float location)
		{
			screenLoc *= LandScapeDefinition.ScreenToLocation;
			return GetLeft(location) + screenLoc.x;
		}
		/// <summary>
		/// Sorts a copy of AREAS by distance to locX. distance picks the nth nearest, with 0 being
		/// the closest.
		/// </summary>
		internal static float GetNearestArea(float locX, int distance=0)
		{
			var sorted = new List<float>(LandScapeDefinition.AREAS);
			sorted.Sort((a,b)=>Mathf.Abs(a-locX)<Mathf.Abs(b-locX)?-1:1);
			return sorted[distance];
		}
		internal static float GetNearestCenter(float tapX)
		{
			var sorted = new List<float>(LandScapeDefinition.CENTERS);
			sorted.Sort((a,b)=>Mathf.Abs(a-tapX)<Mathf.Abs(b-tapX)?-1:1);
			return sorted[0];
		}
		internal static LandscapeType GetRegionByTapY(float y)
		{
			// Taps in the lower half of the screen in Unity screen coordinates count as HEAVEN,
			// and the rest as HELL.
			return y < Screen.height/2 ? LandscapeType.HEAVEN : LandscapeType.HELL;
		}

		public static void Dispose()
		{
			StopMoving();
			StopZooming();
		}

		internal static void StopMoving()
		{
			if( moving != null ) moving.Stop();
			moving = null;
		}

		internal static System.Collections.IEnumerator MoveTo(Landscape landscape, float begin, float end, float speed=0.05f)
		{
			if( begin == end ) return Routine.Empty();
			StopMoving();
			moving = Routine.Serial(_MoveTo(landscape, begin, end, speed));
			return moving;
		}
		internal static System.Collections.IEnumerator _MoveTo(Landscape landscape, float begin, float end, float speed)
		{
			landscape.Location = begin;
			yield return null;
			// The loop changes acc, not Location. It ends only once Location, moved elsewhere,
			// comes within 0.00025 of end. For example, 0.2 remaining at speed 0.05 gives acc
			// 0.01, clamped to ±MaxSpeed.
			while( Mathf.Abs(end - landscape.Location) > 0.00025f )
			{
				var dx = (end - landscape.Location) * speed;
				var maxSpeed = LandscapePresentation.MaxSpeed;
				LandscapePresentation.acc = Mathf.Clamp(dx,-maxSpeed,maxSpeed);
				yield return null;
			}
			landscape.Location = end;
			LandscapePresentation.DispatchScrollEvent();
		}

		internal static void StopZooming()
		{
			if( zooming != null ) zooming.Stop();
			zooming = null;
		}

		internal static System.Collections.IEnumerator ZoomOut(Landscape landscape)
		{
			StopZooming();
			zooming = Routine.Parallel(_ZoomOut(landscape));
			return zooming;
		}
		internal static System.Collections.IEnumerator ZoomIn(Landscape landscape, int area, LandscapeType region)
		{
			StopZooming();
			zooming = Routine.Parallel(_ZoomIn(landscape, region));
			return zooming;
		}
		/// <summary>
		/// Each frame moves Zoom 23% of the way to 1, for example 0, then 0.23, then about 0.41.
		/// Within 0.01 of 1 it snaps to exactly 1.
		/// </summary>
		internal static System.Collections.IEnumerator _ZoomIn(Landscape landscape, LandscapeType region)
		{
			while( Mathf.Abs(landscape.Zoom-1) > 0.01f )
			{
				yield return landscape.Zoom += (1-landscape.Zoom)*0.23f;
			}
			landscape.Zoom = 1;
		}
		internal static System.Collections.IEnumerator _ZoomOut(Landscape landscape)
		{
			// The loop's exit test reads the heaven layer's Zoom, while each step moves the
			// landscape's Zoom 20% toward 0. After the loop, Zoom is set to exactly 0.
			while( Mathf.Abs(landscape.heaven.Zoom) > 0.01f )
			{
				yield return landscape.Zoom += (0-landscape.Zoom)*0.2f;
			}
			landscape.Zoom = 0;
		}
	}
}
