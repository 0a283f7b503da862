/*
 * Attack result grades, the context a battle runs in, and a battle state's calls.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    public enum ATK_Result
    {
        NORMAL,
        GOOD,
        GREAT,
        EXCELLENT,
    }

    public enum BattleContext
    {
        NORMAL,
        AI_SIMULATION,
        PVP_AUTO_BATTLE,
        /// <summary>
        /// DEFAULT shares NORMAL's value 0, so either name may print for it.
        /// </summary>
        DEFAULT = NORMAL,
    }

    public interface IBattleState
    {

        void ChangeState(State stateType);
        void Start();
        void Update();
        void DrawMockGUI();
    }
}
