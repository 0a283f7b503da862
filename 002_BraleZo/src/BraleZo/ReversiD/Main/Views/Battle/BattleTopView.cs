/*
 * Builds the battle top menu from a SWF movie clip and forwards button presses to the five
 * callbacks passed to the constructor. The constructor order matters: AddChildren looks up the
 * clips, CheckLiliaIcon attaches icons to the looked-up buttons, and Layout fills mResizedRect and
 * the menu scale. AddBackground then reads both values to size a BattleTopViewBackground on the
 * shared 2D back stage. A friend search sub-menu with a dimming background can be toggled. While
 * it is open, the class match button is moved under the dim layer and the background view is
 * locked. A timer loop bounces the PvP incentive bubble, and a scheduler event keeps button
 * highlights current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopView : AppDisplayObjectContainer
	{
		private const float MENU_MARGIN_BOTTOM 					= 20f;
		private const float MENU_TOP_EMPTY_SHADOW_HEIGHT 		= 20f;
		private const float MENU_TOP_EXPECT_SHADOW_HEIGHT 		= 30f;

		public BattleTopViewBackground BgView { get; private set; }

		private bool mIsPvPIncentiveFinished;
		private System.Action mPvPIncentiveCallback;
		private System.Action mEventSelectCallback;
		private System.Action mQuestSelectCallback;
		private System.Action<PvPReadyType> mPvPSelectCallback;
		private System.Action mWithFriendSelectCallback;

		private float mResizedScale;
		private Rect mResizedRect;
		private int mPvPIncentiveActionTimerId;

		private UIButton mWithFriendButton;

		private UIButton mFriendNearButton;
		private UIButton mFriendDirectButton;
		private UIButton mFriendListButton;

		private UIShiftDownButton mClassMatchButton;
		private UIShiftDownButton mQuestButton;
		private UIShiftDownButton mEventButton;
		private UIShiftDownButton mQuickButton;
		private UIButton mPvPIncentiveBubbleButton;

		private MovieClip mMenu_mc;
		private MovieClip mMenuBase_mc;
		private MovieClip mFriendSearchMenu_mc;
		private MovieClip mFriendSearchSubMenu_mc;
		private BackgroundView mFriendSearchSubMenuBg_mc;

		private PvPMaintenanceView mPvPMaintenance_mc;
		private MovieClip mPvPIncentiveBubble_mc;
		private BattleTopViewFriendCampaignBanner mWithFriendBanner_mc;

		private MovieClip mLiliaNav_btn;
		private NewsButton mNews_btn;
		private MovieClip mWithFriendBadge_mc;

		/// <summary>
		/// Throws if read after Destroy, because Destroy nulls mQuickButton.
		/// </summary>
		public DisplayObjectContainer QuickButtonView { get { return mQuickButton.Asset; } }
		/// <summary>
		/// Treated as hidden when the sub-menu clip was never looked up, so
		/// SwitchFriendSearchSubMenu then takes the show branch.
		/// </summary>
		public bool FriendSubMenuHidden { get { return mFriendSearchSubMenu_mc == null || !mFriendSearchSubMenu_mc.visible; } }

		/* ctor */

		public BattleTopView(
			bool isPvPIncentiveFinished,
			System.Action pvpIncentiveCallback,
			System.Action eventSelectCallback,
			System.Action questSelectCallback,
			System.Action<PvPReadyType> pvpSelectCallback )
		{
			mIsPvPIncentiveFinished = isPvPIncentiveFinished;
			mPvPIncentiveCallback	= pvpIncentiveCallback;
			mEventSelectCallback	= eventSelectCallback;
			mQuestSelectCallback	= questSelectCallback;
			mPvPSelectCallback		= pvpSelectCallback;

			// Layout must run after AddChildren because it scales mMenu_mc. AddBackground must
			// follow Layout because it reads mResizedRect and the menu scale that Layout sets.
			AddChildren();
			CheckLiliaIcon();
			Layout();

			AddBackground();
			StartPvPIncentiveAction();

			// Must be paired with the UnregisterEvent in Destroy, or the scheduler keeps calling
			// into a destroyed view.
			MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);
			CheckHighlights();
		}

		public override void Destroy ()
		{
			base.Destroy ();

			MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);

			// The button fields are nulled below, so a second Destroy call stops here after
			// unregistering.
			if ( mWithFriendButton == null ) return;

			mWithFriendButton.Destroy();
			mWithFriendButton = null;

			mFriendNearButton.Destroy();
			mFriendNearButton = null;

			mFriendDirectButton.Destroy();
			mFriendDirectButton = null;

			mFriendListButton.Destroy();
			mFriendListButton = null;

			mClassMatchButton.Destroy();
			mClassMatchButton = null;

			mQuestButton.Destroy();
			mQuestButton = null;

			mEventButton.Destroy();
			mEventButton = null;

			mQuickButton.Destroy();
			mQuickButton = null;

			mPvPIncentiveBubbleButton.Destroy();
			mPvPIncentiveBubbleButton = null;

			mEventSelectCallback = null;
			mQuestSelectCallback = null;
			mPvPSelectCallback = null;

			RemoveBackground();
			StopPvPIncentiveAction();
			RemoveWithFriendBanner();
			RemoveWithFriendBadge();
		}
		
		/* interface */

		public void ShowPvPMaintenance(string title, string message)
		{
			// Each of the three PvP entry buttons shares one grey (100 of 255 per channel). The
			// same value is later reused to tint the menu base.
			mQuickButton.DisabledColor = new Color(100f / 255f, 100f / 255f, 100f / 255f);
			mWithFriendButton.DisabledColor = mQuickButton.DisabledColor;
			mClassMatchButton.DisabledColor = mQuickButton.DisabledColor;
			mQuickButton.Enabled = false;
			mWithFriendButton.Enabled = false;
			mClassMatchButton.Enabled = false;
			HideFriendSearchSubMenu();

			// The maintenance panel is created only once. Its presence also makes
			// ShowFriendSearchSubMenu a no-op from then on.
			if ( mPvPMaintenance_mc == null )
			{
				mPvPMaintenance_mc = new PvPMaintenanceView(mMenuBase_mc.width, title, message);

				mAsset_mc.addChild(mPvPMaintenance_mc);
				// The panel is added to the asset, not to the menu, so it copies the menu's scale
				// and position to overlay it exactly.
				Scale(mPvPMaintenance_mc, mMenu_mc.scaleX);
				mPvPMaintenance_mc.x = mMenu_mc.x;
				mPvPMaintenance_mc.y = mMenu_mc.y;
			}

			mMenuBase_mc.colorTransform = mClassMatchButton.DisabledColor;

			StopPvPIncentiveAction();
		}

		public void SwitchFriendSearchSubMenu()
		{
			if ( FriendSubMenuHidden )
			{
				ShowFriendSearchSubMenu();
			}
			else
			{
				HideFriendSearchSubMenu();
			}
		}

		/// <summary>
		/// Showing the sub-menu also shows the dim background, which hides the sub-menu again when
		/// clicked.
		/// </summary>
		public void ShowFriendSearchSubMenu()
		{
			if ( mPvPMaintenance_mc != null ) return;

			mFriendSearchSubMenu_mc.visible = true;
			mFriendSearchSubMenuBg_mc.visible = true;

			if ( mWithFriendBanner_mc != null )
			{
				mWithFriendBanner_mc.Show();
			}

			if ( BgView != null )
			{
				BgView.Lock(true);
			}

			SendClassMatchButtonToBack();
		}

		/// <summary>
		/// A null URL removes any banner. Any other value replaces the current banner. The
		/// with-friend callback is overwritten on every call, including with null.
		/// </summary>
		public void SetWithFriendBannerInfo(
			bool requiredBadge,
			string bannerURL,
			System.Action bannerSelectCallback,
			System.Action withFriendSelectCallback = null )
		{
			if ( bannerURL == null )
			{
				RemoveWithFriendBanner();
			}
			else
			{
				AddWithFriendBanner(bannerURL, bannerSelectCallback);
			}

			mWithFriendSelectCallback = withFriendSelectCallback;

			if ( requiredBadge )
			{
				AddWithFriendBadge();
			}
			else
			{
				RemoveWithFriendBadge();
			}
		}

		/* virtuals */
		
		protected override void Layout()
		{
			base.Layout();

			// The scale is the usable width over a 1024-wide design. With a width of 768 the scale
			// is 0.75, so the bottom margin and the shadow allowance are each 15.
			mResizedRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER;
			mResizedScale = mResizedRect.width / 1024f;
			Scale(mMenu_mc, mResizedScale);
			// The friend search menu is scaled on its own because AddFriendSearchMenu reparents it
			// from the menu to the asset, so it no longer inherits the menu's scale.
			Scale(mFriendSearchMenu_mc, mResizedScale);

			float expectShadowHeight	= MENU_TOP_EMPTY_SHADOW_HEIGHT * mResizedScale;
			mMenu_mc.x					= (LayoutUtils.STAGE_W - mMenu_mc.width) * 0.5f;
			// Example: stage height 1024, menu height 300, scale 0.75 and tab bar height T give y
			// = 1024 - 315 - 15 - T = 694 - T.
			mMenu_mc.y					= LayoutUtils.STAGE_H - (mMenu_mc.height + MENU_MARGIN_BOTTOM * mResizedScale) - expectShadowHeight - LayoutUtils.TAB_BAR_H;

			mFriendSearchMenu_mc.x 		= mMenu_mc.x;
			mFriendSearchMenu_mc.y 		= mMenu_mc.y;
		}

		/* privates */

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_TOP, "BattleTopView"));
			AddMenu();
		}

		private void AddBackground()
		{
			// The copy keeps the height reduction below out of mResizedRect.
			Rect resizedRect = new Rect(mResizedRect);
			float expectShadowHeight	= MENU_TOP_EXPECT_SHADOW_HEIGHT * mMenu_mc.scaleX;
			float marginBottom			= MENU_MARGIN_BOTTOM * mMenu_mc.scaleX;
			float emptyShadowHeight		= MENU_TOP_EMPTY_SHADOW_HEIGHT * mMenu_mc.scaleX;
			float menuActualHeight		= mMenu_mc.height + marginBottom + emptyShadowHeight;
			// The header area shrinks by the menu's full footprint but keeps the larger shadow
			// allowance. Example: scale 0.75 and menu height 300 give 300 + 15 + 15 = 330, so the
			// height drops by 330 - 22.5 = 307.5.
			resizedRect.height 			-= (menuActualHeight - expectShadowHeight);
			MovieClip bgView_mc			= AsMovieClip(mAsset_mc, "bg_mc");

			BgView = new BattleTopViewBackground(bgView_mc, resizedRect);
			// The background lives on the camera's back stage rather than under this view, so
			// RemoveBackground must detach it from there.
			CameraHelper.Back2DStage.addChild(BgView);
		}

		private void RemoveBackground()
		{
			if ( BgView != null )
			{
				BgView.Destroy();
				CameraHelper.Back2DStage.removeChild(BgView);
				BgView = null;
			}
		}

		private void AddMenu()
		{
			mMenu_mc = AsMovieClip(mAsset_mc, "menu_mc");

			/* base */

			mMenuBase_mc = AsMovieClip(mMenu_mc, "base_mc");

			/* pvp incentive */

			mPvPIncentiveBubble_mc = AsMovieClip(mMenu_mc, "pvpIncentiveBubble_mc");
			mPvPIncentiveBubble_mc.visible = false;
			mPvPIncentiveBubbleButton = new UIButton(
				mPvPIncentiveBubble_mc,
				(UIButton sender) =>
				{
					// The bubble is a tappable button, so the incentive callback is reached only
					// through taps on it.
					mPvPIncentiveCallback();
				});

			/* pvp buttons */

			mQuickButton = CreateButton(
				mMenu_mc,
				"quick_btn",
				() =>
				{
					SelectPvPButton(PvPReadyType.QU);
				});

			mClassMatchButton = CreateButton(
				mMenu_mc,
				"classMatch_btn",
				() =>
				{
					SelectPvPButton(PvPReadyType.CM);
				});

			/* quest */

			mQuestButton = CreateButton(
				mMenu_mc,
				"quest_btn",
				() =>
				{
					mQuestSelectCallback();
				});

			/* event */

			mEventButton = CreateButton(
				mMenu_mc,
				"event_btn",
				() =>
				{
					mEventSelectCallback();
				});

			/* friend search */
			AddFriendSearchMenu();
		}

		private void AddFriendSearchMenu()
		{
			// The friend search menu starts inside the menu clip. It is moved to the asset further
			// down.
			mFriendSearchMenu_mc = AsMovieClip(mMenu_mc, "friendSearchMenu_mc");
			mFriendSearchSubMenu_mc = AsMovieClip(mFriendSearchMenu_mc, "subMenu_mc");
			mFriendSearchSubMenu_mc.x = 3; // shiftUpButton の x が微妙にズレているのを補正 (たぶん SWF ファイルが原因)

			mFriendSearchSubMenuBg_mc = new BackgroundView(0.7f, true);
			// The dim background is added to the asset before the friend search menu is re-added.
			// The menu therefore draws above the dim layer and the main menu below it.
			mAsset_mc.addChild(mFriendSearchSubMenuBg_mc);
			mFriendSearchSubMenuBg_mc.visible = false;
			mFriendSearchSubMenuBg_mc.addEventListener(MouseEvent.CLICK,
				(CEvent e) =>
				{
					HideFriendSearchSubMenu();
				});

			mAsset_mc.addChild(mFriendSearchMenu_mc);

			mWithFriendButton = CreateButton(
				mFriendSearchMenu_mc,
				"friend_btn",
				() =>
				{
					// The one-shot with-friend callback is invoked only on the first press after
					// it is set, then cleared. The badge is dropped on every press.
					SwitchFriendSearchSubMenu();

					if ( mWithFriendSelectCallback != null )
					{
						mWithFriendSelectCallback();
						mWithFriendSelectCallback = null;
					}
					RemoveWithFriendBadge();
				});

			MovieClip subMenuBase_mc = AsMovieClip(mFriendSearchSubMenu_mc, "base_mc");
			// Lets taps on the sub-menu's base fall through instead of being caught by it.
			subMenuBase_mc.mouseEnabled = false;

			mFriendNearButton = CreateButton(
				mFriendSearchSubMenu_mc,
				"near_btn",
				() =>
				{
					SelectPvPButton(PvPReadyType.FN);
				});

			mFriendListButton = CreateButton(
				mFriendSearchSubMenu_mc,
				"list_btn",
				() =>
				{
					SelectPvPButton(PvPReadyType.FL);
				});

			mFriendDirectButton = CreateButton(
				mFriendSearchSubMenu_mc,
				"direct_btn",
				() =>
				{
					SelectPvPButton(PvPReadyType.FD);
				});

			// Starts hidden, which also moves the class match button above the dim layer via
			// BringClassMatchButtonToFront.
			HideFriendSearchSubMenu();
		}

		private void SelectPvPButton(PvPReadyType type)
		{
			// Every sub-menu choice and both PvP menu buttons close the sub-menu after reporting
			// their type.
			mPvPSelectCallback(type);
			HideFriendSearchSubMenu();
		}

		private void HideFriendSearchSubMenu()
		{
			mFriendSearchSubMenu_mc.visible = false;
			mFriendSearchSubMenuBg_mc.visible = false;
			if ( BgView != null )
			{
				BgView.Lock(false);
			}
			BringClassMatchButtonToFront();
		}

		private void BringClassMatchButtonToFront()
		{
			if ( mClassMatchButton == null || mClassMatchButton.Asset == null ) return;
			// addChild moves the button to the top of the friend search menu. That container sits
			// above the dim background, so the button stays fully visible while the sub-menu is
			// closed.
			mFriendSearchMenu_mc.addChild(mClassMatchButton.Asset);
		}

		private void SendClassMatchButtonToBack()
		{
			if ( mClassMatchButton == null || mClassMatchButton.Asset == null ) return;
			// Moving the button back into the menu puts it under the dim background while the
			// sub-menu is open.
			mMenu_mc.addChild(mClassMatchButton.Asset);
		}

		private UIShiftDownButton CreateButton(DisplayObjectContainer parent_mc, string name, System.Action selectCallback)
		{
			UIShiftDownButton button = new UIShiftDownButton(
				AsMovieClip(parent_mc, name),
				(UIButton sender) =>
				{
					selectCallback();
				});

			return button;
		}

		private void StartPvPIncentiveAction()
		{
			// Does nothing when the incentive was finished before construction. The bubble then
			// stays hidden from AddMenu.
			if ( mIsPvPIncentiveFinished ) return;
			if ( mPvPIncentiveBubble_mc == null ) return;

			// The target is captured before the shift below, so every cycle bounces back to the
			// same resting point without drifting upward.
			float toX = mPvPIncentiveBubble_mc.x;
			float toY = mPvPIncentiveBubble_mc.y;
			// The first run waits 1500 ms because the bubble is still hidden. Later runs find it
			// visible and wait 5000 ms between bounces.
			int delay = mPvPIncentiveBubble_mc.visible ? 5000 : 1500;

			mPvPIncentiveActionTimerId = Timer.SetTimeout(delay,
				() =>
				{
					mPvPIncentiveBubble_mc.visible = true;
					mPvPIncentiveBubble_mc.y -= MENU_TOP_EXPECT_SHADOW_HEIGHT;
					FadeIn(mPvPIncentiveBubble_mc, 0.2f, 0f, false, "linear");
					MoveTo(mPvPIncentiveBubble_mc, toX, toY, 0.4f, 0f, false, "easeOutBounce")
					.OnComplete(() =>
					{
						// Rescheduling on completion makes an endless loop that only
						// StopPvPIncentiveAction ends, by clearing the stored timer id.
						StartPvPIncentiveAction();
					});
				});
		}

		private void StopPvPIncentiveAction()
		{
			Timer.ClearTimeout(mPvPIncentiveActionTimerId);
			mPvPIncentiveBubble_mc.visible = false;
		}

		private void AddWithFriendBanner(string bannerURL, System.Action bannerSelectCallback)
		{
			// Always clears the old banner first, so repeated calls never stack banners.
			RemoveWithFriendBanner();

			if ( mFriendSearchSubMenu_mc == null || bannerURL == null ) return;

			mWithFriendBanner_mc = new BattleTopViewFriendCampaignBanner(
				bannerURL,
				() =>
				{
					if ( bannerSelectCallback != null )
					{
						bannerSelectCallback();
					}
				});
			mWithFriendBanner_mc.x 		= 682;
			mWithFriendBanner_mc.y 		= 37;
			// The banner is a child of the sub-menu, so it shows and hides with it.
			mFriendSearchSubMenu_mc.addChild(mWithFriendBanner_mc);
		}

		private void RemoveWithFriendBanner()
		{
			if ( mWithFriendBanner_mc != null )
			{
				mWithFriendBanner_mc.Destroy();
				mFriendSearchSubMenu_mc.removeChild(mWithFriendBanner_mc);
				mWithFriendBanner_mc = null;
			}
		}

		private void AddWithFriendBadge()
		{
			if ( mWithFriendButton == null ) return;
			// Removing first keeps at most one badge on the button.
			RemoveWithFriendBadge();

			DisplayObjectContainer buttonAsset_mc = mWithFriendButton.Asset;
			mWithFriendBadge_mc = IconFactory.UpdateBadge(54f);
			// Placed relative to the button's right edge, so it follows buttons of any width.
			mWithFriendBadge_mc.x = buttonAsset_mc.width - 62;
			mWithFriendBadge_mc.y = 8;
			buttonAsset_mc.addChild(mWithFriendBadge_mc);
		}

		private void RemoveWithFriendBadge()
		{
			if ( mWithFriendBadge_mc != null )
			{
				// Detaches from whatever parent holds it, which is the friend button's asset added
				// in AddWithFriendBadge.
				mWithFriendBadge_mc.parent.removeChild(mWithFriendBadge_mc);
				mWithFriendBadge_mc = null;
			}
		}

		private void CheckLiliaIcon()
		{
			if ( LiliaNavHelper.IsAllCompleted ) return;

			// The quick button check stands alone. The quest, DAIRY_COLOSSEUM and class match
			// checks form one else-if chain, so at most one of those three buttons gets an icon.
			if ( LiliaNavHelper.RequiredLiliaIconAt(Common.LiliaStatusBit.QUICK_BATTLE) )
			{
				LiliaIcon lilia = new LiliaIcon();
				lilia.x = mQuickButton.Asset.width - 65;
				lilia.y = 5;
				mQuickButton.Asset.addChild(lilia);
			}
			if ( LiliaNavHelper.RequiredLiliaIconAt(Common.LiliaStatusBit.QUEST) ) {
				LiliaIcon lilia = new LiliaIcon();
				lilia.x = mQuestButton.Asset.width - 20;
				lilia.y = mQuestButton.Asset.height - 85;
				mQuestButton.Asset.addChild(lilia);
			}
			else if (LiliaNavHelper.RequiredLiliaIconAt(Common.LiliaStatusBit.DAIRY_COLOSSEUM))
			{
				LiliaIcon lilia = new LiliaIcon();
				lilia.x = mEventButton.Asset.width - 20;
				lilia.y = mEventButton.Asset.height - 85;
				mEventButton.Asset.addChild(lilia);
			}
			else if( LiliaNavHelper.RequiredLiliaIconAt(Common.LiliaStatusBit.CLASSMATCH) )
			{
				LiliaIcon lilia = new LiliaIcon();
				lilia.x = mClassMatchButton.Asset.width - 30;
				lilia.y = mClassMatchButton.Asset.height - 85;
				mClassMatchButton.Asset.addChild(lilia);
			}
		}

		/// <summary>
		/// Sets the initial state from the scheduler's current flags. OnMenuHighlightEvent later
		/// applies only the changed entries.
		/// </summary>
		private void CheckHighlights()
		{
			UpdateHighlightAt(mClassMatchButton,	MenuHighlightScheduler.PvPClassMatchEnabled	);
			UpdateHighlightAt(mEventButton,			MenuHighlightScheduler.EventEnabled			);
			UpdateHighlightAt(mQuestButton,			MenuHighlightScheduler.QuestEnabled			);
			UpdateHighlightAt(mQuickButton,			MenuHighlightScheduler.PvPQuickEnabled		);
			UpdateHighlightAt(mWithFriendButton,	MenuHighlightScheduler.PvPFriendSearchEnabled);
			UpdateHighlightAt(mFriendListButton,	MenuHighlightScheduler.PvPFriendEnabled		);
			UpdateHighlightAt(mFriendDirectButton,	MenuHighlightScheduler.PvPIdEnabled			);
			UpdateHighlightAt(mFriendNearButton,	MenuHighlightScheduler.PvPNearEnabled		);
		}

		private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
		{
			Dictionary<MenuHighlightTarget, bool> info = args.UpdatedInfo;

			UpdateHighlightAt(info, MenuHighlightTarget.PVP_CLASS_MATCH	, mClassMatchButton	);
			UpdateHighlightAt(info, MenuHighlightTarget.EVENT			, mEventButton		);
			UpdateHighlightAt(info, MenuHighlightTarget.QUEST			, mQuestButton		);
			UpdateHighlightAt(info, MenuHighlightTarget.PVP_QUICK		, mQuickButton		);
			// Unlike the other buttons, this one re-reads the scheduler's current flag on every
			// event instead of looking in the event's dictionary.
			UpdateHighlightAt(mWithFriendButton, MenuHighlightScheduler.PvPFriendSearchEnabled);
			UpdateHighlightAt(info, MenuHighlightTarget.PVP_FRIEND		, mFriendListButton	);
			UpdateHighlightAt(info, MenuHighlightTarget.PVP_ID			, mFriendDirectButton);
			UpdateHighlightAt(info, MenuHighlightTarget.PVP_NEAR		, mFriendNearButton	);
		}

		private void UpdateHighlightAt(Dictionary<MenuHighlightTarget, bool> info, MenuHighlightTarget target, UIButton btn)
		{
			// A target missing from the update leaves its button's highlight as it was.
			if ( info.ContainsKey(target) )
			{
				UpdateHighlightAt(btn, info[target]);
			}
		}

		private void UpdateHighlightAt(UIButton btn, bool enabled)
		{
			// Null buttons are skipped, so events arriving after Destroy's nulling do nothing.
			if ( btn == null ) return;

			if ( enabled )
			{
				btn.GenerateHighlight();
			}
			else
			{
				btn.DestroyHighlight();
			}
		}
	}
}
