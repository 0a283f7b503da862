/*
 * Drives a gacha machine lever that the player pulls down with a vertical pan gesture. SetupArm
 * must run first, since it supplies the arm transform, camera and completion callback.
 * StartAttention then raises the arm, and once that tween finishes, mStarted lets Update act.
 * While the finger is down, Update maps the accumulated pan distance onto the arm's height and
 * angle. On release, Update either springs the arm back up and cycles hint arrows, or the
 * gesture's Ended state runs CompleteSlideLever, which invokes the callback once and stops
 * listening to the pan.
 */
using UnityEngine;

using BraleZo.ReversiD.Assets;

using TouchScript.Gestures.Simple;
using DG.Tweening;


namespace BraleZo.ReversiD.Main.Views.Gacha
{
	using Gesture = TouchScript.Gestures.Gesture;

	using GestureStateChangeEventArgs = TouchScript.Gestures.GestureStateChangeEventArgs;


	public class GachaMachineLever : MonoBehaviour
	{
		
		const float UP_Y = 1.27f;
		const float UP_ANGLE = 335f;
		const float DOWN_Y = 1.12851799f;
		const float DOWN_ANGLE = 378f;

		/// <summary>
		/// Invoked and cleared in CompleteSlideLever, so a null value also blocks any later
		/// completion.
		/// </summary>
		System.Action mLeverCallback;

		bool mHidden = false;

		SimplePanGesture mPanGesture;
		GachaMachineArrow mArrow_1;
		GachaMachineArrow mArrow_2;
		GachaMachineArrow mArrow_3;
		GameObject mAttention;
		Transform mArmTf;
		Transform mCameraTf;

		Sequence mArmAutoSequence;
		bool mStarted = false;

		bool mHiddenAttention = false;
		/// <summary>
		/// Starts at 80 rather than 0, so the first hint arrow appears after 20 idle Update calls
		/// instead of 100.
		/// </summary>
		int mAttentionTimingCounter = 80;

		Collider mLeverCollider;

		/// <summary>
		/// True while the arm sits in the bottom 20% of its travel; Ended only completes the pull
		/// when this is set.
		/// </summary>
		bool mIsLeverSlideDown = false;


		void Awake() {
			
		}

		void Start() {
			mAttention = transform.Find("Attention").gameObject;
			SetupArrow( mAttention.transform.Find("Arrow_1").gameObject, ref mArrow_1 );
			SetupArrow( mAttention.transform.Find("Arrow_2").gameObject, ref mArrow_2 );
			SetupArrow( mAttention.transform.Find("Arrow_3").gameObject, ref mArrow_3 );

			mPanGesture = GetComponent<SimplePanGesture>();
			mPanGesture.StateChanged += PanStateChanged;

			mLeverCollider = gameObject.GetComponent<Collider>();
		}


		void OnApplicationPause( bool pause ) {
			// Stops the pan gesture from firing while the application is paused.
			mPanGesture.enabled = !pause;
		}


		bool mIsTouching = false;
		/// <summary>
		/// Half of each pan delta is added here without clamping, so overshoot past either end must
		/// be dragged back before the arm moves again.
		/// </summary>
		float mPanDistanceY = 0f;
		void Update() {
			if ( mHidden ) return;
			if ( !mStarted ) return;

			if ( mIsTouching ) {
				SlideArmByGesture();
			} else {
				if ( mPanDistanceY != 0f ) {
					// Shorter return time the further the lever was pulled: at percent 0.5 it is
					// 0.35 s, and at percent 1 it is 0, which ReadyAttentionArm raises to 0.3 s.
					var attentionTime = ( 1f - CurrentPanPercent ) * 0.7f;
					ReadyAttentionArm( attentionTime );

					mPanDistanceY = 0f;
				}


				AttentionIfNeed();
			}
		}

		private void PanStateChanged(object sender, GestureStateChangeEventArgs e) {
			switch (e.State) {
			case Gesture.GestureState.Began:
				mIsTouching = true;
				break;
			case Gesture.GestureState.Cancelled:
			case Gesture.GestureState.Failed:
				mIsTouching = false;
				break;
			case Gesture.GestureState.Ended:
				mIsTouching = false;
				if ( mStarted && mIsLeverSlideDown && mLeverCallback != null ) {
					CompleteSlideLever();
				}
				break;
			case Gesture.GestureState.Changed:
				var pan = mPanGesture.LocalDeltaPosition;
				mPanDistanceY += (pan.y * 0.5f);
				break;
			}
		}

		void CompleteSlideLever() {
			AudioManager.PlayAudioEvent("sfx_sys047");

			SetArmTransform( DOWN_Y, DOWN_ANGLE );

			// From() starts the camera 0.02 higher and bounces it back to where it was;
			// SetUpdate(true) lets it run regardless of Time.timeScale.
			mCameraTf.DOMoveY( mCameraTf.position.y + 0.020f, 0.20f ).From().SetUpdate( true ).SetEase( DG.Tweening.Ease.OutBounce );

			// Unsubscribing here stops any later pan from moving the arm or completing the pull
			// again.
			mPanGesture.StateChanged -= PanStateChanged;

			mLeverCallback();
			mLeverCallback = null;
		}


		public void SetupArm( System.Action leverCallback, Transform cameraTf ) {
			GameObject lever_go = GameObject.Find("lever_anm");
			// The lever's own Animation is switched off so it does not overwrite the pose set by
			// the tweens and gesture.
			lever_go.GetComponent<UnityEngine.Animation>().enabled = false;

			mLeverCallback = leverCallback;
			mCameraTf = cameraTf;
			mArmTf = lever_go.transform;
			SetFirstArmTransform();
		}

		void SetFirstArmTransform() {
			var armPos = mArmTf.localPosition;
			armPos.y = 1.15f;
			mArmTf.localPosition = armPos;

			var armAngle = mArmTf.localEulerAngles;
			armAngle.x = 20;
			mArmTf.localEulerAngles = armAngle;
		}

		void ReadyAttentionArm( float time = 0.7f ) {
			// The collider stays off until OnAttentionStartReady finishes, so the lever cannot be
			// grabbed mid-animation.
			mLeverCollider.enabled = false;

			if ( time < 0.3f ) time = 0.3f;


			var ease = Ease.InQuad;

			var seq = DOTween.Sequence();
			seq.SetUpdate(true);
			seq.SetEase(ease);

			seq.Append(
				mArmTf.DOLocalMoveY( 1.29f, time )
			);

			seq.Join(
				mArmTf.DORotate( new Vector3(-25f, 0f, 0f), time )
			);

			seq.OnComplete( OnAttentionStartReady );

			AudioManager.PlayAudioEvent("sfx_sys047");
		}


		void OnAttentionStartReady() {

			var ease = Ease.OutBounce;
			var seq = DOTween.Sequence();
			seq.SetUpdate(true);
			seq.SetEase(ease);
			seq.Append(
				mArmTf.DOLocalMoveY( UP_Y, 0.25f )
			);


			// A small downward camera jolt timed with the arm landing at UP_Y.
			seq.Join( mCameraTf.DOMoveY( mCameraTf.position.y + 0.006f, 0.30f ).From() );

			seq.OnComplete(() =>
				{
					mLeverCollider.enabled = true;
					// Setting mStarted here is what lets Update start handling gestures and hints.
					mStarted = true;
				}
			);
		}


		void AttentionArm() {
			mArmAutoSequence = DOTween.Sequence();
			mArmAutoSequence.SetUpdate(true);

			mArmAutoSequence.Append(
				mArmTf.DORotate( new Vector3(-18f, 0f, 0f), 0.4f ).SetEase( Ease.InQuad )
			);
			mArmAutoSequence.Append(
				mArmTf.DORotate( new Vector3(-25f, 0f, 0f), 0.8f ).SetEase( Ease.InQuad )
			);
		}


		void ShowAttention() {
			// Runs on every idle Update but only acts right after HideAttention, so the hint cycle
			// restarts from zero after each drag.
			if ( !mHiddenAttention ) return;
			mHiddenAttention = false;

			mAttentionTimingCounter = 0;
			mArrow_1.Hide();
			mArrow_2.Hide();
			mArrow_3.Hide();
		}

		void HideAttention() {
			if ( mHiddenAttention ) return;
			mHiddenAttention = true;

			// Stops any running arm wiggle from AttentionArm so it does not fight the
			// gesture-driven pose.
			mArmAutoSequence.Kill();

			mAttentionTimingCounter = 0;
			mArrow_1.Hide();
			mArrow_2.Hide();
			mArrow_3.Hide();
		}


		void AttentionIfNeed() {
			ShowAttention();

			mAttentionTimingCounter++;

			// Counts are Update calls: arrow 1 and the arm wiggle come at 100, arrow 2 at 105, and
			// arrow 3 at 110, after which the counter returns to 0.
			float a1_time = 100;
			float a2_time = a1_time + 5;
			float a3_time = a2_time + 5;

			if ( mAttentionTimingCounter == a1_time ) {
				mArrow_1.Attention();
				AttentionArm();
			} else
			if ( mAttentionTimingCounter == a2_time ) {
				mArrow_2.Attention();
			} else
			if (mAttentionTimingCounter == a3_time) {
				mArrow_3.Attention();
				mAttentionTimingCounter = 0;
			}
		}


		void SlideArmByGesture() {
			HideAttention();

			var percent = CurrentPanPercent;
			// Full height (percent 1) gives UP_ANGLE 335, and the bottom gives 378. For example, a
			// pan distance of -0.07 gives y 1.2, percent about 0.505, and an angle of about 356.
			var angle = Mathf.Lerp( UP_ANGLE, DOWN_ANGLE, 1 - percent );
			SetArmTransform( ToCurrentArmY, angle );

			// Percent below 0.2 means y under about 1.157, which needs a pan distance below about
			// -0.113.
			mIsLeverSlideDown = percent < 0.2f;
		}


		/// <summary>
		/// The arm's height is the rest height UP_Y offset by the pan, clamped into [DOWN_Y, UP_Y].
		/// </summary>
		float ToCurrentArmY { get { return Mathf.Clamp( mPanDistanceY + (UP_Y), DOWN_Y, UP_Y ); } }
		float CurrentPanPercent { get { return ( ToCurrentArmY - DOWN_Y ) / ( UP_Y - DOWN_Y ); } }

		void SetArmTransform( float y, float angleX ) {
			var pos = mArmTf.localPosition;
			var angle = mArmTf.localEulerAngles;

			pos.y = y;
			angle.x = angleX;

			mArmTf.localPosition = pos;
			mArmTf.localEulerAngles = angle;
		}


		void DumpArmInfo() {
			var pos = mArmTf.localPosition;
			var angle = mArmTf.eulerAngles;

			UnityEngine.Debug.Log("Arm info.\n");
			UnityEngine.Debug.Log("y: "+pos.y+", angleY: "+angle.x );
			UnityEngine.Debug.Log("mPanDistanceY: "+mPanDistanceY);
			UnityEngine.Debug.Log("mIsLeverSlideDown: "+mIsLeverSlideDown);
		}

		public void StartAttention()
		{
			ReadyAttentionArm();
		}

		public void StopAttention()
		{
			mStarted = false;
			// Clearing mStarted stops Update from handling touches and hints.
			mAttention.SetActive(false);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			mHidden = true;
		}


		void SetupArrow( GameObject arrow_go, ref GachaMachineArrow arrow ) {
			arrow = arrow_go.AddComponent<GachaMachineArrow>();
		}
	}
}
