/*
 * Shows a full-screen detail page for one card: a tribe-specific background with the character art
 * on it, a header and a footer, all sliding up from below. Show stores the card and callbacks,
 * attaches the background and a new character view, sizes them to the space between header and
 * footer, then starts one serial routine. That routine slides the page in, removes the clipping
 * and refreshes header and footer, loads and fades in the character, and finally fires the
 * animated callback once. Reset and Destroy stop the routine and drop every callback. A tap on the
 * background calls the close callback, a long press enters max display mode, and releasing the
 * press leaves it again except for REFERENCE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.events;
using pumpkin.utils;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardDetailView : AppDisplayObjectContainer
	{
		/// <summary>
		/// The background art is treated as a square with this side: ResizeDetailBg scales that
		/// side to 93% of the content height, and ShowCharacter resets the character to it before
		/// fading in.
		/// </summary>
		private const float CHARACTER_TEXTURE_SIZE = 881.0f;	// キャラテクスチャのサイズ
		/// <summary>
		/// Character offset inside the unscaled background; because the character is the
		/// background's child, it scales with it.
		/// </summary>
		private const float CHARACTER_POSITION_X   = 485.0f;	// キャラクターX座標
		private const float CHARACTER_POSITION_Y   = 161.0f;	// キャラクターY座標

		private CardDetailType			mDetailType;
		/// <summary>
		/// Starts true only for REFERENCE; the footer is told every time it flips.
		/// </summary>
		private bool					mIsMaxDisplayMode;
		private ImmutableCardModel		mCard;
		private CardSpecialInfo			mSpecialInfo;
		private Action					mProtectCallback;
		private Action					mCloseCallback;
		private Action					mVoicePlayCallback;
		private Action					mLoadCharacterCallback;
		/// <summary>
		/// Cleared after it fires, so it runs at most once per Show.
		/// </summary>
		private Action					mAnimatedCallback;
		/// <summary>
		/// Always stopped before being replaced, and in Reset and Destroy, so two slide-ins never
		/// run together.
		/// </summary>
		private Routine					mShowRoutine;

		private MovieClip				mBgContainer_mc;
		private MovieClip				mDetailBg_mc;
		/// <summary>
		/// One clip per tribe, built once and reused by every Show; RemoveDetailBg only detaches
		/// them.
		/// </summary>
		private List <MovieClip>		mDetailBgs;
		private CharacterView			mCharacter_mc;
		private BackgroundView			mLockBg_mc;
		private ActivityIndicator		mIndicator_mc;

		public CardDetailView()
			: base()
		{
			// Order matters: AddChildren creates the background container that InitButton hooks,
			// and the Header and Footer that Layout sizes.
			this.AddChildren();
			this.InitButton();
			this.Layout();
		}

		public CardDetailViewHeader Header { get; private set; }

		public CardDetailViewFooter Footer { get; private set; }

		public override void Destroy()
		{
			RemoveLockBg();
			RemoveHeaderFooter();
			RemoveDetailBg();
			RemoveIndicator();
			this.mProtectCallback		= null;
			this.mCloseCallback			= null;
			this.mLoadCharacterCallback	= null;
			this.mVoicePlayCallback		= null;
			this.mAnimatedCallback		= null;
			this.mDetailBgs				= null;
			// Stopping the routine keeps its pending steps from touching the children destroyed
			// above.
			UnityUtils.StopCoroutine(this.mShowRoutine);
			base.Destroy();
		}

		// リセット
		public void Reset()
		{
			// Header, footer, lock background and indicator stay for reuse; only the background
			// and character are detached.
			this.Header.Reset();
			this.Footer.Reset();
			RemoveDetailBg();
			this.mProtectCallback		= null;
			this.mCloseCallback			= null;
			this.mLoadCharacterCallback	= null;
			this.mVoicePlayCallback		= null;
			this.mAnimatedCallback		= null;
			UnityUtils.StopCoroutine(this.mShowRoutine);
		}

		public void Show(CardDetailType detailType, ImmutableCardModel card, CardSpecialInfo specialInfo, bool editable, bool isSummmonedCard, Action protectCallback, Action closeCallback, Action loadCharacterCallback, Action voicePlayCallback, Action animatedCallback)
		{
			this.mDetailType			= detailType;
			// REFERENCE opens directly in max display mode.
			this.mIsMaxDisplayMode		= this.mDetailType == CardDetailType.REFERENCE;
			this.mCard					= card;
			this.mSpecialInfo			= specialInfo;
			this.mProtectCallback		= protectCallback;
			this.mCloseCallback			= closeCallback;
			this.mLoadCharacterCallback	= loadCharacterCallback;
			this.mVoicePlayCallback		= voicePlayCallback;
			this.mAnimatedCallback		= animatedCallback;

			// アニメーション中は、画面外マスクを行う
			mAsset_mc.hasClipRect = true;

			// The background must come first because AddCharacter adds the character to it.
			AddDetailBg();
			AddCharacter();
			AddIndicator();

			//コンテンツのサイズを変更する
			ResizeDetailBg();

			// ヘッダー表示
			Header.SetCard(mCard);

			// フッター表示
			Footer.SetCard(mCard, mSpecialInfo, editable, isSummmonedCard, mIsMaxDisplayMode);

			UnityUtils.StopCoroutine(this.mShowRoutine);
			// Slide, unclip, character fade and callback run strictly one after another.
			this.mShowRoutine = Routine.Serial(
				this.Slide(),
				Routine.Func(() =>
				{
					// Clipping is only needed while the page is partly below the stage.
					mAsset_mc.hasClipRect = false;
					this.Header.UpdateDisplay();
					this.Footer.UpdateDisplay(mIsMaxDisplayMode);
				}),
				this.ShowCharacter(),
				Routine.Func(() =>
				{
					if(mAnimatedCallback != null) {
						mAnimatedCallback();
						mAnimatedCallback = null;
					}
				}));
			UnityUtils.StartCoroutine(this.mShowRoutine);
		}

		private IEnumerator Slide()
		{
			// Polled each frame until the tween's OnComplete clears it.
			bool animating = true;

			// スライドアウト状態に設定.
			mAsset_mc.y = mAsset_mc.height * 0.85f;

			// スライドイン.
			MoveTo(mAsset_mc, 0f, 0f, 0.15f, 0f, false, "easeOutExpo")
				.OnComplete(() =>
				{
					animating = false;
				});

			while(animating) {
				yield return null;
			}
		}

		private IEnumerator ShowCharacter()
		{
			bool waiting = true;

			// With no character view there is nothing to load, so the routine moves straight on to
			// the animated callback.
			if(mCharacter_mc == null)
			{
				yield break;
			}

			// The indicator spins only while the character loads.
			mIndicator_mc.StartAnimation();

			// キャラクターの表示.
			yield return UnityUtils.StartCoroutine(mCharacter_mc.Show(mCard.Id, true));
			mIndicator_mc.StopAnimation();

			// サイズを初期化してフェードインさせる.
			mCharacter_mc.width  = CHARACTER_TEXTURE_SIZE;
			mCharacter_mc.height = CHARACTER_TEXTURE_SIZE;
			FadeIn(mCharacter_mc, 0.2f, 0f, false, "linear")
				.OnComplete(() =>
				{
					waiting = false;
				});

			while(waiting) {
				yield return null;
			}

			// キャラクター表示後にコールバック.
			if(mLoadCharacterCallback != null) {
				// Runs after the fade, before the animated callback.
				mLoadCharacterCallback();
			}
		}

		protected override void Layout()
		{
			LayoutUtils.FitToStageWidth(Header);
			// Measured before fitting. Example: a 1100-wide footer gives 1.074, so after fitting
			// its scale is raised by that factor; at 1024 or less it is left as fitted.
			float scale = Footer.width / 1024f;
			LayoutUtils.FitToStageWidth(Footer);
			if(scale > 1f) {
				Scale(Footer, Footer.scaleX * scale);
			}
			Footer.y	 = LayoutUtils.STAGE_H - Footer.height;

			// Only takes effect while hasClipRect is true during Show.
			mAsset_mc.clipRect = new Rect(0f, 0f, LayoutUtils.STAGE_W, LayoutUtils.STAGE_H);
			base.Layout();
		}

		private void ResizeDetailBg()
		{
			// Uses the current header and footer scales, so Layout must already have run.
			float contentTopY		= 127f * Header.scaleX;	//Headerを取得
			float contentBottomY	= 707f * Footer.scaleX;	//Footerを取得

			Rect contentSize		= LayoutUtils.CalculateContentRect(contentTopY, contentBottomY);	//コンテンツ領域計算

			//背景最大サイズにコンテンツ領域にフィットするスケールを適用
			float newScale			= contentSize.height / CHARACTER_TEXTURE_SIZE;
			// Example: a 600-high content area gives 600 / 881 * 0.93 ≈ 0.633.
			newScale				*= 0.93f;
			Scale(mDetailBg_mc, newScale);

			//Y座標は、以下の調整でポジションを調整する。
			// 背景のスケールに比例して、コンテンツ上部との差を調整・背景の高さ分の下げる。
			//  X座標はコンテンツ領域の中央に設置
			float margin = (contentSize.height - (CHARACTER_TEXTURE_SIZE * newScale)) * 0.5f;
			// Shifting up by the scaled character Y puts the character's top at the content top
			// plus margin, centring it vertically; with 0.633, margin ≈ 21.1 and y ≈ contentY -
			// 80.8.
			mDetailBg_mc.y = contentSize.y - CHARACTER_POSITION_Y * newScale + margin;
			mDetailBg_mc.x = (LayoutUtils.STAGE_W - mDetailBg_mc.width) * 0.5f;
		}

		private void AddChildren()
		{
			// Added at index 0 of this view, behind the asset.
			AddLockBg();
			this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL, "CardDetailView"));

			//ヘッダー追加
			this.AddHeader();

			//フッター追加
			this.AddFooter();

			//背景用コンテナ
			mBgContainer_mc = new MovieClip();
			// Index 0 keeps the background behind the header and footer.
			mAsset_mc.addChildAt(mBgContainer_mc, 0);

			// 背景用swf.
			mDetailBgs = new List <MovieClip>();
			// AddDetailBg picks by (int)Tribe - 1, so this order must follow the Tribe values.
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.GOD.ToString()));
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.DEMON.ToString()));
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.DRAGON.ToString()));

			//ベース背景追加
			var baseBg_mc = new BackgroundView( BackgroundStyle.DEBUG, 0f, true );
			mBgContainer_mc.addChild(baseBg_mc);
		}

		private void AddIndicator()
		{
			if(mIndicator_mc == null)
			{
				// Created once and then reused; it is centred between the scaled header and footer
				// extents.
				mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
				mAsset_mc.addChild(mIndicator_mc);

				Scale(mIndicator_mc, LayoutUtils.MIN_SCALE);

				mIndicator_mc.x = LayoutUtils.STAGE_W * 0.5f;
				float contentTopY    = 127f * Header.scaleX;				//Headerを取得
				float contentBottomY = 707f * Footer.scaleX;				//Footerを取得
				float contentH		 = LayoutUtils.STAGE_H - contentTopY - contentBottomY;
				mIndicator_mc.y = contentH * 0.5f + contentTopY;
			}
			// Kept idle until ShowCharacter starts it.
			mIndicator_mc.StopAnimation();
		}

		private void RemoveIndicator()
		{
			if(mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				mAsset_mc.removeChild(mIndicator_mc);
				mIndicator_mc = null;
			}
		}

		private void AddLockBg()
		{
			// Removing first keeps repeated calls from stacking backgrounds.
			RemoveLockBg();
			mLockBg_mc = new BackgroundView( 0f, true );
			this.addChildAt(mLockBg_mc, 0);
		}

		private void RemoveLockBg()
		{
			if(mLockBg_mc != null)
			{
				mLockBg_mc.Destroy();
				this.removeChild(mLockBg_mc);
				mLockBg_mc = null;
			}
		}

		private void AddDetailBg()
		{
			// Also removes the previous character.
			RemoveDetailBg();

			//背景
			mDetailBg_mc = mDetailBgs[(int)mCard.Tribe-1];

			mBgContainer_mc.addChildAt(mDetailBg_mc, 0);
		}

		//キャラクター追加
		private void AddCharacter()
		{
			mCharacter_mc = new CharacterView();
			mCharacter_mc.x = CHARACTER_POSITION_X;
			mCharacter_mc.y = CHARACTER_POSITION_Y;
			mDetailBg_mc.addChild(mCharacter_mc);
		}

		// ---- 後始末 ----.

		private void RemoveDetailBg()
		{
			// mCharacter_mc is expected to be set whenever a background is attached, since Show
			// always adds both.
			if(mDetailBg_mc != null)
			{
				RemoveCharacter();

				//ベースから削除
				mBgContainer_mc.removeChild(mDetailBg_mc);
				mDetailBg_mc = null;
			}
		}

		private void RemoveHeaderFooter()
		{
			if(Header != null)
			{
				Header.Destroy();
				Header.parent.removeChild(Header);
			}

			if(Footer != null)
			{
				Footer.Destroy();
				Footer.parent.removeChild(Footer);
			}
		}

		private void RemoveCharacter()
		{
			mCharacter_mc.Destroy();
			mDetailBg_mc.removeChild(mCharacter_mc);
			mCharacter_mc = null;
		}

		// ---- ヘッダー ----.

		private void AddHeader()
		{
			// Wraps the header clip already inside the loaded asset.
			MovieClip header_mc = AsMovieClip(this.mAsset_mc, "header_mc");
			Header = new CardDetailViewHeader(header_mc);
			mAsset_mc.addChild(Header);
		}

		// ---- フッター ----.

		private void AddFooter()
		{
			MovieClip footer_mc = AsMovieClip(this.mAsset_mc, "footer_mc");
			// These read the fields when tapped, so they follow the current Show's callbacks and
			// do nothing after Reset.
			Footer = new CardDetailViewFooter(footer_mc, ()=>
				{
					if(this.mProtectCallback != null)
					{
						this.mProtectCallback();
					}
				},
				()=>
				{
					if(this.mVoicePlayCallback != null)
					{
						this.mVoicePlayCallback();
					}
				}
			);
			mAsset_mc.addChild(Footer);
		}

		// ---- ボタン ----.

		private void InitButton()
		{
			// Bound to the whole background container, so any tap outside header and footer
			// counts.
			UIButton button = new UIButton(mBgContainer_mc, (UIButton sender)=>
				{
					if(sender.IsLongTouch)
					{
						// A long press only enters max mode; leaving it is handled by the MOUSE_UP
						// listener below.
						if(this.mIsMaxDisplayMode)
						{
							// 通常モードではロングタップで最大表示モードに変更.
							return;
						}
						ChangeMaxDisplayMode();
					}
					else if(this.mCloseCallback != null)
					{
						this.mCloseCallback();
					}
				}
			);
			button.SeClickEnabled	= "sfx_sys004";
			button.SeLongTouch		= string.Empty;
			button.EnabledFrame		= false;
			button.EnabledLongTouch	= true;
			button.PressedColor		= Color.white;

			mBgContainer_mc.addEventListener(MouseEvent.MOUSE_UP, (CEvent e) =>
				{
					// For REFERENCE max mode is never left.
					if(mDetailType == CardDetailType.REFERENCE)
					{
						return;
					}
					if(mIsMaxDisplayMode)
					{
						ChangeMaxDisplayMode();
					}
				}
			);
		}

		private void ChangeMaxDisplayMode()
		{
			mIsMaxDisplayMode = !mIsMaxDisplayMode;
			Footer.ChangeMaxDisplayMode(mIsMaxDisplayMode);
		}
	}
}
