/*
 * Ranking row for class matches that adds a class icon to the RankingCell layout. Update fills the
 * shared parts first, then shows the player's class and class rank.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
	public class RankingClassMatchCell : RankingCell
	{
		private ClassMatchIconView mNowClassIcon_mc;

		public RankingClassMatchCell() : this( null ) { }
		public RankingClassMatchCell( Action<ITableCell> selectedCallback ) : base( selectedCallback ) {
			AddChildren();
		}

		public void Update( IClassmatchRanking ranking ) {
			base.Update( ranking );
			mNowClassIcon_mc.Show( ranking.ClassMatchClassId, ranking.ClassRankId );
		}

		protected override void AddChildren() {
			base.AddChildren();
			AddNowClassIcon();
		}

		private void AddNowClassIcon() {
			// Starts as UNKNOWN and stays that way until Update supplies the real class.
			mNowClassIcon_mc = ClassMatchIconView.Create( ClassMatchId.UNKNOWN, null );
			mNowClassIcon_mc.x = 828;
			mNowClassIcon_mc.y = 48;
			Scale( mNowClassIcon_mc, 1.05f );
			mAsset_mc.addChild( mNowClassIcon_mc );
		}
	}
}
