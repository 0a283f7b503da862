/*
 * Contract for a back-stage piece view. It is identified by character id, card unique id and
 * primary skill unique id, and it can be locked and prevented through ICanPrevent. Selection,
 * thumbnail building, showing, and win or lose animations return IEnumerator so they can run as
 * coroutines. Aura display is shown and hidden synchronously.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public interface IBackStagePiece : ICanPrevent
    {
        string CharaID { get; }

        string CardUqId { get; }

        string SkillUqId_Primary { get; }

        Tribe Tribe { get; }


        IEnumerator Select();

        IEnumerator UnSelect();

        IEnumerator BuildTumbnail();

        IEnumerator Show(float delay, bool reqPopupAnim, bool withSE);

        void ShowAura();

        void HideAura();

        IEnumerator Win();

        IEnumerator Lose();

        void AddAuraNameDisplay(SkillNameDisplay disp);

        void Destroy();
    }
}
