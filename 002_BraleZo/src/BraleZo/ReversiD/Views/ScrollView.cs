/*
 * Scrolls a vertical column of items inside a clip rect, with drag, flick momentum, rubber-band
 * edges and a linked ScrollBar. Items are added to an inner container whose y is kept between
 * MinScrollY (from ContentSize) and MaxScrollY, which is PaddingTop. A press adds move and release
 * listeners. While the press lasts, each frame samples the mouse to build a velocity; after
 * release, each frame decays that velocity or eases the content back inside its bounds. Every
 * change ends in OnScroll, which moves the scroll bar thumb and calls ScrollCallback, and drags on
 * the bar come back in through Percent.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.display;
using pumpkin.tweener;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class ScrollView : AppDisplayObjectContainer
	{
	    public const float VELOCITY_COEFFICIENT = 4F;
	    public const float BOUNCE_COEFFICIENT = 0.75F;
	    public const float STANDARD_ACCEL = 0.9F;
	    /// <summary>
	    /// Frames without a mouse move, while pressed, after which the flick velocity is dropped.
	    /// </summary>
	    public const int DETECT_MOUSE_STOPPED_FRAMES = 7;
	    /// <summary>
	    /// Speed at or below which momentum ends and the edge bounce begins.
	    /// </summary>
	    public const float MIN_VELOCITY = 6;

	    public static readonly float RESIZED_SCALE = LayoutUtils.MIN_SCALE;

		private AppDisplayObjectContainer mContainer_mc;
	    protected AppDisplayObjectContainer mScroll_mc;
		
		protected float mVelocity;
		protected bool mIsPressed;
	    protected bool mScrolling;
	    protected float mPrevMouseY;

		protected Vector2 mContentSize;
	    protected bool mScrollBarHidden;
		
		protected ScrollBar mScrollBar_mc;
		
		private BackgroundView mDraggableBase_mc;

        private int mMouseStoppedCounter;
	    private bool mDraggingScrollBar;
		
		private bool mIsPositiveDir;

		/// <summary>
		/// Per-frame velocity multiplier; it is set to 0 by direct ScrollY writes and bar drags and
		/// reset to 0.9 only on mouse down.
		/// </summary>
		protected float mAccel = STANDARD_ACCEL;

		public ScrollView (
            float        clipW,
            float        clipH,
            float        paddingTop    = 0,
            float        paddingBottom = 0,
            float        paddingLeft   = 0
		) {
			MaskRect = new Rect( 0, 0, clipW, clipH);
			PaddingTop = paddingTop;
			PaddingBottom = paddingBottom;
			PaddingLeft = paddingLeft;
			
			PaddingTop = PaddingTop;

			addEventListener ( CEvent.ADDED_TO_STAGE, OnAddedToStage);
			
			// Until ContentSize is set, MinScrollY stays at its default of 0.
			mContentSize = new Vector2( MaskRect.width, MaskRect.height);
			ScrollItems = new List< DisplayObject>();

			AddChildren();
		}

	    public Rect MaskRect {get; private set;}
        
		public float MinScrollY {get; private set;}
        public float MaxScrollY { get { return PaddingTop; } }
		public float PaddingTop { get; private set; }
		public float PaddingBottom { get; private set; }
	    public float PaddingLeft { get; private set; }

        public float ScrollBarX { get { return mScrollBar_mc.x; } set { mScrollBar_mc.x = value; } }
		public float TotalContentHeight {get; private set;}
		public bool ScrollRequired {get; private set;}
        protected bool mScrollEnabled = true;
	    public bool ScrollEnabled
	    {
	        get
	        {
	            return mScrollEnabled;
	        }
	        set
	        {
	            mScrollEnabled = value;
	            // Disabling scrolling also hides the bar, which shifts the content right again.
	            ScrollBarHidden = !value;
	        }
	    }

        public bool MaskEnabled
		{
			set
			{
				mContainer_mc.hasClipRect = value;
	            if (value)
	            {
	                var r = MaskRect;
	                // The clip spans the whole stage width, centred on the mask: a mask 600 wide
	                // on a 960 stage gives x = -180 and width 960, so only the mask's y and height
	                // limit what shows.
	                r.x = (r.width - LayoutUtils.STAGE_W) * 0.5f;
	                r.width = LayoutUtils.STAGE_W;
		            mContainer_mc.clipRect = r;
	            }
			}
			get { return mContainer_mc.hasClipRect;}
		}

		public bool ScrollBarHidden
		{
			set
			{
				mScrollBarHidden = value;
				mScrollBar_mc.visible = !mScrollBarHidden;
				
				if( mScrollBar_mc.visible) {
					// When the bar shows, the content moves left to leave room for it.
					mScroll_mc.x =  PaddingLeft - 20 * RESIZED_SCALE;
				} else {
					mScroll_mc.x =  PaddingLeft;
				}

			}
			get { return mScrollBarHidden;}
		}
		
		/// <summary>
		/// True when the content is pulled down past its top bound; IsMinScrollY is true when it is
		/// pushed up past its bottom bound.
		/// </summary>
		public bool IsMaxScrollY{get { return MaxScrollY < mScroll_mc.y;}}
		public bool IsMinScrollY{get { return MinScrollY > mScroll_mc.y;}}
		public float TotalScrollHeight{get { return MaxScrollY - MinScrollY;}}
		
		public virtual List< DisplayObject> ScrollItems { get; private set; }
		
		public Vector2 ContentSize
		{
			set
			{
				mContentSize = value;
				// Lowest allowed y, reached when the content bottom plus PaddingBottom meets the
				// mask bottom. For example, mask 500, content 800, PaddingBottom 20 and PaddingTop
				// 10 give -320, a total of 830 and a thumb scale of 500/830, about 0.6.
				MinScrollY = MaskRect.height - mContentSize.y - PaddingBottom;

                TotalContentHeight = mContentSize.y + PaddingBottom + PaddingTop;
			    float thumbScale = 1;
                ScrollRequired = MaskRect.height < TotalContentHeight;
				if( ScrollRequired)
				{
					thumbScale = MaskRect.height / TotalContentHeight;

					ScrollBarHidden = false;
				}
				else
				{
					// Content that fits gets no scroll range, so TotalScrollHeight is 0 and
					// ConvertValidScrollY pins y to PaddingTop.
					MinScrollY = PaddingTop;

					ScrollBarHidden = true;
				}
				
			    mScrollBar_mc.UpdateThumbSize(Mathf.Max(0.2f, thumbScale));
				
				// Starts a frame update so content left outside the new bounds eases back in.
				Scroll();
			}
			get { return mContentSize;}
		}

		public float Percent
		{
			set
			{
				// 0 is the top and 1 the bottom; with a top bound of 10 and a bottom bound of
				// -320, 0.5 gives y = 10 - 165 = -155.
				ScrollY = MaxScrollY - (TotalScrollHeight * value);
			}
			get { return ( MaxScrollY - mScroll_mc.y) / TotalScrollHeight; }
		}
		
		public float ScrollY
		{
			set
			{
				// A zero multiplier stops any flick on the next frame, and removing tweens stops a
				// running ScrollTo, so a direct write always wins.
				mAccel = 0;
				
				RemoveTweens(mScroll_mc);
				
				var ty = ConvertValidScrollY( value);
				mScroll_mc.y = ty ;

                OnScroll();
			}
			get { return mScroll_mc.y; }
		}

		public Action< float> ScrollCallback { get; set; }
		
		public BackgroundView DraggableBaseView {get { return mDraggableBase_mc; }}


        public TweenerObj ScrollTo( float toY, float time = 0.7F)
        {
            float ty = ConvertValidScrollY( toY);
            // Clamps the target first, then eases there; OnScroll runs only when the tween
            // completes, not on each step.
            return MoveTo( mScroll_mc, mScroll_mc.x, ty, time, 0, false, "easeOutExpo")
                .OnComplete(
                    delegate
                    {
                        OnScroll();
                    }
                );
        }

		public override void Destroy ()
		{
            ScrollCallback = null;

			RemoveScrollBar();
			RemoveAllEvents();
			
            // For any view other than a TableView, each item that is an AppDisplayObjectContainer
            // is destroyed with the view.
            if( !(this is TableView))
            {
                foreach( DisplayObject item in ScrollItems)
                {
                    if( item is AppDisplayObjectContainer)
                    {
                        (item as AppDisplayObjectContainer).Destroy();
                    }
                }
            }

		    if (mDraggableBase_mc != null)
		    {
				mDraggableBase_mc.Destroy();
			    mDraggableBase_mc = null;
		    }

			base.Destroy();
		}

		
		public virtual void AddItem ( DisplayObject item)
		{
			mScroll_mc.addChild ( item);
			ScrollItems.Add ( item);
		}

        public void RemoveItem ( DisplayObject item)
		{
			mScroll_mc.removeChild ( item);
			ScrollItems.Remove ( item);
		}
		
		protected virtual void OnMouseMove ( CEvent e)
		{
		    if (!mScrollEnabled)
		    {
		        return;
		    }
            Drag();
		}

        protected virtual void OnMouseDownWithCapture ( CEvent e)
        {
            if (!mScrollEnabled)
            {
                return;
            }
            // During the capture phase, a press that lands while content is still moving is
            // cancelled and handled as the view's own press.
            if ( mScrolling) {
				e.cancel();
                OnMouseDown(e);
			}
		}

		protected virtual void OnMouseDown ( CEvent e)
		{
            if (!mScrollEnabled)
            {
                return;
            }
            AddMouseEvents();
            
            mIsPressed = true;
            
            mPrevMouseY = mouseY;
            
			mAccel = STANDARD_ACCEL;
		}

		protected virtual void OnMouseUp ( CEvent e)
		{
            if (!mScrollEnabled)
            {
                return;
            }
			mIsPressed = false;
			
			RemoveMouseEvents();
		}
		
		private void OnAddedToStage ( CEvent e)
		{
            // The handler removes itself, so the frame and press listeners are added only once,
            // when the view first reaches the stage.
            removeEventListener ( CEvent.ADDED_TO_STAGE, OnAddedToStage);
            
            addEventListener( CEvent.ENTER_FRAME, OnFrameChanged);
            addEventListener( MouseEvent.MOUSE_DOWN, OnMouseDown);
            addEventListener( MouseEvent.MOUSE_DOWN, OnMouseDownWithCapture, true);
        }
		
        private void RemoveAllEvents()
		{
			RemoveMouseEvents();
            
            removeEventListener ( CEvent.ADDED_TO_STAGE, OnAddedToStage);
            
            removeEventListener( CEvent.ENTER_FRAME, OnFrameChanged);
            removeEventListener( MouseEvent.MOUSE_DOWN, OnMouseDown);
            removeEventListener( MouseEvent.MOUSE_DOWN, OnMouseDownWithCapture, true);
		}
		
		private void AddChildren()
		{
			AddContainer();
			AddScrollView();
			
			AddScrollBar( PaddingTop, PaddingBottom);
		}
		
		private void AddContainer()
		{
			mContainer_mc = new AppDisplayObjectContainer();
			addChild( mContainer_mc);
			
			mDraggableBase_mc = new BackgroundView ( BackgroundStyle.DEBUG, 0, true);
			mDraggableBase_mc.width = MaskRect.width;
			mDraggableBase_mc.height = MaskRect.height;
			mContainer_mc.addChild( mDraggableBase_mc);
		}
		
		private void AddScrollView()
		{
			mScroll_mc = new AppDisplayObjectContainer();
			mContainer_mc.addChild( mScroll_mc);
			
			mScroll_mc.y = PaddingTop;
		    mScroll_mc.x = PaddingLeft;
		}

        private void RemoveScrollBar()
        {
            if( mScrollBar_mc != null)
            {
                mScrollBar_mc.Destroy();
                removeChild( mScrollBar_mc);
                mScrollBar_mc = null;
            }
        }
		
		private void AddScrollBar( float paddingTop, float paddingBottom)
		{
            RemoveScrollBar();

			float height;
			{
				var rect = MaskRect;
				height = rect.height - paddingTop - paddingBottom;
			}
			
			mScrollBar_mc = new ScrollBar( this, height);
			addChild( mScrollBar_mc);
			
			mScrollBar_mc.x = MaskRect.width * 0.967F;
			mScrollBar_mc.y = paddingTop;
		}
		
		
		private void SetScrollVelocity()
		{
			// Movement since the last frame's sample; mPrevMouseY is reset here each pressed
			// frame, and Drag measures from it too.
			float mouseDistance = mouseY - mPrevMouseY;
			
			var prevPos = mIsPositiveDir;
			mIsPositiveDir = (mouseDistance > 0);
			
			mPrevMouseY = mouseY;
			
			// Moves under 10 px count as zero for speed, though they still set the direction.
			if( Mathf.Abs( mouseDistance) < 10)
			{
				mouseDistance = 0;
			}
			
			if( prevPos != mIsPositiveDir)
			{
				// Reversing direction throws away the built-up speed.
				mVelocity = 0;
			}

            var targetVelocity = mouseDistance * VELOCITY_COEFFICIENT;

            // Blends new and old speed: 20 px a frame gives (80 + 0) * 0.4 = 32, and another 20 px
            // gives (80 + 32) * 0.4 = 44.8.
            mVelocity = (targetVelocity + mVelocity) * 0.4f;
        }
		
		private float ConvertValidScrollY( float to)
		{
			if( PaddingTop < to)
			{
				to = PaddingTop;
			}
			else if( MinScrollY > to)
			{
				to = MinScrollY;
			}	
			
			return to;
		}
		
		private void Drag()
		{
			mMouseStoppedCounter = 0;
			
			if( !mScrolling)
			{
				// The first move of a scroll rebases the sample so the content does not jump.
				mPrevMouseY = mouseY;
			}
			
			mScrolling = true;
			
			float distance = mouseY - mPrevMouseY;
			
			if( IsMaxScrollY || IsMinScrollY)
			{
				// Beyond either bound the content follows the finger at one fifth of its distance,
				// giving a rubber-band feel.
				distance *= 0.2F;
			}
			
			mScroll_mc.y += distance;
		}
		
		private void Scroll()
		{
			mScrolling = true;
			
			OnFrameChanged( null);
		}
		
		private void DetectMouseStop()
		{
			mMouseStoppedCounter++;
			
			if( mMouseStoppedCounter >= DETECT_MOUSE_STOPPED_FRAMES)
			{
				// Holding still for seven frames before release leaves no fling.
				mVelocity = 0;
				mMouseStoppedCounter = 0;
			}
		}

		private void OnFrameChanged ( CEvent e)
		{
            if ( mScrollBar_mc.Dragging)
		    {
			    // Dragging the bar zeroes the multiplier so that leftover momentum cannot fight
			    // the bar.
			    mAccel = 0;
		    }
		    if( !mScrollEnabled || !mScrolling) {
		        return;
		    }
		    
		    float prevY = mScroll_mc.y;
		    
		    if( mIsPressed) {
		        
		        SetScrollVelocity();
		        DetectMouseStop();
		        
		    } else {
		        
		        bool isMaxScrollY = IsMaxScrollY;
		        bool isMinScrollY = IsMinScrollY;
		        
		        
		        if( Mathf.Abs( mVelocity) <= MIN_VELOCITY) {
		            mVelocity = 0;
		            
		            var py = 0.0F;
					
					if( !ScrollRequired || isMaxScrollY)
					{
						py = MaxScrollY;
		                // Closes 75% of the gap each frame: from 100 toward 10 it goes to 32.5,
		                // then 15.6, then 11.4, which is within 2 of the bound and snaps to it.
		                mScroll_mc.y += ( py - mScroll_mc.y) * BOUNCE_COEFFICIENT;
					}
					else if( isMinScrollY)
					{
						py = MinScrollY;
						mScroll_mc.y += ( py - mScroll_mc.y) * BOUNCE_COEFFICIENT;
					}
		            
		            // Inside the bounds py stays 0, so scrolling there ends through the idle check
		            // below instead.
		            if( Mathf.Abs( mScroll_mc.y - py) < 2)
		            {
		                mScroll_mc.y = py;
		                mScrolling = false;
		            }
		            
		        } else
		        {
		            if( isMaxScrollY || isMinScrollY)
		            {
		                // Out of bounds, fast momentum is cut to 6 with a multiplier of 0.1, so it
		                // moves 0.6 and then falls into the bounce branch.
		                mVelocity = ( mVelocity > 0)? MIN_VELOCITY: -MIN_VELOCITY;
	                    mAccel = 0.1F;
	                }
		            
		            // Inside the bounds, speed shrinks by mAccel each frame: 44.8 becomes 40.3 at
		            // 0.9.
		            mVelocity *= mAccel;
		            mScroll_mc.y += mVelocity;
					
		        }
				
		    }

            // Ends the scroll once a released frame moves nothing, so frames stop doing work.
            if (!mIsPressed && mScrolling && mVelocity == 0 && prevY == mScroll_mc.y)
            {
                mScrolling = false;
            }

            OnScroll();
		}

        protected virtual void OnScroll()
        {
            float p = 0.0F;
            // Fraction scrolled from the top, such as (10 - -155) / 330 = 0.5; it is 0 when there
            // is no scroll range.
            float my = PaddingTop - mScroll_mc.y;
            if ( TotalScrollHeight > 0)
            {
                p = my / TotalScrollHeight;
            }

            mScrollBar_mc.Update(p);

			if( null != ScrollCallback)
			{
				ScrollCallback( ScrollY);
			}

        }
		
		private void AddMouseEvents()
		{
            addEventListener( MouseEvent.MOUSE_MOVE, OnMouseMove);
			// Release is heard on the stage so that letting go outside the view still ends the
			// press.
			stage.addEventListener( MouseEvent.MOUSE_UP, OnMouseUp);
			stage.addEventListener( MouseEvent.CLICK, OnMouseUp);
		}
		
		private void RemoveMouseEvents()
		{
			removeEventListener( MouseEvent.MOUSE_MOVE, OnMouseMove);
			// The view may already be off the stage when it is destroyed.
			if( null != stage)
			{
				stage.removeEventListener( MouseEvent.MOUSE_UP, OnMouseUp);
				stage.removeEventListener( MouseEvent.CLICK, OnMouseUp);
			}
		}
	}
}
