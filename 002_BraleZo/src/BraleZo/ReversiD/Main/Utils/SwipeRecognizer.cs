/*
 * MonoBehaviour that polls the first touch every frame and reports touch begin, finger movement
 * and end-of-touch gestures to the handlers registered through Register. Positions are flipped to
 * a top-left origin so they match the SwipeArea rectangle, which is built from the display
 * container's global position and its accumulated scale. On release, the dominant axis of the
 * total displacement decides the swipe direction, and a swipe counts only past SWIPE_DISTANCE.
 * Otherwise the result is TOUCH_END. A single args object is reused for every dispatch, so
 * handlers see values that are overwritten on the next event.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Utils
{
    /// <summary>
    /// One instance is owned by each recognizer and refilled on every dispatch; handlers should
    /// copy Direction and Type if they need them later.
    /// </summary>
    public class SwipeGestureEventArgs : EventArgs
    {
        public Vector2 Direction;
        public GestureType Type;
    }

    public class SwipeRecognizer : MonoBehaviour
    {
        /// <summary>
        /// Computed once, when the class is first used, as 15% of the screen width at that moment.
        /// Example: a 1080-pixel-wide screen gives 162 pixels.
        /// </summary>
        public static readonly float SWIPE_DISTANCE = Screen.width * 0.15f;

        /// <summary> タッチ開始位置 </summary>
        private Vector2 mStartPosition = Vector2.zero;
        /// <summary> タッチ中かどうか </summary>
        private bool mIsDown = false;
        /// <summary>
        /// Hit area in the same top-left-origin coordinates as GetScreenFingerPosition; it is
        /// recomputed only when SwipeArea is assigned.
        /// </summary>
        private Rect mRect = new Rect();
        private SwipeGestureEventArgs mArgs = null;
        private DisplayObjectContainer swipeArea = null;

        /// <summary>
        /// Starts with a no-op handler, so Register and Unregister never leave it null and
        /// dispatching needs no null check.
        /// </summary>
        private event EventHandler<SwipeGestureEventArgs> SwipeGestureEvent = (s, e) => { };

        /// <summary>
        /// Set on the first qualifying move of a touch and cleared by ResetState, so the axis stays
        /// locked for the rest of that touch.
        /// </summary>
        private bool mSwipeDirectionDetected = false;
        public bool IsVerticalSwipe { get; private set; }

        private void Awake()
        {
            // Created in Awake so the shared args exist before the first Update can dispatch.
            mArgs = new SwipeGestureEventArgs();
        }
        
        private void Update()
        {
            // While an alert is shown, any touch in progress is dropped: mIsDown goes false, so
            // its later moves and end are ignored until a new touch begins.
            if (SwipeGestureEvent == null || Alert.IsActive)
            {
                mIsDown = false;
                return;
            }

            // GetTouch returns Canceled when no finger is down. Canceled and Stationary match no
            // case, so those frames do nothing.
            switch (GetTouch())
            {
            case TouchPhase.Began:
                {
                    ResetState();
                    mStartPosition = GetScreenFingerPosition();
                    mIsDown = true;

                    // A touch starting outside the area is marked not down. TOUCH_BEGAN is still
                    // dispatched below, but its moves and its end are ignored.
                    if (SwipeArea != null && !mRect.Contains(mStartPosition))
                    {
                        mIsDown = false;
                    }
                    
                    DispatchSwipeGestureEvent(Vector2.zero, GestureType.TOUCH_BEGAN);
                    break;
                }
            case TouchPhase.Moved:
                if (mIsDown)
                {
                    Vector2 nowPos = GetScreenFingerPosition();
                    Vector2 direction = nowPos - mStartPosition;

                    if (!mSwipeDirectionDetected)
                    {
                        float xDir = Math.Abs(direction.x);
                        float yDir = Math.Abs(direction.y);
                        // The axis is locked only once both components are nonzero. A purely
                        // horizontal first move such as (5, 0) exits Update with no MOVING_FINGER
                        // event. A move of (5, 2) locks horizontal.
                        if (xDir == 0 || yDir == 0)
                        {
                            return;
                        }
                        
                        // Equal magnitudes count as horizontal.
                        IsVerticalSwipe = Math.Abs(direction.y) > Math.Abs(direction.x);
                        mSwipeDirectionDetected = true;
                    }
                    
                    DispatchSwipeGestureEvent(direction, GestureType.MOVING_FINGER);
                }
                break;
            case TouchPhase.Ended:
                if (mIsDown)
                {
                    Vector2 endPosition = GetScreenFingerPosition();
                    Vector2 direction = endPosition - mStartPosition;

                    GestureType gestureType = GestureType.TOUCH_END;

                    // Equal magnitudes fall through to the vertical branch. Example with
                    // SWIPE_DISTANCE 162: (-200, 50) gives SWIPE_TO_LEFT, and (100, 40) stays
                    // TOUCH_END. Because y is flipped, a negative y means the finger moved up the
                    // screen.
                    if (Math.Abs(direction.x) > Math.Abs(direction.y))
                    {
                        if (direction.x < -(SWIPE_DISTANCE))
                        {
                            gestureType = GestureType.SWIPE_TO_LEFT;
                        }
                        else if (direction.x > SWIPE_DISTANCE)
                        {
                            gestureType = GestureType.SWIPE_TO_RIGHT;
                        }
                    }
                    else
                    {
                        if (direction.y < -(SWIPE_DISTANCE))
                        {
                            gestureType = GestureType.SWIPE_TO_UP;
                        }
                        else if (direction.y > SWIPE_DISTANCE)
                        {
                            gestureType = GestureType.SWIPE_TO_DOWN;
                        }
                    }
                    
                    DispatchSwipeGestureEvent(direction, gestureType);
                    // Reset only after dispatch, so handlers can still read IsVerticalSwipe for
                    // the touch that just ended.
                    ResetState();
                }
                break;
            }
        }

        /// <summary>
        /// スワイプ認識エリアを設定します.
        /// </summary>
        public DisplayObjectContainer SwipeArea
        {
            get { return swipeArea; }
            set
            {
                swipeArea = value;
                // Assigning the area is the only point where the hit rectangle is recomputed.
                UpdateDisplayObjectRect();
            }
        }

        /// <summary>
        /// TOUCH_BEGAN時のタッチ位置を返す
        /// </summary>
        public Vector2 TouchBaganPosition
        {
            get
            {
                return mStartPosition;
            }
        }

        public void Register(EventHandler<SwipeGestureEventArgs> action)
        {
            // Removing first means a handler registered twice is still called only once per event.
            Unregister(action);
            SwipeGestureEvent += action;
        }
        
        public void Unregister(EventHandler<SwipeGestureEventArgs> action)
        {
            SwipeGestureEvent -= action;
        }

        /// <summary>
        /// タッチされているかを取得する. 
        /// </summary>
        private TouchPhase GetTouch(int touchindex = 0)
        {
            if (Input.touchCount > touchindex)
            {
                return Input.GetTouch(touchindex).phase;
            }

            return TouchPhase.Canceled;
        }

        /// <summary>
        /// タッチした瞬間の位置を修正してから返す. 
        /// </summary>
        private Vector2 GetScreenFingerPosition(int touchindex = 0)
        {
            Vector2 position = Vector2.zero;
            // タッチした瞬間の位置情報を取得する
            position = Input.GetTouch(touchindex).position;
            // Converts Unity's bottom-left touch origin to top-left. Example: on a 1920-pixel-high
            // screen, y = 100 becomes 1820.
            position.y = Screen.height - position.y;
            return position;
        }

        /// <summary>
        /// スワイプ取得用イベント
        /// </summary>
        private void DispatchSwipeGestureEvent(Vector2 direction, GestureType type)
        {
            mArgs.Direction = direction;
            mArgs.Type = type;
            SwipeGestureEvent(this, mArgs);
        }
        
        private void UpdateDisplayObjectRect()
        {
            if (SwipeArea != null)
            {
                // The global position of the area's local origin becomes the rectangle's corner.
                Vector2 p = SwipeArea.localToGlobal(Vector2.zero);
                mRect.x = p.x;
                mRect.y = p.y;
                // Width and height are scaled by the area's own scale times every ancestor's
                // scale. Example: width 200, own scaleX 0.5 and one parent at 2 give 200.
                mRect.width = SwipeArea.width * rootScaleX(SwipeArea, SwipeArea.scaleX);
                mRect.height = SwipeArea.height * rootScaleY(SwipeArea, SwipeArea.scaleY);
            }
            else
            {
                mRect.height = mRect.width = mRect.x = mRect.y = 0;
            }
        }

        /// <summary>
        /// Walks up the parent chain, multiplying in each parent's scaleX, and returns when the
        /// root is reached; the root's own scale is included.
        /// </summary>
        private float rootScaleX(DisplayObjectContainer disp, float scale)
        {
            if (disp.parent == null)
            {
                return scale;
            }
            else
            {
                return rootScaleX(disp.parent, scale * disp.parent.scaleX);
            }
        }

        private float rootScaleY(DisplayObjectContainer disp, float scale)
        {
            if (disp.parent == null)
            {
                return scale;
            }
            else
            {
                return rootScaleY(disp.parent, scale * disp.parent.scaleY);
            }
        }

        private void ResetState()
        {
            mSwipeDirectionDetected = false;
            IsVerticalSwipe = false;
        }
    }
}
