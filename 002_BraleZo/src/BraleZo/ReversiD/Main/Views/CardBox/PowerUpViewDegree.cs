/*
 * Plays the result banner for a power-up. It loads a clip chosen by the degree, adds a title and,
 * when the coefficient is not 1, an EXP multiplier label, then fades and scales them in with a
 * particle effect. Everything starts from the constructor. After a timeout of DISPLAY_TIME, or 500
 * for FAILURE, Complete fires the callback at most once. Destroy clears the callback, so a timer
 * firing later does nothing, and destroys the particle object. FAILURE gets no clip, no title and
 * no multiplier.
 */
using System;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpViewDegree : AppDisplayObjectContainer
	{
		/// <summary>
		/// Delay passed to Timer.SetTimeout before Complete for every degree except FAILURE, which
		/// uses 500.
		/// </summary>
		public const int DISPLAY_TIME = 800;

		//	@data
		private PowerUpDegree mDegree;
		private float mCoefficient;
		
		//	@view
		protected GameObject mParticles_go;
		/// <summary>
		/// Stays null for FAILURE.
		/// </summary>
		private MovieClip mTitle_mc;
		/// <summary>
		/// Stays null for FAILURE, or when the coefficient is exactly 1.
		/// </summary>
		private MovieClip mCoefficientExp_mc;
		
		//	@event
		private Action mAnimatedCallback;
		
		
		public PowerUpViewDegree(PowerUpDegree degree, float coefficient, Action animatedCallback)
		{
			mDegree = degree;
			mCoefficient = coefficient;
			mAnimatedCallback = animatedCallback;
			
			AddChildren();
			
			Layout();
			StartAnimation();
		}
		
		public override void Destroy()
		{
			mAnimatedCallback = null;
			// Particle object created in StartAnimation.
			UnityEngine.Object.Destroy(mParticles_go);
			
			//	@destructor
			
			base.Destroy();
		}
		
		
		//	----------------------------------------
		protected override void Layout()
		{
			base.Layout();
			
			LayoutUtils.ScaleToStageScale(this);
			x = LayoutUtils.STAGE_W * 0.5f;
			y = LayoutUtils.STAGE_H * 0.165f;
		}
		
		//	----------------------------------------
		protected MovieClip CreateAsset()
		{
			string linkageName = null;
			switch (mDegree)
			{
			case PowerUpDegree.NORMAL:		linkageName = "Normal"; break;
			case PowerUpDegree.SUCCESS:		linkageName = "Success"; break;	
			case PowerUpDegree.EXCELLENT:	linkageName = "Excellent"; break;
			case PowerUpDegree.MARVELOUS:	linkageName = "Marvelous"; break;
			// FAILURE returns null on purpose. An unknown degree logs an error and also returns
			// null.
			case PowerUpDegree.FAILURE:
				linkageName = null;
				break;
			
			default: 
				Debug.LogError("Invalid PowerUpSuccessDegree.\n");
				break;
			}
			
			if (linkageName == null)
			{
				return null;
			}
			
			// For example, EXCELLENT resolves to "PowerUpViewDegreeExcellent".
			linkageName = "PowerUpViewDegree" + linkageName;
			
			return LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, linkageName);
		}
		
		protected void AddChildren()
		{
			AddAsset(CreateAsset());
			AddTitle();
		}
		
		protected void StartAnimation()
		{
			int duration = (mDegree != PowerUpDegree.FAILURE ? DISPLAY_TIME : 500);

			//	ビュー演出
			FadeIn(this, 0.2f);
			AnimateTitle();
			
			//	パーティクル演出
			mParticles_go = ParticleFactory.CreatePowerUpLevelUp(mDegree, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);
			
			//	完了アニメーション
			Timer.SetTimeout(duration, () => {
				Complete();
			});
		}
		
		//	タイトルのアニメーション
		private void AnimateTitle()
		{
			// FAILURE has no title, so there is nothing to animate.
			if (mTitle_mc == null)
			{
				return;
			}
			
			float delay = 0.3f;
			mTitle_mc.alpha = 0f;
			FadeIn(mTitle_mc, 0.2f, delay);
			// The title starts at 5x scale and shrinks to 1x over 0.3 while fading in, both after
			// a 0.3 delay.
			Scale(mTitle_mc, 5f);
			ScaleTo(mTitle_mc, 1f, 0.3f, delay, false, "easeOutExpo");
			
			// Removing and re-adding the title moves it to the top of the asset's display order.
			mAsset_mc.removeChild(mTitle_mc);
			mAsset_mc.addChild(mTitle_mc);
			
			if (mCoefficientExp_mc == null)
			{
				return;
			}
			
			// The multiplier starts at 0.4x scale and its 0.6 delay begins just as the title lands
			// (0.3 delay + 0.3 scale).
			Scale(mCoefficientExp_mc, 0.4f);
			delay = 0.6f;
			FadeIn(mCoefficientExp_mc, 0.2f, delay);
			ScaleTo(mCoefficientExp_mc, 1f, 0.4f, delay, false, "easeOutElastic");
		}
		
		//	タイトル
		private void AddTitle()
		{
			//	失敗なので強化に対するリアクションなし
			if (mDegree == PowerUpDegree.FAILURE)
			{
				return;
			}
			
			mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
			mTitle_mc.visible = false;
			
			AddCoeffecientExp();
		}
		
		private void AddCoeffecientExp()
		{
			var num = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT, 1f);
			
			// An exact 1 means no bonus, so no multiplier label is built.
			if (mCoefficient == 1f)
			{
				return;
			}
			
			// One decimal place: 1.5f shows "1.5" and 2f shows "2.0".
			num.String = mCoefficient.ToString("F1");
			mCoefficientExp_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewEXP");

			var label_mc = AsMovieClip(mCoefficientExp_mc, "label_mc");
			num.x = mCoefficientExp_mc.width + 7f;
			num.y = -10f;
			
			Scale(num, 0.6f);
			label_mc.addChild(num);
			// Shifting by half the size centers the label, including the number, on the clip's
			// origin.
			label_mc.x = label_mc.width * -0.5f;
			label_mc.y = label_mc.height * -0.5f;
			
			// Places the multiplier 70 below the title's half height. It is added inside
			// mTitle_mc, so it follows the title's scale.
			mCoefficientExp_mc.y = mTitle_mc.height * 0.5f + 70;
			mTitle_mc.addChild(mCoefficientExp_mc);
			mCoefficientExp_mc.visible = false;
		}
		
		private void Complete()
		{
			if (mAnimatedCallback != null)
			{
				mAnimatedCallback();
				// Cleared after the call so a second Complete does nothing.
				mAnimatedCallback = null;
			}
		}
	}
}
