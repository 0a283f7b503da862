/*
 * Ranking row for cups that adds the current cup title icon beside the shared RankingCell parts.
 * Update fills it after the base fields.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class RankingCupCell : RankingCell
	{
		private CupTitleIdIconView mNowCupIcon_mc;

		public RankingCupCell() : this( null ) { }
		public RankingCupCell( Action<ITableCell> selectedCallback ) : base( selectedCallback ) {
			AddChildren();
		}

		public void Update( ICupRanking ranking ) {
			base.Update( ranking );
			mNowCupIcon_mc.Update( ranking.CurrentCupTitleId );
		}

		protected override void AddChildren() {
			base.AddChildren();
			AddNowCupIcon();
		}

		private void AddNowCupIcon() {
			// Created with UNKNOWN as a placeholder. Update replaces it with the player's current
			// cup title.
			mNowCupIcon_mc = new CupTitleIdIconView( CupTitleId.UNKNOWN );
			mNowCupIcon_mc.x = 880;
			mNowCupIcon_mc.y = 48;
			Scale( mNowCupIcon_mc, 1.05f );
			mAsset_mc.addChild( mNowCupIcon_mc );
		}
	}
}
