/*
 * Shows a full-stage lock overlay made of a BackgroundView, a busy indicator and, on request, a
 * tappable panel that displays a numeric user id with a progress counter above it. Create returns
 * a subclass on Android and iPhone that drives NativeIndicatorUtils instead of building an
 * ActivityIndicator. Both constructors store the visibility flags before AddChildren, because
 * AddChildren feeds them through the property setters to the new children. ShowContactId clears
 * any earlier panel and starts a coroutine that builds the new one, waits a frame, and then
 * reveals it inside a button. DestroyContactId undoes that work.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
	public class StageLockView : AppDisplayObjectContainer
	{
		protected BackgroundView mBase_mc;
		private ActivityIndicator mIndicator_mc;
		private MovieClip mContactId_mc;
		private UIButton mContactId_btn;
		private IEnumerator mAddContactIdTask;
		private TextField mProgress_txt;
		
		public StageLockView()
		{
		}

		/// <summary>
		/// The flags must be set before AddChildren reads them. Layout must come after it, because
		/// Layout positions mIndicator_mc, which AddChildren creates.
		/// </summary>
		public StageLockView(bool visibleIndicator, bool visibleBackground)
		{
			mVisibleIndicator = visibleIndicator;
			mVisibleBackground = visibleBackground;

			AddChildren();

			Layout();
		}
		
		/// <summary>
		/// At most one panel exists at a time, because the previous panel and coroutine are torn
		/// down first. The callback runs when the finished panel is tapped.
		/// </summary>
		public void ShowContactId(ulong userId, System.Action callback)
		{
			DestroyContactId();
			mAddContactIdTask = AddContactId(userId, callback);
			mAddContactIdTask.StartCoroutine();
		}

		public void SetProgress(int progress)
		{
			// This stays a no-op until AddContactId has created the progress text field.
			if (mProgress_txt == null)
			{
				return;
			}
			mProgress_txt.text = progress.ToString();
		}

		protected override void Layout()
		{
			base.Layout();
			
			// Centres the indicator on the stage and scales it by LayoutUtils.MIN_SCALE.
			mIndicator_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mIndicator_mc.y = LayoutUtils.STAGE_H * 0.5f;
			Scale (mIndicator_mc, LayoutUtils.MIN_SCALE);
		}

		public override void Destroy()
		{
			mBase_mc.Destroy();
			// The null check is needed because the native-indicator subclass never creates
			// mIndicator_mc. mBase_mc is always built, so it needs no check.
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
			}
			DestroyContactId();
			
			base.Destroy();
		}
		
		protected bool mVisibleIndicator;
		/// <summary>
		/// The setter dereferences mIndicator_mc, so it only works after AddChildren. It is virtual
		/// so the subclass can route it to the native indicator instead.
		/// </summary>
		public virtual bool VisibleIndicator
		{
			get
			{
				return mVisibleIndicator;
			}
			set
			{
				mVisibleIndicator = value;
				mIndicator_mc.visible = mVisibleIndicator;
				if (mVisibleIndicator)
				{
					mIndicator_mc.StartAnimation();
				}
				else
				{
					mIndicator_mc.StopAnimation();
				}
			}
		}
		
		protected bool mVisibleBackground;
		public bool VisibleBackground
		{
			get
			{
				return mVisibleBackground;
			}
			set
			{
				mVisibleBackground = value;
				mBase_mc.alpha = mVisibleBackground ? 1 : 0;
			}
		}
		
		/// <summary>
		/// Reads false, and ignores writes, while no panel is published. This includes the frame in
		/// which AddContactId is still waiting.
		/// </summary>
		public bool VisibleContactId
		{
			get
			{
				return mContactId_mc != null && mContactId_mc.visible;
			}
			set
			{
				if (mContactId_mc != null)
				{
					mContactId_mc.visible = value;
				}
			}
		}
		
		public virtual void Show()
		{
			if (VisibleIndicator)
			{
				// The animation restarts only when the indicator flag is on. Both visible and
				// alpha are restored because Hide clears both.
				mIndicator_mc.StartAnimation();
			}
			
			visible = true;
			alpha = 1;
		}
		public virtual void Hide()
		{
			// Stops the animation whatever the flag is, so a hidden view never keeps animating.
			mIndicator_mc.StopAnimation();
			
			visible = false;
			alpha = 0;
		}
		
		protected virtual void AddChildren()
		{
			mAsset_mc = new AppDisplayObjectContainer();
			addChild(mAsset_mc);
			
			mBase_mc = new BackgroundView(0.5f);
			// Inserted at index 0 so the background sits beneath the indicator and any contact-id
			// panel added later.
			mAsset_mc.addChildAt(mBase_mc, 0);
			VisibleBackground = mVisibleBackground;
			
			mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.PIECE_WHITE);
			mAsset_mc.addChild(mIndicator_mc);
			VisibleIndicator = mVisibleIndicator;
		}
		
		private IEnumerator AddContactId(ulong userId, System.Action callback)
		{
			// userId is unsigned, so only 0 ends the coroutine early, and then no panel is built.
			if (userId <= 0)
				yield break;

			MovieClip contactId_mc = new MovieClip();
			contactId_mc.visible = false;
			
			// contactId text mc create
			var txt_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "ContactIdText");
			var txt = txt_mc.AsTextField("txt");
			txt.text = userId.ToString();
			
			// background create
			var base_mc = LinkageSWF.CreateScale9MovieClip(LinkageSWF.EMBED_ASSETS, "ContactIdBase");
			// Widens the background by the text width. For example, a base 100 wide with text 200
			// wide gives scaleX 3, so the base becomes 300 wide.
			base_mc.scaleX = (base_mc.width + txt_mc.width) / base_mc.width;
			contactId_mc.addChild(base_mc);
			
			// contactId add
			contactId_mc.addChild (txt_mc);
			
			// position adjust
			base_mc.x = txt_mc.x = - base_mc.width * 0.5f;
			
			// progress text add
			var progress_txt_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "LoadingText");
			mProgress_txt = progress_txt_mc.AsTextField("txt");
			SetProgress (0);
			
			contactId_mc.addChild(progress_txt_mc);
			
			// Places the progress text 125 units above the panel origin.
			progress_txt_mc.y = -125;

			// mc add
			mAsset_mc.addChild(contactId_mc);
			
			contactId_mc.x = LayoutUtils.STAGE_W * 0.5f;
			// The panel origin sits at the bottom-centre of the stage.
			contactId_mc.y = LayoutUtils.STAGE_H;
			contactId_mc.ScaleToStageScale();
			
			// Waits one frame while the panel stays invisible. Only then is it shown and stored in
			// mContactId_mc, which VisibleContactId and DestroyContactId read.
			yield return null;
			
			contactId_mc.visible = true;
			mContactId_mc = contactId_mc;
			
			// button create
			mContactId_btn = new UIButton (mContactId_mc, (sender) =>
			{
				callback.Invoke();
			});
		}
		
		private void DestroyContactId()
		{
			// The coroutine is stopped first so it cannot publish a panel after teardown. The
			// button and panel are then released in turn.
			if (mAddContactIdTask != null)
			{
				mAddContactIdTask.StopCoroutine();
				mAddContactIdTask = null;
			}

			if (mContactId_btn != null)
			{
				mContactId_btn.Destroy();
				mContactId_btn = null;
			}
			if (mContactId_mc != null)
			{
				mAsset_mc.removeChild (mContactId_mc);
				mContactId_mc = null;
			}
		}
		
		public static StageLockView Create(bool visibleIndicator, bool visibleBackground)
		{
			// Android and iPhone get the subclass that uses the native indicator; all other
			// platforms get this class.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return new StageLockViewWithoutActivityIndicator(visibleIndicator, visibleBackground);
			}
			
			return new StageLockView(visibleIndicator, visibleBackground);
		}
	}
	
	/// <summary>
	/// Uses the platform's native indicator through NativeIndicatorUtils and never creates
	/// mIndicator_mc. Its constructor also skips Layout, which would dereference that null field.
	/// </summary>
	internal class StageLockViewWithoutActivityIndicator : StageLockView
	{
		public StageLockViewWithoutActivityIndicator(bool visibleIndicator, bool visibleBackground)
		{
			mVisibleIndicator = visibleIndicator;
			mVisibleBackground = visibleBackground;

			AddChildren();
		}
		
		public override bool VisibleIndicator
		{
			get
			{
				return mVisibleIndicator;
			}
			set
			{
				mVisibleIndicator = value;
				if (mVisibleIndicator)
				{
					NativeIndicatorUtils.Appear();
				}
				else
				{
					NativeIndicatorUtils.Disappear();
				}
			}
		}
		
		/// <summary>
		/// Matches the base AddChildren except that no ActivityIndicator child is built.
		/// </summary>
		protected override void AddChildren()
		{
			mAsset_mc = new AppDisplayObjectContainer();
			addChild(mAsset_mc);
			
			mBase_mc = new BackgroundView(0.5f);
			mAsset_mc.addChildAt(mBase_mc, 0);
			VisibleBackground = mVisibleBackground;
			
			VisibleIndicator = mVisibleIndicator;
		}
		
		public override void Show()
		{
			if (VisibleIndicator)
			{
				NativeIndicatorUtils.Appear();
			}
			
			visible = true;
			alpha = 1;
		}
		public override void Hide()
		{
			// Always dismisses the native indicator, whatever VisibleIndicator is set to.
			NativeIndicatorUtils.Disappear();
			
			visible = false;
			alpha = 0;
		}
	}
}
