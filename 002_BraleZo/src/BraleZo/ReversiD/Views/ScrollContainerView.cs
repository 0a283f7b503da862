/*
 * Wraps one caller-supplied container in a ScrollView the size of a given rect. The constructor
 * stores the padding and rect and computes the scale as rect width / 1024. Build then scales the
 * content and its size and creates the scroll view. Until Build runs, reading ScrollY gives
 * float.MaxValue, and setting it or calling ScrollToTop does nothing.
 */
using pumpkin.display;
using pumpkin.events;

using UnityEngine;

namespace BraleZo.ReversiD.Views {
	public class ScrollContainerView : AppDisplayObjectContainer {

		private float       mPaddingTop;
		private Rect        mContentRect;
		private float       mResizedScale;
		private DisplayObjectContainer mContent_mc;
		private ScrollView  mScrollView_mc;

		public ScrollContainerView ( float paddingTop, Rect contentRect ) {
			mPaddingTop   = paddingTop;
			mContentRect  = contentRect;
			mResizedScale = mContentRect.width / 1024f;
			this.AddChildren();
		}

		public float ScrollY {
			get {
				if ( mScrollView_mc == null ) {
					return float.MaxValue;
				}
				return mScrollView_mc.ScrollY;
			}
			set {
				if ( mScrollView_mc == null ) {
					return;
				}
				mScrollView_mc.ScrollY = value;
			}
		}

		public override void Destroy () {
			RemoveScrollView();
			base.Destroy();
		}

		public void Build ( DisplayObjectContainer content_mc, Vector2 contentSize ) {
			mContent_mc = content_mc;
			Scale( mContent_mc, mResizedScale );
			// Content and scroll size shrink by the same factor: a width of 512 turns a size of
			// (1024, 2000) into (512, 1000).
			contentSize *= mResizedScale;
			this.AddScrollView( contentSize );
		}

		public void ScrollToTop () {
			if ( mScrollView_mc == null ) {
				return;
			}
			mScrollView_mc.ScrollY = float.MaxValue;
		}

		private void AddChildren () {
			AddAsset( null );
		}

		private void AddScrollView ( Vector2 contentSize ) {
			// A second Build replaces the earlier scroll view.
			RemoveScrollView();

			var width  = mContentRect.width;
			var height = mContentRect.height;
			// The top padding is passed unscaled, unlike the content size.
			mScrollView_mc = new ScrollView( width, height, mPaddingTop, 0, 0 );
			mScrollView_mc.AddItem( mContent_mc );
			// Centred using the content width after scaling.
			mContent_mc.x           = ( width - mContent_mc.width ) * 0.5f;
			mScrollView_mc.ContentSize    = contentSize;
			mScrollView_mc.ScrollBarHidden= true;
			// Index 0 places the scroll view beneath any other children of the asset.
			this.mAsset_mc.addChildAt( mScrollView_mc, 0 );

			mScrollView_mc.x = mContentRect.x;
			mScrollView_mc.y = mContentRect.y;
		}

		private void RemoveScrollView () {
			if ( mScrollView_mc != null ) {
				mScrollView_mc.Destroy();
				this.mAsset_mc.removeChild( mScrollView_mc );
				mScrollView_mc = null;
			}
		}
	}
}
