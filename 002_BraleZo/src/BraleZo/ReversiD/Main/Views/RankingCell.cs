/*
 * Base cell for a ranking row. AddChildren loads the row asset, adds a cup-point icon, finds the
 * base_mc frame clip, then creates the card thumbnail, username status, rank number and point
 * number. Update fills those parts from an IRanking and marks the current user's row by frame.
 * Destroy tears each part down through null-checked removers. The constructor does not call
 * AddChildren, so each subclass constructor calls it, and Update depends on it having run.
 * Subclasses reuse the protected add and remove helpers to build their own layouts.
 */
using System;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class RankingCell : AbstractCell
	{
		/// <summary>
		/// Background clip whose frame shows whether the row belongs to the current user.
		/// </summary>
		protected MovieClip mBase_mc;

		protected CardThumbnail mCardThumb_mc;
		protected UsernameStatusView mUsernameStatus_mc;
		protected BraleZo.ReversiD.Views.BitmapFontDisplay mRank_mc;
		protected BraleZo.ReversiD.Views.BitmapFontDisplay mPoint_mc;

		public RankingCell() : this( null ){}
		public RankingCell( Action<ITableCell> selectedCallback ) : base( selectedCallback ){}

		public override void Destroy() {
			RemoveCardThumb();
			RemoveUsernameStatus();
			RemoveRank();
			RemovePoint();
			base.Destroy();
		}

		public void Update( IRanking ranking ) {

			mCardThumb_mc.Update( ranking.LeaderCard, CardSort.GETTIME );

			var self = ( ranking.UserId == UserManager.Instance.User.UserId );

			// Frame 2 marks the signed-in user's own row, and frame 1 marks every other row.
			mBase_mc.gotoAndStop( self ? 2 : 1 );

			mUsernameStatus_mc.Update( ranking.CupTitleId, ranking.LastHighestClassId, ranking.LastClassRankId, ranking.IsFriend, ranking.Username, ranking.IsOfficial );

			// Appending an empty string turns the rank number into text.
			mRank_mc.String = ranking.Ranking + string.Empty;
			if ( ranking.Ranking < 100	 ) Scale( mRank_mc, 0.67f );
			else if ( ranking.Ranking < 1000 ) Scale( mRank_mc, 0.5f );
			else Scale( mRank_mc, 0.37f );
			// Uses the height after scaling, so the scale must be set first. A height of 80 gives
			// y = 57.
			mRank_mc.y = ( 190 - mRank_mc.height ) * 0.5f + 2;

			// A point total of 1200 reads "1200P".
			mPoint_mc.String = ranking.Point + "P";
		}

		protected virtual void AddChildren() {
			AddAsset( BraleZo.ReversiD.Assets.LinkageSWF.CreateMovieClip( BraleZo.ReversiD.Assets.LinkageSWF.BATTLE_COMMON, "RankingCell" ) );
			MovieClip pointIcon = IconFactory.CupPoint_Circle( 45f );
			addChild( pointIcon );
			pointIcon.x = 443;
			pointIcon.y = 52;

			mBase_mc = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "base_mc" );
			// Stopped so the frame stays fixed until Update chooses one.
			mBase_mc.stop();

			AddCardThumb();
			AddUsernameStatus();
			AddRank();
			AddPoint();
		}

        protected void AddCardThumb() {
			// A tap on the leader thumbnail selects the whole row through SelectPositive.
			mCardThumb_mc = CardThumbnail.Create( ( CardThumbnail sender ) => {
				SelectPositive();
			}, false, false );
			mCardThumb_mc.x = 220;
			mCardThumb_mc.y = 5;
			mAsset_mc.addChild( mCardThumb_mc );
		}
		protected void RemoveCardThumb() {
			// Because of the null check and the reset, repeating the removal is harmless, so
			// Destroy can run after a partial build.
			if ( null != mCardThumb_mc ) {
				mCardThumb_mc.Destroy();
				mCardThumb_mc = null;
			}
		}

		protected void AddUsernameStatus() {
			mUsernameStatus_mc = new BraleZo.ReversiD.Main.Views.UsernameStatusView( UsernameStatusView.Style.CELL );
			mUsernameStatus_mc.x = 420;
			mUsernameStatus_mc.y = 135;
			mAsset_mc.addChild( mUsernameStatus_mc );
		}

		protected void RemoveUsernameStatus() {
			if ( null != mUsernameStatus_mc ) {
				mUsernameStatus_mc.Destroy();
				mUsernameStatus_mc = null;
			}
		}

		protected void AddRank() {
			mRank_mc = BraleZo.ReversiD.Views.BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.CENTER, 1.0f );
			mRank_mc.x = 109;
			mRank_mc.y = 60;
			mAsset_mc.addChild( mRank_mc );
		}

		protected void RemoveRank() {
			if ( null != mRank_mc ) {
				mRank_mc.Destroy();
				mRank_mc = null;
			}
		}

		private void AddPoint() {
			mPoint_mc = BitmapFontDisplayFactory.Create( NumberStyle.CREAM100i, string.Empty, 1.0f );
			mPoint_mc.Size = 52f;
			mPoint_mc.x = 500;
			mPoint_mc.y = 52;
			mAsset_mc.addChild( mPoint_mc );
		}

		private void RemovePoint() {
			if ( null != mPoint_mc ) {
				mPoint_mc.Destroy();
				mPoint_mc = null;
			}
		}
	}
}
