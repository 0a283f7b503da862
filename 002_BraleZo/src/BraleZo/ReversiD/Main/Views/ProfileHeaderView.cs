/*
 * Shows the current user's header: name and status, rank, gold, star pieces, experience to the
 * next rank, stamina with its bar, and the time until stamina recovers. Every value is read from
 * UserManager.Instance.User. The constructor subscribes to user-data updates, which rerun Update,
 * and to clock ticks, which refresh only the recovery countdown; Destroy unsubscribes both.
 * Children are built once in AddChildren, except the current-stamina number, which is recreated
 * whenever its color style must switch between normal and over-maximum.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class ProfileHeaderView : AppDisplayObjectContainer  {

		#region variables

		private UsernameStatusView				mUsernameStatus_mc					= null;
		private BitmapFontDisplay				mRank_txt							= null;
		private BitmapFontDisplay				mGold_txt							= null;
		private BitmapFontDisplay				mStarPiece_txt						= null;
		private BitmapFontDisplay				mExp_txt							= null;
		private BitmapFontDisplay				mStaminaMax_txt						= null;
		private BitmapFontDisplay				mStaminaCurrent_txt					= null;
		private MovieClip						mExpProgressBar_mc					= null;
		private MovieClip						mStaminaProgressBar_mc				= null;
		private MovieClip						mExpMax_mc							= null;
		private MovieClip						mExpAto_mc							= null;
		private RestTimeView					mRecoveryRestTime_mc				= null;
		private MovieClip						mShadow_mc							= null;
		private DisplayObjectContainer			mGoldContainer						= null;
		private DisplayObjectContainer			mStarPieceContainer					= null;

		#endregion

		#region properties

		public bool HiddenShadow {
			get { return mShadow_mc == null || !mShadow_mc.visible; }
			set {
				if(mShadow_mc == null) return;
				mShadow_mc.visible = !value;
			}
		}

		#endregion

		#region consructor

		public ProfileHeaderView() {
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
			APIClock.Instance.TickEvent += OnTick;
			AddChildren();
			Update();
			Layout();
		}
		
		#endregion

		#region destructor

		/// <summary>
		/// Unsubscribing first stops the singletons from calling back into a destroyed view.
		/// </summary>
		public override void Destroy() {
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			APIClock.Instance.TickEvent -= OnTick;

			mUsernameStatus_mc.Destroy();

			base.Destroy();
		}

		#endregion

		#region functions

		protected override void Layout() {
			base.Layout();
			LayoutUtils.FitToStageWidth(this);
		}

		private void AddChildren() {
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ProfileHeaderView"));
			mShadow_mc							= AsMovieClip(mAsset_mc, "shadow_mc");
			mExpProgressBar_mc					= AsMovieClip(mAsset_mc, "exp_mc");
			mStaminaProgressBar_mc				= AsMovieClip(mAsset_mc, "stamina_mc");
			mExpMax_mc							= AsMovieClip(mAsset_mc, "exp_max");
			mExpAto_mc							= AsMovieClip(mAsset_mc, "exp_ato");
			mRecoveryRestTime_mc				= new RestTimeView(AsMovieClip(mAsset_mc, "recoveryRestTime_mc"));
			mAsset_mc.addChild(mRecoveryRestTime_mc);
			AddUsernameStatus();
			AddRank();
			AddGold();
			AddStarPiece();
			AddExp();
			AddStamina();
		}

		protected void AddUsernameStatus() {
			mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.PROFILE_HEADER);
			mUsernameStatus_mc.x = 21f;
			mUsernameStatus_mc.y = 20f;
			mAsset_mc.addChild(mUsernameStatus_mc);
		}

		private void AddRank() {
			mRank_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.CENTER);
			mRank_txt.Size = 44f;
			mRank_txt.x = 80f;
			mRank_txt.y = 132f;
			mAsset_mc.addChild(mRank_txt);
		}

		private void AddGold() {
			mGoldContainer = new DisplayObjectContainer();
			mGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mGold_txt.x = 0;
			mGold_txt.y = -20;
			mGoldContainer.x = 990f;
			mGoldContainer.y = 54f;
			mGoldContainer.addChild(mGold_txt);
			mAsset_mc.addChild(mGoldContainer);
			mGold_txt.Size = 48f;
		}

		private void AddStarPiece() {
			mStarPieceContainer = new DisplayObjectContainer();
			mStarPiece_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100, Align.RIGHT);
			mStarPiece_txt.x = 0;
			mStarPiece_txt.y = -20;
			mStarPieceContainer.x = 990f;
			mStarPieceContainer.y = 137f;
			mStarPieceContainer.addChild(mStarPiece_txt);
			mAsset_mc.addChild(mStarPieceContainer);
			mStarPiece_txt.Size = 48f;
		}

		private void AddExp() {
			mExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mExp_txt.Size = 36f;
			mExp_txt.x = 700f;
			mExp_txt.y = 100f;
			mAsset_mc.addChild(mExp_txt);
		}

		private void AddStamina() {
			AddCurrentStamina();
			AddMaxStamina();
		}

		/// <summary>
		/// Any existing current-stamina text is destroyed and removed first, so this method can
		/// rebuild it with a new style. The style is fixed at creation: current 120 with max 100
		/// picks ORANGE100, and current 80 with max 100 picks LIGHTGREEN100.
		/// </summary>
		private void AddCurrentStamina() {
			if(mStaminaCurrent_txt != null) {
				mStaminaCurrent_txt.Destroy();
				mAsset_mc.removeChild(mStaminaCurrent_txt);
				mStaminaCurrent_txt = null;
			}

			int current = UserManager.Instance.User.CurrentStamina;
			int max = UserManager.Instance.User.MaxStamina;
			NumberStyle style = current <= max ? NumberStyle.LIGHTGREEN100 : NumberStyle.ORANGE100;

			mStaminaCurrent_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
			mStaminaCurrent_txt.Size = 36f;
			mStaminaCurrent_txt.x = 700f;
			mStaminaCurrent_txt.y = 138f;
			mAsset_mc.addChild(mStaminaCurrent_txt);
		}

		/// <summary>
		/// Placed at the current-stamina text's position, so AddCurrentStamina must run first.
		/// UpdateStamina then moves the current text to the left of this one.
		/// </summary>
		private void AddMaxStamina() {
			mStaminaMax_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.LIGHTGREEN100, Align.RIGHT);
			mStaminaMax_txt.Size = 36f;
			mStaminaMax_txt.x = mStaminaCurrent_txt.x;
			mStaminaMax_txt.y = mStaminaCurrent_txt.y;
			mAsset_mc.addChild(mStaminaMax_txt);
		}

		/// <summary>
		/// Resets the horizontal scale to 1 before measuring, so a shrink from an earlier call does
		/// not squeeze a value that now fits. When the content is still too wide, both axes are
		/// scaled by maxsize / width. For example, a width of 240 with maxsize 180 gives a scale of
		/// 0.75.
		/// </summary>
		private void Adjust(DisplayObjectContainer target, int maxsize) {
			target.scaleX = 1f;
			if(target.width > maxsize) {
				float s = maxsize / target.width;
				target.scaleX = target.scaleY = s;
			}
		}

		/// <summary>
		/// Rereads every field from the current user, and numbers become strings by concatenating
		/// string.Empty. The gold and star piece containers are limited to 180 wide after their
		/// text changes.
		/// </summary>
		private void Update() {
			mUsernameStatus_mc.Update(UserManager.Instance.User.CupTitleId, UserManager.Instance.User.ClassMatch.LastHighestClassId, UserManager.Instance.User.ClassMatch.LastClassRankId, false, UserManager.Instance.User.Username, UserManager.Instance.User.IsOfficial);
			
			mRank_txt.String = UserManager.Instance.User.Rank + string.Empty;
			mGold_txt.String = UserManager.Instance.User.Gold + string.Empty;
			mStarPiece_txt.String = UserManager.Instance.User.VC + string.Empty;
			
			Adjust(mGoldContainer, 180);
			Adjust(mStarPieceContainer, 180);
			
			UpdateStamina();
			UpdateExp();
		}

		private float TextWidth(pumpkin.swf.UnityTTFBitmapTextField tf) {
			return tf.getTextContainer().width;
		}

		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args) {
			Update();
		}

		private void OnTick(object sender, APIClockEventArgs args) {
			UpdateStaminaRecoveryTime();
		}

		/// <summary>
		/// At the maximum rank, the remaining-exp number and its marker are hidden, the max marker
		/// is shown and the bar stays full at 1. Otherwise ExpProgress is treated as a percentage,
		/// so 45 becomes 0.45.
		/// </summary>
		private void UpdateExp() {
			float progress = 1.0f;

			if(UserManager.Instance.User.Rank == UserManager.Instance.User.MaxRank) {
				mExpAto_mc.visible = false;
				mExpMax_mc.visible = true;
				mExp_txt.visible = false;
			}
			else {
				mExpAto_mc.visible = true;
				mExpMax_mc.visible = false;
				mExp_txt.visible = true;
				mExp_txt.String = UserManager.Instance.User.NextRankExp + string.Empty;
				progress = UserManager.Instance.User.ExpProgress * 0.01f;
			}

			updateProgressBar(mExpProgressBar_mc, progress);
		}

		/// <summary>
		/// The current-stamina text is rebuilt only when its style no longer matches whether
		/// current exceeds max. The color therefore changes on the first crossing in either
		/// direction, and not on every update.
		/// </summary>
		private void UpdateStamina() {
			int current = UserManager.Instance.User.CurrentStamina;
			int max = UserManager.Instance.User.MaxStamina;
			bool isOverMax = current > max;

			// 一回目の最大値を超えた時にスタイルを変える。

			if(isOverMax && mStaminaCurrent_txt.Style != NumberStyle.ORANGE100) {
				AddCurrentStamina();
			}
			else if(!isOverMax && mStaminaCurrent_txt.Style != NumberStyle.LIGHTGREEN100) {
				AddCurrentStamina();
			}

			mStaminaMax_txt.String = "/" + max;
			mStaminaCurrent_txt.String = string.Empty + current;
			// Aligns the current value just left of the max text. With the max text at x 700 and
			// 60 wide, the current text goes to x 637.
			mStaminaCurrent_txt.x = mStaminaMax_txt.x - mStaminaMax_txt.width - 3;

			// For example, 30 of 60 gives 0.5. Above max the ratio exceeds 1, and
			// updateProgressBar caps it.
			float progress = (float)current / (float)max;
			updateProgressBar(mStaminaProgressBar_mc, progress);

			UpdateStaminaRecoveryTime();
		}

		/// <summary>
		/// Called on every clock tick and after each stamina update. At full stamina the countdown
		/// is hidden without computing a span.
		/// </summary>
		private void UpdateStaminaRecoveryTime() {
			if(UserManager.Instance.User.IsMaxStamina) {
				mRecoveryRestTime_mc.visible = false;
			}
			else {
				string span = DateTimeUtils.Span(APIClock.Instance.Now, UserManager.Instance.NextStaminaRecoveryTime);
				// A null span hides the countdown. A non-null span shows it again through Update.
				if(span == null) {
					mRecoveryRestTime_mc.visible = false;
				}
				else {
					mRecoveryRestTime_mc.Update(span);
				}
			}
		}

		/// <summary>
		/// Sets the bar's horizontal scale to progress. Values above 1 are clamped silently, and
		/// values below 0 are clamped to 0 with an error log.
		/// </summary>
		private void updateProgressBar(MovieClip progressBar_mc, float progress) {
			if(progress > 1) {
				progress = 1;
			}
			else if(progress< 0) {
				progress = 0;
				Debug.LogError( "プログレスの値が0より小さい:" + progressBar_mc + "\n" + progress);
			}
			progressBar_mc.scaleX = progress;
		}

		#endregion
	}
}
