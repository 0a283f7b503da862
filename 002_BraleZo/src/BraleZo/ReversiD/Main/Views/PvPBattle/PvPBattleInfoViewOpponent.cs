/*
 * Shows one opponent's summary: a preview cell at a fixed offset and, when the win streak is above
 * one, a streak label near the right edge. The asset-less constructor creates its own clip. The
 * other constructor wraps a given clip and forwards cell taps to the leader-card callback.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	public class PvPBattleInfoViewOpponent : AppDisplayObjectContainer
	{
		private ImmutablePvPBattleOpponentModel mOpponent;
        private Action mLeaderCardCallback;
		
		/// <summary>
		/// This constructor leaves the callback null, so cell taps do nothing.
		/// </summary>
		public PvPBattleInfoViewOpponent (ImmutablePvPBattleOpponentModel opponent)
		{
			mOpponent = opponent;
			AddChildren();
			Layout();
		}
        
        public PvPBattleInfoViewOpponent (MovieClip asset, ImmutablePvPBattleOpponentModel opponent, Action leaderCardCallback) : base(asset)
		{
			mOpponent = opponent;
            mLeaderCardCallback = leaderCardCallback;
			AddChildren();
			Layout();
		}
		
        public override void Destroy ()
        {
            base.Destroy();
        }
		
        protected override void Layout()
        {
        	base.Layout();
        }
        
        private void AddChildren()
        {
            // Only the asset-less constructor arrives here without an asset.
            if (mAsset_mc == null)
            {
            	AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"OpponentView"));
            }

            OpponentPreviewCell opponent = new OpponentPreviewCell(delegate (ITableCell sender) {
                if (mLeaderCardCallback != null)
                {
                    mLeaderCardCallback();
                }
            });
            opponent.Update(mOpponent, true);
            mAsset_mc.addChild(opponent);
            opponent.x = 1;
            opponent.y = 70;
            
            AddContinuosWonCount();
        }

        /// <summary>
        /// 連勝数を表示します。
        /// </summary>
        private void AddContinuosWonCount()
        {
            int c = mOpponent.ClassMatchContinuosWonCount;
            // The label is shown for a count of 2 or more; a count of 0 or 1 adds nothing.
            if (1 < c)
            {
                ContinuosWonLabel w = new ContinuosWonLabel(c);
                // Right-aligns the label 30 units in from this view's right edge.
                w.x = this.width - w.width - 30;
                w.y = 13;
                mAsset_mc.addChild(w);
            }
        }
	}
}
