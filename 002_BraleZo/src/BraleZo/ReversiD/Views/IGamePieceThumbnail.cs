/*
 * Contract for a piece thumbnail view with reset, parenting, two ways to initialise, hide and back
 * animation, texture assignment and destruction.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public interface IGamePieceThumbnail
    {
        /// <summary>
        /// The lowercase name matches Component.gameObject, so a MonoBehaviour implementer
        /// satisfies this member without extra code.
        /// </summary>
        GameObject gameObject { get; }

        bool IsHidden { get; }

        void Reset();

        void SetParent(Transform t);

        void Initialize(string charaId, string charaUqId, int indexInAtlas, bool isPlayersPiece, int battleId);

        void Initialize(string charaId, Tribe tribe);

        void Sync(bool isInit);

        void Hide();

        IEnumerator Back(SubstanceMode mode);

        void SetTexture(Texture2D tex, Tribe tribe);

        void Destroy();
    }
}
