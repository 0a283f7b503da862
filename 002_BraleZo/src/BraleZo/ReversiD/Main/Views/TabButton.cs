/*
 * Wraps a tab MovieClip asset (a base, an icon, an optional small icon and a corner frame) as a
 * button that reports itself when tapped. The tab switches between a large width and a small width
 * (76/85 of full) by tweening the base's horizontal scale. At the same time it moves itself to the
 * x values given through SetX and moves the icon to stay centred on the base. Selection, the "new"
 * badge and the extra icon are shown by adding or toggling child clips. AdjustFrame keeps the
 * frame corners and the icon on the base's current right edge.
 */
using System;

using pumpkin.events;
using pumpkin.display;

using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
	public class TabButton
		: BraleZo.ReversiD.Views.AppDisplayObjectContainer
	{
		public const float SCALE_L = 1f;
		/// <summary>
		/// Ratio of small tab width to large tab width.
		/// </summary>
		public const float SCALE_S = 76f / 85f;

		public TabContent TabContent { get; private set; }

		public float OpenX { get; set; }
		public float CloseX { get; set; }

		public bool Enabled
		{
			get { return mButton.Enabled; }
			set { mButton.Enabled = value; }
		}

		public bool Selected
		{
			get { return mButton.Selected; }
			set
			{
				mFrame_mc.visible = value;
				mButton.Selected = value;
				AdjustFrame();
			}
		}

		public bool IsNew
		{
			get { return (mNew_mc != null); }
			set
			{
				if (value == true) { AddNew(); }
				else { RemoveNew(); }
			}
		}

		public bool LiliaIconEnabled
		{
			get { return (mLiliaIcon_mc != null); }
			set
			{
				if (value) { AddLiliaIcon(); }
				else { RemoveLiliaIcon(); }
			}
		}

		// DisplayObjectContainer
		private DisplayObjectContainer mNew_mc;
		private UIButton mButton;
		// MovieClip
		private MovieClip mFrame_mc;
		private MovieClip mIconS_mc;
		private MovieClip mIcon_mc;
		private MovieClip mBase_mc;
		private LiliaIcon mLiliaIcon_mc;

		// float
		private float mAssetLargeX;
		/// <summary>
		/// Tab x for the large and small states. These must be set through SetX before scaling, or
		/// both stay at 0.
		/// </summary>
		private float mAssetSmallX;
		private float mIconLargeX;
		private float mIconSmallX;

		public TabButton(
			TabContent content,
			MovieClip asset,
			System.Action<TabButton> callback
		): base(asset)
		{
			this.TabContent = content;

			InitChildren();
			InitButton(callback);
		}

		public override void Destroy()
		{
			if (mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
		}

		public void SetX(float largeX, float smallX)
		{
			mAssetLargeX = largeX;
			mAssetSmallX = smallX;
		}

		public void ResetState()
		{
			mButton.ResetState();
		}

		public void ScaleToLarge(float time = .2f)
		{
			// The frame is realigned on every tween step and once more at the end, so its corners
			// follow the changing base width.
			ScaleXTo(mBase_mc, SCALE_L, time).OnUpdate(AdjustFrame).OnComplete(AdjustFrame);
			MoveTo(this, mAssetLargeX, y, time);
			MoveTo(mIcon_mc, mIconLargeX, mIcon_mc.y, time);

			if (ExistSmallIcon == true)
			{
				mIcon_mc.visible = true;
				mIconS_mc.visible = false;
				MoveTo(mIconS_mc, mIconLargeX, mIcon_mc.y, time);
			}
		}

		public void ScaleToSmall(float time = .2f)
		{
			ScaleXTo(mBase_mc, SCALE_S, time).OnUpdate(AdjustFrame).OnComplete(AdjustFrame);
			MoveTo(this, mAssetSmallX, y, time);
			MoveTo(mIcon_mc, mIconSmallX, mIcon_mc.y, time);

			if (ExistSmallIcon == true)
			{
				mIconS_mc.visible = true;
				mIcon_mc.visible = false;
				MoveTo(mIconS_mc, mIconSmallX, mIcon_mc.y, time);
			}
		}
		public void UpdateHighlight(bool highlight)
		{
			if (highlight)
			{
				mButton.GenerateHighlight(this);
			}
			else
			{
				mButton.DestroyHighlight();
			}
		}
		private void InitChildren()
		{
			mFrame_mc = AsMovieClip(mAsset_mc, "frame_mc");
			mIcon_mc = AsMovieClip(mAsset_mc, "icon_mc");
			mIconS_mc = AsMovieClip(mAsset_mc, "icon_s_mc");
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");

			mIcon_mc.stop();
			mBase_mc.stop();

			mIcon_mc.mouseEnabled = false;
			// Icon centre points. For example, a base width of 170 gives 85 when large and 170 ×
			// 76/85 × 0.5 = 76 when small.
			mIconLargeX = mBase_mc.width * .5f;
			mIconSmallX = mBase_mc.width * SCALE_S * .5f;

			if (ExistSmallIcon == true)
			{
				mIconS_mc.stop();
				mIconS_mc.visible = false;
				mIconS_mc.mouseEnabled = false;
			}

			mFrame_mc.visible = false;
		}

		private void InitButton(System.Action<TabButton> callback)
		{
			mButton = new UIButton(mBase_mc,
				sender =>
				{
					callback(this);
				},
				(sender, frame) =>
				{
					// The icon frames are kept in step with the button's state frame. The
					// highlighted state drops the whole asset 5 units to look pressed.
					int i = (int)frame;
					mIcon_mc.gotoAndStop(i);
					if (ExistSmallIcon == true)
					{
						mIconS_mc.gotoAndStop(i);
					}

					switch (frame)
					{
						case ButtonStateFrame.NORMAL:
							mAsset_mc.y = 0;
							break;

						case ButtonStateFrame.HIGHLIGHTED:
							mAsset_mc.y = 5;
							break;

						case ButtonStateFrame.DISABLED:
							mAsset_mc.y = 0;
							break;

						case ButtonStateFrame.SELECTED:
							mAsset_mc.y = 0;
							break;
					}
				});

			mButton.EnabledFrame = true;
		}

		private void AddNew()
		{
			// Adding again is ignored, so the badge is never duplicated.
			if (mNew_mc != null) { return; }

			mNew_mc = new NewIcon(NewIconType.TAB, true);
			addChild(mNew_mc);

			mNew_mc.x = 15f;
			mNew_mc.y = 10f;
		}

		private void RemoveNew()
		{
			if (mNew_mc != null)
			{
				removeChild(mNew_mc);
				mNew_mc = null;
			}
		}

		private void AddLiliaIcon()
		{
			if (mLiliaIcon_mc != null) { return; }

			mLiliaIcon_mc = new LiliaIcon();
			addChild(mLiliaIcon_mc);

			mLiliaIcon_mc.y = 37f;

			// Removing and re-adding this tab moves it to the end of its parent's child list. This
			// needs the tab to already have a parent.
			DisplayObjectContainer parent = this.parent;
			parent.removeChild(this);
			parent.addChild(this);

			AdjustFrame();
		}

		private void RemoveLiliaIcon()
		{
			if (mLiliaIcon_mc != null)
			{
				mLiliaIcon_mc.Destroy();
				removeChild(mLiliaIcon_mc);
				mLiliaIcon_mc = null;
			}
		}

		private bool ExistSmallIcon { get { return mIconS_mc != null; } }

		private void AdjustFrame()
		{
			// Puts the frame's right corners at the rounded base width minus 2. For example, a
			// width of 151.6 gives 152 − 2 = 150.
			AsMovieClip(mFrame_mc, "tr_mc").x = UnityEngine.Mathf.Round(mBase_mc.width) - 2;
			AsMovieClip(mFrame_mc, "br_mc").x = AsMovieClip(mFrame_mc, "tr_mc").x;

			if (mLiliaIcon_mc != null)
			{
				// Centres the icon horizontally on the base's right edge.
				mLiliaIcon_mc.x = mBase_mc.width - mLiliaIcon_mc.NormalWidth * .5f;
			}
		}
	}
}
