/*
 * Builds a scrollable profile and settings screen. AddChildren loads the "UserInfoView" clip,
 * places four text fields on it, and wraps it in a ScrollView over a tiled paper background.
 * InitButtons then finds the clip's named buttons and wires them to the constructor callbacks.
 * Callers push data in through the Set methods. Tapping a switch flips its state first, then
 * reports the UserSetting and the new value through the settings callback. SwitchButton wraps a
 * two-frame clip: frame 1 means on and frame 2 means off.
 */
using System;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Menu
{
	public class UserInfoView : AppDisplayObjectContainer
	{
		// ボタンコールバック
		private Action mChangeNicknameCallback;
		private Action mChangeCommentCallback;
		private Action mStarPieceCallback;
		private Action<UserSetting, bool> mSettingCallback;

		// ボタン
		private UIButton mNicknameButton;
		private UIButton mCommentButton;
		private UIButton mStarPieceButton;
		private SwitchButton mPush_btn;
		private SwitchButton mBattle_btn;
		private SwitchButton mBattleEffect_btn;
		private SwitchButton mBGM_btn;
		private SwitchButton mSE_btn;
		private SwitchButton mVibration_btn;
		private SwitchButton mStamp_btn;
		// テキスト
		private UnityTTFBitmapTextField mNickname_txt;
		private UnityTTFBitmapTextField mComment_txt;
		private UnityTTFBitmapTextField mBattleWonCount_txt;
		private UnityTTFBitmapTextField mUserId_txt;
		// スクロールビュー
		private ScrollView mScrollView_mc;

		/// <summary>
		/// The call order matters: InitButtons looks up buttons inside mAsset_mc, which only exists
		/// after AddChildren has run.
		/// </summary>
		public UserInfoView(Action changeNicknameCallback, Action changeCommentCallback, Action starPieceCallback, Action<UserSetting, bool> settingCallback)
		{
			mChangeNicknameCallback = changeNicknameCallback;
			mChangeCommentCallback = changeCommentCallback;
			mStarPieceCallback = starPieceCallback;
			mSettingCallback = settingCallback;
			AddChildren();
			InitButtons();
			Layout();
		}

		/// <summary>
		/// テキスト表示制御
		/// </summary>
		/// <value>true:非表示、false:表示</value>
		public bool HiddenTexts
		{
			// The getter checks only the nickname field; this is enough because the setter always
			// sets all four fields together.
			get { return !mNickname_txt.visible; }
			set
			{
				mNickname_txt.visible = mComment_txt.visible = mBattleWonCount_txt.visible = mUserId_txt.visible = !value;
			}
		}

		/// <summary>
		/// Destroys the three push buttons and the scroll view, which holds mAsset_mc through
		/// AddItem, before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			mNicknameButton.Destroy();
			mCommentButton.Destroy();
			mStarPieceButton.Destroy();
			mScrollView_mc.Destroy();
			base.Destroy();
		}

		/// <summary>
		/// ID更新
		/// </summary>
		/// <param name="displayUqId">Display uq identifier.</param>
		public void SetUserId(string displayUqId)
		{
			mUserId_txt.text = displayUqId;
		}

		/// <summary>
		/// Battle_won_count更新
		/// </summary>
		/// <param name="battleWonCount">Battle won count.</param>
		public void SetBattleWonCount(int battleWonCount)
		{
			// For example, 12 is shown as "12勝".
			mBattleWonCount_txt.text = battleWonCount + "勝";
		}

		/// <summary>
		/// ユーザー名更新
		/// </summary>
		/// <param name="newName">New name.</param>
		public void SetUsername(string newName)
		{
			mNickname_txt.text = newName;
		}

		/// <summary>
		/// コメント更新
		/// </summary>
		/// <param name="newComment">New comment.</param>
		public void SetComment(string newComment)
		{
			mComment_txt.text = newComment;
		}

		/// <summary>
		/// 設定更新
		/// </summary>
		/// <param name="push">If set to <c>true</c> push.</param>
		/// <param name="battle">If set to <c>true</c> battle.</param>
		/// <param name="battleEffect">If set to <c>true</c> battle effect.</param>
		/// <param name="bgm">If set to <c>true</c> bgm.</param>
		/// <param name="se">If set to <c>true</c> se.</param>
		/// <param name="vibration">If set to <c>true</c> vibration.</param>
		/// <param name="stamp">If set to <c>true</c> stamp.</param>
		public void SetSettings(bool push, bool battle, bool battleEffect, bool bgm, bool se, bool vibration, bool stamp)
		{
			// Assigning IsOn directly only changes the displayed frame. The settings callback runs
			// only from a tap, so loading saved values here reports nothing back.
			mPush_btn.IsOn = push;
			mBattle_btn.IsOn = battle;
			mBattleEffect_btn.IsOn = battleEffect;
			mBGM_btn.IsOn = bgm;
			mSE_btn.IsOn = se;
			mVibration_btn.IsOn = vibration;
			mStamp_btn.IsOn = stamp;
		}

		// 子を生成、プロパティ割り当て
		private void AddChildren()
		{
			// 全体
			mAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "UserInfoView");
			// データテキスト
			TextFormat textFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 54, pumpkin.text.TextFieldAlign.LEFT, false, 1.2f);
			// The nickname uses the base format without word wrap. Sizes and positions are in
			// unscaled asset coordinates, because the whole clip is scaled later in AddScrollView.
			mNickname_txt = ReversidText.CreateField(textFormat);
			mNickname_txt.width = 760;
			mNickname_txt.height = 200;
			mAsset_mc.addChild(mNickname_txt);
			mNickname_txt.y = 160;
			// Cloning gives wordWrap its own format object instead of changing the one already
			// passed for the nickname field.
			textFormat = textFormat.clone();
			textFormat.wordWrap = true;
			mComment_txt = ReversidText.CreateField(textFormat);
			mComment_txt.width = 760;
			mComment_txt.height = 200;
			mAsset_mc.addChild(mComment_txt);
			mComment_txt.y = 432;
			// The won count and user ID fields reuse the wrapping format; they get a width but no
			// explicit height.
			mBattleWonCount_txt = ReversidText.CreateField(textFormat);
			mBattleWonCount_txt.width = 800;
			mAsset_mc.addChild(mBattleWonCount_txt);
			mBattleWonCount_txt.y = 890;
			mUserId_txt = ReversidText.CreateField(textFormat);
			mUserId_txt.width = 760;
			mAsset_mc.addChild(mUserId_txt);
			mUserId_txt.y = 1150;

			// This must come after the text fields are added, because AddScrollView measures
			// mAsset_mc's height for the scroll content size.
			AddScrollView();
		}

		// スクロールビュー追加
		private void AddScrollView()
		{
			// The paper is added before the scroll view so that it sits beneath it in display
			// order.
			AddPaperBg();
			Rect excludeRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			// The design width is 1024. For a content width of 768, scale is 0.75, so the two 160
			// values passed to ScrollView become 120.
			float scale = excludeRect.width / 1024;
			mScrollView_mc = new ScrollView(excludeRect.width, excludeRect.height, 160 * scale, 160 * scale, 0);
			mScrollView_mc.x = excludeRect.x;
			mScrollView_mc.y = excludeRect.y;
			addChild(mScrollView_mc);
			mScrollView_mc.AddItem(mAsset_mc);
			// Scaling must happen before the centering and ContentSize lines, since both read the
			// scaled width and height.
			Scale(mAsset_mc, scale);
			mAsset_mc.x = (excludeRect.width - mAsset_mc.width) * 0.5f;
			mScrollView_mc.ContentSize = new Vector2(excludeRect.width, mAsset_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
		}

		/// <summary>
		/// 紙メニューの背景
		/// </summary>
		private void AddPaperBg()
		{
			// Tiles paper downward until the stage height is covered, each tile overlapping the
			// previous one by 1 pixel. With a stage height of 2000 and 501-high tiles, startY runs
			// 0, 500, 1000, 1500, so four tiles are placed.
			float height = LayoutUtils.STAGE_H;
			float startY = 0;
			while (height > startY)
			{
				var bg = LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "BgPaperRepeat");
				LayoutUtils.FitToStageWidth(bg);
				bg.y = startY;
				addChild(bg);
				// 少し被せる
				startY += bg.height - 1;
			}
		}

		/// <summary>
		/// Buttons are found by instance name inside mAsset_mc. Each tap invokes its constructor
		/// callback directly, so those callbacks must be non-null.
		/// </summary>
		private void InitButtons()
		{
			//ニックネーム変更ボタン
			MovieClip nickname_btn = AsMovieClip(mAsset_mc, "nickname_btn");
			mNicknameButton = new UIShiftDownButton(nickname_btn, delegate(UIButton sender)
				{
					mChangeNicknameCallback.Invoke();
				}
			);

			//コメント変更ボタン
			MovieClip comment_btn = AsMovieClip(mAsset_mc, "comment_btn");
			mCommentButton = new UIShiftDownButton(comment_btn, delegate(UIButton sender)
				{
					mChangeCommentCallback.Invoke();
				}
			);

			//スターピースボタン
			MovieClip starPiece_btn = AsMovieClip(mAsset_mc, "starPiece_btn");
			mStarPieceButton = new UIShiftDownButton(starPiece_btn, delegate(UIButton sender)
				{
					mStarPieceCallback.Invoke();
				}
			);

			// Switchボタン
			InitSwitchButtons();
		}

		private void InitSwitchButtons()
		{
			// プッシュ通知
			MovieClip push_btn = AsMovieClip(mAsset_mc, "push_btn");
			mPush_btn = new SwitchButton(push_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.PUSH_NOTIFICATION, isOn);
				}
			);

			// バトル通知
			MovieClip battle_btn = AsMovieClip(mAsset_mc, "battle_btn");
			mBattle_btn = new SwitchButton(battle_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.BATTLE, isOn);
				}
			);

			// バトルエフェクト
			MovieClip battle_effect_btn = AsMovieClip(mAsset_mc, "battle_effect_btn");
			mBattleEffect_btn = new SwitchButton(battle_effect_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.BATTLE_EFFECT, isOn);
				}
			);

			// BGM
			MovieClip bgm_btn = AsMovieClip(mAsset_mc, "bgm_btn");
			mBGM_btn = new SwitchButton(bgm_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.BGM, isOn);
				}
			);

			// SE
			MovieClip se_btn = AsMovieClip(mAsset_mc, "se_btn");
			mSE_btn = new SwitchButton(se_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.SE, isOn);
				}
			);

			// バイブ
			MovieClip vibration_btn = AsMovieClip(mAsset_mc, "vibration_btn");
			mVibration_btn = new SwitchButton(vibration_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.VIBRATION, isOn);
				}
			);

			// スタンプ通知
			MovieClip stamp_btn = AsMovieClip(mAsset_mc, "stamp_btn");
			mStamp_btn = new SwitchButton(stamp_btn, delegate(SwitchButton sender, bool isOn)
				{
					mSettingCallback(UserSetting.STAMP, isOn);
				}
			);

			// ビューへの追加
			mAsset_mc.addChild(mPush_btn);
			mAsset_mc.addChild(mBattle_btn);
			mAsset_mc.addChild(mBattleEffect_btn);
			mAsset_mc.addChild(mBGM_btn);
			mAsset_mc.addChild(mSE_btn);
			mAsset_mc.addChild(mVibration_btn);
			mAsset_mc.addChild(mStamp_btn);
		}
	}

	/// <summary>
	/// A toggle built on a two-frame clip, which keeps its own on/off state.
	/// </summary>
	public class SwitchButton : AppDisplayObjectContainer
	{
		private bool mIsOn;

		// コンストラクタ
		public SwitchButton(MovieClip asset, Action<SwitchButton, bool> callback) : base(asset)
		{
			// The shift-down button is built around this container and not stored. On tap, IsOn is
			// flipped first, which updates the frame, so the callback receives the new state.
			new UIShiftDownButton(this, 
				delegate(UIButton sender)
				{
					IsOn = !IsOn;
					callback(this, IsOn);
				}
			);
		}

		public bool IsOn
		{
			get { return mIsOn; }
			set
			{
				// Frame 1 shows on and frame 2 shows off.
				mIsOn = value;
				(mAsset_mc as MovieClip).gotoAndStop(mIsOn ? 1 : 2);
			}
		}
	}
}
