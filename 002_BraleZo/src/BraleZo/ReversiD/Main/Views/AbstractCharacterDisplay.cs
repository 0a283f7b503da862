/*
 * Builds the shared pieces of a full-screen character presentation: a flattened floor clip on a
 * black backing, a character view that zooms in or out, a rarity badge and rarity title, a white
 * flash layer and a particle effect object. Subclasses supply AddChildren and call the Show, Zoom
 * and Add helpers to stage their sequence. Each Show or Zoom helper creates its object on first
 * use, so callers need not add it beforehand. Close clears the pending timeout and runs the
 * completion callback, and Destroy tears down every piece.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using UnityEngine;
using System;

namespace BraleZo.ReversiD.Main.Views
{
	public abstract class AbstractCharacterDisplay : AppDisplayObjectContainer
	{
		/// <summary>
		/// Timeout id that ClearTimer cancels through Timer.ClearTimeout; subclasses store their
		/// scheduled timeout here.
		/// </summary>
		protected int mDisplayIntervalId;
		/// <summary>
		/// Completion callback, run at most once: Close nulls it after invoking it, and Destroy
		/// nulls it so a later Close does nothing.
		/// </summary>
		protected Action mCompleteCallback;
		protected CharacterView mCharacter_mc;
		protected pumpkin.display.MovieClip mFloor_mc;
		protected CardRarityBadge mRarity_mc;
		protected GameObject mEffect_go;
		protected BackgroundView mLight_mc;
		private BackgroundView mFloorBg_mc;

		protected abstract void AddChildren();

		public AbstractCharacterDisplay(Action completeCallback)
		{
			mCompleteCallback = completeCallback;
		}

		public override void Destroy()
		{
			base.Destroy();
			RemoveCharacter();
			RemoveBrightnessLight();
			RemoveEffect();
			RemoveFloor();
			ClearTimer();
			mCompleteCallback = null;
		}

		public virtual void Close()
		{
			ClearTimer();

			// A second Close finds the callback already null and only clears the timer.
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
				mCompleteCallback = null;
			}
		}

		#region  Add/Remove FadeOut-Floor WhiteBG
		protected void AddFloor(pumpkin.display.DisplayObjectContainer container)
		{
			// The floor clip is parented to this backing view, so removing the backing also takes
			// the floor off the display list.
			mFloorBg_mc = new BackgroundView(BackgroundStyle.BLACK, 1.0f, true);
			container.addChild(mFloorBg_mc);

			mFloor_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CHARACTER, "MagicSquare");
			mFloorBg_mc.addChild(mFloor_mc);

			// Uniform scale first, then the vertical axis is squashed to 0.28 of that, giving a
			// flat ellipse centred horizontally at three quarters of the stage height.
			float resizeScale = LayoutUtils.MAX_SCALE * 1.55f;
			Scale(mFloor_mc, resizeScale);
			mFloor_mc.scaleY *= 0.28f;
			mFloor_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mFloor_mc.y = LayoutUtils.STAGE_H * 0.75f;
			// Hidden until ShowFloor fades it in.
			mFloor_mc.visible = false;
		}

		private void RemoveFloor()
		{
			if (mFloorBg_mc != null)
			{
				mFloorBg_mc.parent.removeChild(mFloorBg_mc);
				mFloorBg_mc.Destroy();
			}
		}

		protected pumpkin.tweener.TweenerObj ShowFloor(pumpkin.display.DisplayObjectContainer container, float time = 0.2f)
		{
			// Lazily creates the floor, so ShowFloor can be the only call a subclass makes.
			if (mFloor_mc == null) AddFloor(container);
			return FadeIn(mFloor_mc, time, 0, false, "linear");
		}

		#endregion
			
		#region Generate CharacterView
		protected pumpkin.tweener.TweenerObj ZoomOutCharacter(pumpkin.display.DisplayObjectContainer container,string cardId, float time = 0.0f, float delay = 0.0f)
		{
			// With the default time of 0 the zoom-out is immediate; the OnStart hook is needed
			// because AddCharacter leaves the view hidden.
			if (mCharacter_mc == null) AddCharacter(container, cardId);
			return mCharacter_mc.ZoomOut(time, delay)
				.OnStart(() => { mCharacter_mc.visible = true; });
		}

		protected pumpkin.tweener.TweenerObj ZoomInCharacter(pumpkin.display.DisplayObjectContainer container, string cardId, float time = 0.4f, float delay = 0.0f)
		{
			if (mCharacter_mc == null) AddCharacter(container, cardId);
			return mCharacter_mc.ZoomIn(time, delay)
				.OnStart(() => { mCharacter_mc.visible = true; });
		}

		protected void AddCharacter(pumpkin.display.DisplayObjectContainer container, string cardId)
		{
			// Replaces any existing character, so calling this twice for different cards leaves
			// only the latest one.
			RemoveCharacter();
			mCharacter_mc = new CharacterView();
			// Show runs as a coroutine, so this method returns without waiting for it to finish.
			UnityUtils.StartCoroutine(mCharacter_mc.Show(cardId, false));
			container.addChild(mCharacter_mc);
			mCharacter_mc.ResizeToScreenSize();
			mCharacter_mc.visible = false;
		}

		protected void RemoveCharacter()
		{
			if (mCharacter_mc != null)
			{
				mCharacter_mc.Destroy();
				mCharacter_mc.parent.removeChild(mCharacter_mc);
				mCharacter_mc = null;
			}
		}
		#endregion
		#region Show Rarity
		protected void ShowRarity(RarityType rarityType, float time, float delay = 0.0f)
		{
			pumpkin.display.MovieClip rarity = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL, "CardRarity");
			// Offsetting by half the width and height centres the clip on the badge's origin.
			rarity.x = rarity.width * -0.5f;
			rarity.y = rarity.height * -0.5f;

			mRarity_mc = new CardRarityBadge(rarity);
			mRarity_mc.Update(rarityType);
			mAsset_mc.addChild(mRarity_mc);
			mRarity_mc.x = LayoutUtils.STAGE_W * 0.75f;
			mRarity_mc.y = LayoutUtils.STAGE_H * 0.8f;
			// Starts transparent and is faded in over the given time after the delay.
			mRarity_mc.alpha = 0.0f;
			Scale(mRarity_mc, LayoutUtils.MIN_SCALE * 1.4f);
			FadeIn(mRarity_mc, time, delay, false, "linear");
		}

		protected pumpkin.tweener.TweenerObj ShowRarityTitle(RarityType rarityType)
	    {
			string label = null;

			// Each plus rarity shares the title of its base letter; any other value leaves label
			// null and an empty clip is used instead.
			switch (rarityType)
			{
				case RarityType.B:
				case RarityType.B_plus:
					label = "RarityTitle_B";
					break;
				case RarityType.A:
				case RarityType.A_plus:
					label = "RarityTitle_A";
					break;
				case RarityType.S:
				case RarityType.S_plus:
					label = "RarityTitle_S";
					break;
			}

			pumpkin.display.MovieClip rarityTitle = label != null ? LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, label) : new pumpkin.display.MovieClip();
		    mAsset_mc.addChild(rarityTitle);
		    rarityTitle.alpha = 0.0f;
		    rarityTitle.x = LayoutUtils.STAGE_W * 0.5f;
		    rarityTitle.y = LayoutUtils.STAGE_H * 0.175f;
		    // Starts at twice the minimum scale and shrinks to the minimum over 0.2 while fading
		    // in; the returned tween is the shrink, so callers can chain on its end.
		    Scale(rarityTitle, LayoutUtils.MIN_SCALE * 2f);
		    FadeIn(rarityTitle, 0.25f, 0.0f, false, "linear");

		    return ScaleTo(rarityTitle, LayoutUtils.MIN_SCALE, 0.2f, 0.0f, false, "easeInOutExpo");
		}
		#endregion
		#region Add/Remove White FadeOut BackGround Force
		protected void AddBrightnessLight ()
		{

			// Removing first keeps a single flash layer even when called repeatedly.
			RemoveBrightnessLight();
			mLight_mc = new BackgroundView(BackgroundStyle.WHITE);
			addChild(mLight_mc);
			mLight_mc.visible = false;
		}
		protected void RemoveBrightnessLight()
		{
			if (mLight_mc != null)
			{
				mLight_mc.Destroy();
				mLight_mc = null;
			}
		}

		protected void ShowBrightnessLight(float fadeInTime, float fadeOutTime = 0.75f, float fadeOutDelay = 0.15f )
		{
			if (mLight_mc == null) AddBrightnessLight();

			// A zero or negative fade-in time skips the flash-in and only runs the fade-out.
			if (fadeInTime <= 0.0f)
			{
				FadeOut(mLight_mc, fadeOutTime, fadeOutDelay, false, "linear");
			}
			else
			{
				// The fade-in value is multiplied by 0.001, so 500 becomes a 0.5 tween time, while
				// the fade-out time is used unscaled; the fade-out starts only after the fade-in
				// completes.
				FadeIn(mLight_mc, fadeInTime * 0.001f, 0.0f, false, "easeInQuad").
					OnComplete(() =>
					{
					FadeOut(mLight_mc, fadeOutTime, fadeOutDelay, false, "linear");
				});
			}
		}
		#endregion
		protected void ClearTimer()
		{
			Timer.ClearTimeout(mDisplayIntervalId);
		}

		protected void RemoveEffect()
		{
			if (mEffect_go != null)
			{
				UnityEngine.Object.Destroy(mEffect_go);
				mEffect_go = null;
			}
		}
	}
}
