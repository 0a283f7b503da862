/*
 * Shows one row of the BW match ranking. It reuses RankingCell's thumbnail, name and rank parts,
 * but builds its own asset and shows a win count where the base shows points. The base constructor
 * adds no children, so this constructor must run AddChildren before Update can fill the parts from
 * an IBWMatchRanking.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using pumpkin.display;
using pumpkin.swf;

namespace BraleZo.ReversiD.Main.Views
{
	public class RankingBWMatchCell : RankingCell
	{
		private BraleZo.ReversiD.Views.BitmapFontDisplay mWinCount_mc;

		public RankingBWMatchCell() : this( null ) { }

		public RankingBWMatchCell( Action<ITableCell> selectedCallback ) : base( selectedCallback ) {
			AddChildren();
		}

		public void Update( IBWMatchRanking ranking ) {
			var self = ( ranking.UserId == UserManager.Instance.User.UserId );

			mCardThumb_mc.Update( ranking.LeaderCard, CardSort.GETTIME );
			mCardThumb_mc.UpdatePieceColor( ranking.Team == BWMatchTeam.W );
				
			// The player's own row uses frame 3. Other rows use the frame numbered by the team
			// enum value, so the team values must match frames in the base clip.
			mBase_mc.gotoAndStop( self ? 3 : (int)ranking.Team );

			mUsernameStatus_mc.Update( ranking.CupTitleId, ranking.LastHighestClassId, ranking.LastClassRankId, ranking.IsFriend, ranking.Username, ranking.IsOfficial );

			mRank_mc.String = ranking.Ranking + string.Empty;
			// Longer numbers get a smaller scale: rank 57 gets 0.67, rank 250 gets 0.5 and rank
			// 1500 gets 0.37.
			if ( ranking.Ranking < 100	 ) Scale( mRank_mc, 0.67f );
			else if ( ranking.Ranking < 1000 ) Scale( mRank_mc, 0.5f );
			else Scale( mRank_mc, 0.37f );
			// Centres the rank vertically in a 190-high row. A scaled height of 100 gives y = 47.
			mRank_mc.y = ( 190 - mRank_mc.height ) * 0.5f + 2;

			// A win count of 12 shows as "12W".
			mWinCount_mc.String = ranking.WinCnt.ToString() + "W";

		}

		public override void Destroy() {
			RemoveCardThumb();
			RemoveUsernameStatus();
			RemoveRank();
			RemoveWinCount();
		}

		/// <summary>
		/// Replaces the base layout entirely instead of extending it, so no point display is
		/// created and mPoint_mc stays null in this cell.
		/// </summary>
		protected override void AddChildren() {
			AddAsset( BraleZo.ReversiD.Assets.LinkageSWF.CreateMovieClip( BraleZo.ReversiD.Assets.LinkageSWF.BATTLE_COMMON, "BWMatchRankingCell" ) );
			MovieClip winTotalIcon = IconFactory.CreateWinTotal();
			addChild( winTotalIcon );
			winTotalIcon.x = 440;
			winTotalIcon.y = 52;

			mBase_mc = BraleZo.ReversiD.Views.AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "base_mc" );
			mBase_mc.stop();

			AddCardThumb();
			AddUsernameStatus();
			AddRank();
			AddWinCount();
		}

		private void AddWinCount() {
			mWinCount_mc = BraleZo.ReversiD.Main.Utils.BitmapFontDisplayFactory.Create( NumberStyle.CREAM100i, string.Empty, 1.0f );
			mWinCount_mc.Size = 52;
			mWinCount_mc.x = 500;
			mWinCount_mc.y = 52;
			mAsset_mc.addChild( mWinCount_mc );
		}

		private void RemoveWinCount() {
			if ( null != mWinCount_mc ) {
				mWinCount_mc.Destroy();
				mWinCount_mc = null;
			}
		}
	}
}
