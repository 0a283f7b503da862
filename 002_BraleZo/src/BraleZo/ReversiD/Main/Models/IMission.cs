/*
 * A mission with a type, group, reward, time window, counts and status, plus checks on whether it
 * is in session and active in a group.
 */
using System;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IMission
    {
        MissionType Type { get; }
        MissionGroup Group { get; }
        int Id { get; }
        string Link { get; }
        double FromTime { get; }
        double ToTime { get; }
        ImmutableRewardModel Reward { get; }
        /// <summary>HowMany</summary>
        int ClearCount { get; }
        /// <summary>NumberOf</summary>
        int Count { get; }
        MissionStatus Status { get; }
        string Description { get; }
        bool IsCompleteMission { get; }
        bool IsNew { get; }

        /// <summary>
        /// Takes the current time as a double, like FromTime and ToTime.
        /// </summary>
        bool IsInSession(double now);
        bool IsActive(MissionGroup groupe);
    }
}
