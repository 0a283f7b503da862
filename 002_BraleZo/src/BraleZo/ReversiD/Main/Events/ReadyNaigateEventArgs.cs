/*
 * Event argument types raised by the PvP ready navigation. The close, cancel-search, cancel-invite
 * and failure events each carry the PvPReadyType the screen was in. Only the failure event adds a
 * PvPFailureReason, so the other three are told apart by their class alone.
 */
using System;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
namespace BraleZo.ReversiD.Main.Events
{
    public class PvPReadyNavigationCloseEventArgs : EventArgs
    {
        public PvPReadyNavigationCloseEventArgs(PvPReadyType type)
        {
            Type = type;
        }
        
        /// <summary>
        /// The setter is public, so a handler can change the type after construction, and later
        /// handlers see the changed value.
        /// </summary>
        public PvPReadyType Type { get; set; }
    }
    
    public class PvPReadyNavigationCancelSearchEventArgs : EventArgs
    {
        public PvPReadyNavigationCancelSearchEventArgs(PvPReadyType type)
        {
            Type = type;
        }
        
        public PvPReadyType Type { get; set; }
    }
    
    public class PvPReadyNavigationCancelInviteEventArgs : EventArgs
    {
        public PvPReadyNavigationCancelInviteEventArgs(PvPReadyType type)
        {
            Type = type;
        }
        
        public PvPReadyType Type { get; set; }
    }
    
    public class PvPReadyNavigationFailureEventArgs : EventArgs
    {
        public PvPReadyNavigationFailureEventArgs(PvPReadyType type, PvPFailureReason reason)
        {
            Type = type;
            Reason = reason;
        }
        
        public PvPReadyType Type { get; set; }
        
        public PvPFailureReason Reason { get; set; }
    }
}
