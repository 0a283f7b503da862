/*
 * Shows a PvP opponent read-only on the OpponentPreviewCell clip, reusing FriendCell's update
 * through AsFriend. It builds the username, last play time, a comment as wide as the cell and a
 * battle history, but no button. UpdateBattleHistory lets callers fill in won and total battle
 * counts separately from Update.
 */
using System;
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
	public class OpponentPreviewCell : FriendCell
    {
        public ImmutablePvPBattleOpponentModel Opponent {get; private set;}

        public static readonly Rect CELL_RECT;

        public OpponentPreviewCell() 
        {
        }

        public OpponentPreviewCell(Action<ITableCell> leaderCardCallback) 
        {
            // Sets the inherited leader card callback after the parameterless base constructor has
            // run.
            mLeaderCardCallback = leaderCardCallback;
        }
       
        static OpponentPreviewCell()
        {
            // This instance is built only to measure CELL_RECT.
            OpponentPreviewCell background = new OpponentPreviewCell();
            CELL_RECT = new Rect(0.0f, 0.0f, background.width, background.height);
            background.Destroy();
        }

        public override void Destroy ()
        {
            Opponent = null;
            base.Destroy ();
        }
        
        public void Update(ImmutablePvPBattleOpponentModel opponent, bool isLastHighestClassId = true)
        {
            Opponent = opponent;
            base.Update(opponent.AsFriend, isLastHighestClassId);
        }

        public void UpdateBattleHistory(int wonCount, int battleCount)
        {
            mHistory_mc.Update(wonCount, battleCount);
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "OpponentPreviewCell");
        }

        protected override void AddChildren ()
        {
            AddAsset(CreateAsset());
            AddUsernameStatus();
            AddLastPlayTime();
            // The comment width is the cell width at this point, after the asset and the earlier
            // parts have been added.
            AddComment(width);
            AddHistory();
        }
    }
}
