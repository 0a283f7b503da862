/*
 * Draws a vertical scroll bar for a ScrollView, built from a three-piece track and thumb, and
 * keeps the bar and the view in sync in both directions. The view pushes its scroll fraction in
 * through Update, which places the thumb. Pressing the bar starts a thumb drag limited to the
 * track, and each frame or mouse move during the drag writes the thumb's fraction back to the
 * view's Percent. While Dragging is true, Update returns early, so the view's echo of that drag
 * cannot move the thumb.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class ScrollBar : AppDisplayObjectContainer
	{
		private ScrollView mScrollView_mc;

        private MovieClip mContainer_mc;
		private MovieClip mThumb_mc;
		private MovieClip mTrack_mc;
		private MovieClip mArea_mc;

		private float mHeight;
        
        /// <summary>
        /// Scale last passed to ResizeToScale, reused when only the thumb length changes.
        /// </summary>
        private float mScale = 1;
        
		public ScrollBar ( ScrollView target_mc, float toHeight)
		{
			mScrollView_mc = target_mc;
			
			mHeight = toHeight;
			
			AddAsset( LinkageSWF.CreateMovieClip( LinkageSWF.MAIN_ASSETS, "ScrollBar"));
			mContainer_mc = AsMovieClip( mAsset_mc, "container_mc");
			
			mThumb_mc = AsMovieClip( mContainer_mc, "thumb_mc");
			mTrack_mc = AsMovieClip( mContainer_mc, "track_mc");
			mArea_mc = AsMovieClip( mContainer_mc, "area_mc");
			
			// Kept invisible; ResizeToScale sizes it to the track height and ten times the track
			// width.
			mArea_mc.alpha = 0;

            ResizeToScale(ScrollView.RESIZED_SCALE);
			
			AddEventListeners();
		}

	    /// <summary>
	    /// Thumb length as a fraction of the bar height; ScrollView sets it to mask height over
	    /// content height, but never below 0.2.
	    /// </summary>
	    private float mThumbScale = 0.4F;
        public void UpdateThumbSize( float thumbScale)
        {
            mThumbScale = thumbScale;
            ResizeToScale(mScale);
        }
		
		public override void Destroy ()
		{
			base.Destroy ();
			
			RemoveEventListeners();
		}
		
		public void Update ( float percent)
		{
			if( Dragging)
			{
				return;
			}
			
			// Clamps to 0..1 and maps onto the thumb's free travel: with a 300 track and a 120
			// thumb, 0.5 puts the thumb at 90.
			var p = Mathf.Min( 1.0F, Mathf.Max( 0.0F, percent));
			mThumb_mc.y = p * ( mTrack_mc.height - mThumb_mc.height);
		}
		
		public bool Dragging {get; private set;}
		
		private float TotalDraggableHeight { get { return mTrack_mc.height - mThumb_mc.height;} }

		private float ThumbY
		{
			set
			{
				float h = Mathf.Max( 0, value);
				h = Mathf.Min( h, TotalDraggableHeight);
				
				mThumb_mc.y = h;
			}
			
			get { return mThumb_mc.y; }
		}
		
		private void AddEventListeners()
		{
			addEventListener( MouseEvent.MOUSE_DOWN, delegate( CEvent e) { StartDrag();});
			addEventListener( MouseEvent.MOUSE_UP, delegate( CEvent e) { StopDrag();});
			addEventListener( MouseEvent.CLICK, delegate( CEvent e) { StopDrag();});
			
			// Up and click are also caught on the stage, so a release outside the bar still ends
			// the drag.
			addEventListener( CEvent.ADDED_TO_STAGE,
				delegate( CEvent e0) {
					stage.addEventListener( MouseEvent.MOUSE_UP, OnMouseUp);
					stage.addEventListener( MouseEvent.CLICK, OnMouseUp);
				}
			);

            addEventListener( CEvent.ENTER_FRAME, delegate (CEvent e) { Drag(); });
			addEventListener( MouseEvent.MOUSE_MOVE, delegate( CEvent e) { Drag();});
		}

		private void OnMouseUp ( CEvent e)
		{
			StopDrag();
		}
		
		private void RemoveEventListeners()
		{
			removeAllEventListeners( MouseEvent.MOUSE_DOWN);
			removeAllEventListeners( MouseEvent.MOUSE_UP);
			removeAllEventListeners( MouseEvent.CLICK);
			removeAllEventListeners( MouseEvent.MOUSE_MOVE);
			removeAllEventListeners( CEvent.ADDED_TO_STAGE);
			
			removeAllEventListeners ( CEvent.ENTER_FRAME);
	
			if( null != stage)
			{
				stage.removeEventListener( MouseEvent.MOUSE_UP, OnMouseUp);
				stage.removeEventListener( MouseEvent.CLICK, OnMouseUp);
			}
		}
		
		private void StartDrag()
		{
			Dragging = true;
			
			// The bar widens while it is held, and StopDrag restores scaleX to 1.
			scaleX = 2.1F;
			
			// Centres the thumb on the press point, clamped by ThumbY, then lets the library drag
			// it inside a zero-width rect as tall as the free travel.
			ThumbY = mouseY - ( mThumb_mc.height * 0.5F);
			
			var rect = new Rect( 0, 0, 0, TotalDraggableHeight);
			mThumb_mc.startDrag( true, rect);
		}
		
		private void StopDrag()
		{
			Dragging = false;
			
			mThumb_mc.stopDrag();
			scaleX = 1;
		}
		
		private void Drag ()
		{
			if( Dragging) {
				// Fraction of free travel; for example, y 90 of 180 gives 0.5, which the view
				// turns into a content offset.
				var ratio = mThumb_mc.y / TotalDraggableHeight;
				mScrollView_mc.Percent = ratio;
			}
		}

        /// <summary>
        /// Stretches the middle piece of the track and of the thumb so that, after each piece is
        /// scaled, top, middle and bottom stack to the wanted length: mHeight for the track, and
        /// mHeight times mThumbScale for the thumb, e.g. 400 * 0.4 = 160 including its caps.
        /// </summary>
        private void ResizeToScale(float toScale)
        {
            mScale = toScale;

            MovieClip trackTop = AsMovieClip(mTrack_mc, "top_mc");
            MovieClip trackMid = AsMovieClip(mTrack_mc, "middle_mc");
            MovieClip trackBtm = AsMovieClip(mTrack_mc, "bottom_mc");
            Scale(trackTop, mScale);
            Scale(trackMid, mScale);
            Scale(trackBtm, mScale);

            trackMid.y = trackTop.height;
            trackMid.height = mHeight - trackTop.height - trackBtm.height;
            trackBtm.y = trackMid.height + trackMid.y;

            trackTop = AsMovieClip(mThumb_mc, "top_mc");
            trackMid = AsMovieClip(mThumb_mc, "middle_mc");
            trackBtm = AsMovieClip(mThumb_mc, "bottom_mc");
            Scale(trackTop, mScale);
            Scale(trackMid, mScale);
            Scale(trackBtm, mScale);

            trackMid.y = trackTop.height;
            trackMid.height = mHeight * mThumbScale - trackTop.height - trackBtm.height;
            trackBtm.y = trackMid.height + trackMid.y;

			mArea_mc.height = mTrack_mc.height;
			mArea_mc.width = mTrack_mc.width * 10F;
        }
	}
}
