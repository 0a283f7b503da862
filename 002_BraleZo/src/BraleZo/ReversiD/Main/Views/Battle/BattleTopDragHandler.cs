/*
 * Turns Unity pointer events on its object into tap, long-tap and horizontal drag callbacks.
 * OnPointerDown starts a press timer that Update advances. Either release or the timer passing 0.4
 * seconds ends the press through OnTapEnd, which reports Tap or LongTap at most once per press. A
 * drag is reported only after the pointer moves more than 50 pixels sideways from where Unity
 * began the drag, and crossing that threshold cancels the press timer, so no tap follows. Drag
 * positions are sent as the screen centre plus the offset from the drag start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    //タップドラッグを見るやつ
    //誰が使うかわからないのでコンポーネント型で
    public class BattleTopDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        #region [Variables]
        //長押し判定の時間
        private const float LONG_PRESS_DURATION = 0.4f;
        //ドラッグ認定する距離
        private const float DRAG_THRESHOLD = 50;

        public bool IsDragging
        {
            get { return this.m_Dragging; }
        }

        private UnityAction<Vector2, DragState> m_DragCallback;
        private UnityAction<TapState> m_TapCallback;

        //画面の中心
        private Vector2 m_ScreenCenterPos;
        //ドラッグ開始場所
        private Vector2 m_BeginDragPos;

        //生のドラッグをonになっているか
        private bool m_RawDragging = false;
        //ドラッグ認定済みか
        private bool m_Dragging;
        //長押し判定に使う変数、クリックされてからの経過時間
        //-1の時は計測をOFFにしている
        private float m_PressingAccum = -1;

        #endregion

        #region [Methods]
        public void Setup(UnityAction<Vector2, DragState> dragCallback, UnityAction<TapState> tapCallback)
        {
            this.m_DragCallback = dragCallback;
            this.m_TapCallback = tapCallback;
        }


        #region IBeginDragHandler
        /// <summary>
        /// ドラッグ開始
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            this.m_RawDragging = true;
            this.m_BeginDragPos = eventData.position;
            this.m_ScreenCenterPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
        #endregion

        #region IDragHandler
        /// <summary>
        /// ドラッグ中
        /// </summary>
        public void OnDrag( PointerEventData eventData )
        {
            if ( this.m_Dragging == false )
            {
                //ドラッグ判定を満たしていない
                if( Mathf.Abs( (eventData.position - this.m_BeginDragPos).x) > BattleTopDragHandler.DRAG_THRESHOLD )
                {
                    this.m_Dragging = true;

                    //カウントを無効にしておく
                    this.m_PressingAccum = -1;

                    if ( this.m_DragCallback != null )
                        this.m_DragCallback.Invoke( this.m_ScreenCenterPos, DragState.Begin );
                }
            }
            else
            {
                if ( this.m_DragCallback != null )
                    this.m_DragCallback.Invoke( this.GetScreenPosFromCenter(eventData), DragState.Drag );
            }
        }
        #endregion

        #region IEndDragHandler
        /// <summary>
        /// ドラッグ終わり
        /// </summary>
        public void OnEndDrag( PointerEventData eventData )
        {
            if ( this.m_Dragging )
            {
                if ( this.m_DragCallback != null )
                    this.m_DragCallback.Invoke( this.GetScreenPosFromCenter( eventData ) , DragState.End);
            }

            // Reset after End is sent, so the next drag has to cross the threshold again.
            this.m_Dragging = false;
            this.m_RawDragging = false;
        }
        #endregion


        /// <summary>
        /// 画面の中心からどれくらいの場所についたか
        /// </summary>
        private Vector2 GetScreenPosFromCenter( PointerEventData eventData )
        {
            Vector2 diff = eventData.position - this.m_BeginDragPos;

            // On a 1080 by 1920 screen, a drag that began at (100, 500) with the pointer now at
            // (300, 520) gives (540, 960) + (200, 20) = (740, 980).
            return this.m_ScreenCenterPos + diff;
        }

        #region IPointerDownHandler
        /// <summary>
        /// 押下開始
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            //判定の開始
            this.m_PressingAccum = 0;
        }
        #endregion

        #region IPointerUpHandler
        /// <summary>
        /// 押下終了
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            this.OnTapEnd();
        }
        #endregion

        /// <summary>
        /// フレーム毎の時間経過で長押し判定関連の処理
        /// </summary>
        private void Update()
        {
            //0以上なら計測状態
            if (this.m_PressingAccum >= 0)
            {
                this.m_PressingAccum += Time.deltaTime;

                if (this.m_PressingAccum > BattleTopDragHandler.LONG_PRESS_DURATION)
                {
                    // Sends LongTap as soon as the time passes, without waiting for release.
                    // OnTapEnd then sets the timer to -1, so the later OnPointerUp does nothing.
                    this.OnTapEnd();
                }
            }
        }

        private void OnTapEnd()
        {
            // -1 means no press is being timed: the long tap was already sent, a drag cancelled
            // the timer, or no press started.
            if (this.m_PressingAccum < 0)
            {
                return;
            }

            //指定の時間長押ししてたら、ロングタップ判定
            if(this.m_PressingAccum > BattleTopDragHandler.LONG_PRESS_DURATION)
            {
                //ドラッグしてなかったら
                if ( this.m_RawDragging == false )
                {
                    if ( this.m_TapCallback != null )
                        this.m_TapCallback.Invoke( TapState.LongTap );
                }
            }
            else
            {
                if(this.m_Dragging == false)
                {
                    if ( this.m_TapCallback != null )
                        this.m_TapCallback.Invoke( TapState.Tap );
                }
            }

            // Stops timing, so each press gives at most one tap callback.
            this.m_PressingAccum = -1;
        }
        #endregion
    }
}
