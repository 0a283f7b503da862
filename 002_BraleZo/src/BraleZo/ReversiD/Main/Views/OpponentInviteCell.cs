/*
 * Shows a PvP opponent as an invitable cell. It reuses FriendCell's updating through the
 * opponent's AsFriend view, but builds its parts on the OpponentInviteCell clip with a 450-wide
 * comment plus the button, disable and history parts.
 */
using System;
using pumpkin.events;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
	public class OpponentInviteCell : FriendCell
    {
        public ImmutablePvPBattleOpponentModel Opponent {get; private set;}
                
        public static readonly Rect CELL_RECT;

        public OpponentInviteCell(Action<ITableCell> leaderCardSelectedCallback, Action<ITableCell> selectedCallback) 
			: base(leaderCardSelectedCallback, selectedCallback)
        {
        }

        static OpponentInviteCell()
        {
            // Builds a probe cell with null callbacks only to fill CELL_RECT, then destroys it.
            OpponentInviteCell background = new OpponentInviteCell(null, null);
            CELL_RECT = new Rect(0.0f, 0.0f, background.width, background.height);
            background.Destroy();
        }

        public override void Destroy()
        {
            Opponent = null;
            base.Destroy();
        }

        public void Update(ImmutablePvPBattleOpponentModel opponent)
        {
            Opponent = opponent;
            // The second argument is fixed at true here, while OpponentPreviewCell lets callers
            // choose it.
            base.Update(opponent.AsFriend, true);
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "OpponentInviteCell");
        }

        protected override void AddChildren ()
        {
            AddAsset(CreateAsset());
            AddUsernameStatus();
            AddLastPlayTime();
            AddComment(450.0f);
            AddButton();
            AddDisable ();
            AddHistory ();
        }

        /// <summary>
        /// Writes go only to mButton.Enabled. Reads return base.Enabled, which this setter does not
        /// assign.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set { mButton.Enabled = value; }
        }
    }
}
