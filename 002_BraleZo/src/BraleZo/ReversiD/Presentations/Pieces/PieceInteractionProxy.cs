/*
 * Keeps a lazily created singleton registry of piece interactions, each wrapped with a backstage
 * flag and an index, and answers lookups by unique id or by index. The typed list properties build
 * a new list from the registry on every read, so each use scans the whole registry again. Pieces
 * add themselves in Awake and remove themselves in OnDestroy. As a mediator colleague, the proxy
 * re-enables every piece when the menu pallet closes. On Destroy it empties the registry and
 * clears the singleton, so the next access builds a new one.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Event;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations.Pieces
{
    /// <summary>
    /// 盤面に出ているPieceInteractionを管理する
    /// </summary>
    public class PieceInteractionProxy : IColleague
    {
        #region singleton

        private static PieceInteractionProxy _instance;

        public static PieceInteractionProxy Instance
        {
            // The first access runs the constructor, which also registers with TouchEventMediator.
            get { return _instance ?? (_instance = new PieceInteractionProxy()); }
        }

        #endregion

        private List<PieceInteractionValueObject> _pieceList;

        private List<PieceInteraction> PieceList
        {
            get
            {
                var list = new List<PieceInteraction>();
                // Each entry is cast with as, so an interaction that is not a PieceInteraction
                // appears as null.
                _pieceList.ForEach(p => list.Add(p.Interaction as PieceInteraction));
                return list;
            }
        }

        private List<PieceOnBoardInteraction> PieceOnBoardList
        {
            get
            {
                var list = new List<PieceOnBoardInteraction>();
                // Entries with BackStage false are board pieces. AddPieceInteraction sets the flag
                // from the exact type, so these casts match.
                _pieceList.ForEach(p => { if (!p.BackStage) list.Add(p.Interaction as PieceOnBoardInteraction); });
                return list;
            }
        }

        private List<PieceOnBackstageInteraction> PieceOnBackstageList
        {
            get
            {
                var list = new List<PieceOnBackstageInteraction>();
                _pieceList.ForEach(p => { if (p.BackStage) list.Add(p.Interaction as PieceOnBackstageInteraction); });
                return list;
            }
        }

        public PieceInteractionProxy()
        {
            TouchEventMediator.Instance.AddColleague(this);
            Reset();
        }

        private void Reset()
        {
            _pieceList = new List<PieceInteractionValueObject>();
        }

        public void AddPieceInteraction(IPieceInteraction piece)
        {
            var type = piece.GetType();
            // Compares exact runtime types, so a subclass of either type is not registered; it
            // only logs an error.
            if (type == typeof (PieceOnBoardInteraction))
            {
                AddPiece(new PieceInteractionValueObject(piece, false), piece);
                return;
            }

            if (type == typeof(PieceOnBackstageInteraction))
            {
                // The index is kept in the value object, but GetInstanceByIndex reads Index from
                // the piece itself.
                AddPiece(new PieceInteractionValueObject(piece, true, (piece as PieceOnBackstageInteraction).Index), piece);
                return;
            }

            Debug.LogError("not exist this type of piece. type: " + type);
        }

        private void AddPiece(PieceInteractionValueObject vo, IPieceInteraction piece)
        {
            _pieceList.Add(vo);
            return;
        }

        public void RemoveAllSelectedCallback()
        {
            PieceList.ForEach(interaction => { interaction.RemoveSelectedCallback(); });
        }

        public void EndGameState()
        {
            // Turns off the gestures on every registered piece; the message carries no GameMaster.
            SetEnabledAllPiece(new PieceMessage(null, false));
        }

        public void DestoryBoardPieceInteraction(GameObject piece)
        {
            if (_pieceList == null)
            {
                return;
            }
            if (PieceOnBoardList.Count == 0)
            {
                return;
            }
			
            // Finds the board piece whose GameObject is the given one. Its id is unregistered from
            // the character detail, then only the component is destroyed, not the GameObject. That
            // destruction runs its OnDestroy, which removes it from this registry.
            PieceOnBoardInteraction target = PieceOnBoardList.FirstOrDefault(p => p.gameObject == piece);
            if (target == null)
            {
                return;
            }
			
			// キャラ詳細の更新用に対象の駒を削除する
            CharaDetailPresentation.UnRegister(target.UqId);
            Object.Destroy(target);
            
        }

        public List<GameObject> HitAreas
        {
            get
            {
                // Returns an empty list when no piece is registered; otherwise the list is sorted
                // by name with string.Compare.
                if (PieceList == null || PieceList.Count == 0)
                {
                    return new List<GameObject>();
                }
                var areas = PieceList.Select(p => p.gameObject).ToList();
                areas.Sort((a, b) => string.Compare(a.name, b.name));
                return areas;
            }
        }

        public PieceInteraction GetInstanceByUqid(string uqid)
        {
            // Searches both board and backstage pieces and returns the first id match, or null.
            return PieceList != null ? PieceList.FirstOrDefault(pi => pi.UqId == uqid) : null;
        }

        public PieceInteraction GetInstanceByIndex(int idx)
        {
            return PieceOnBackstageList != null ? PieceOnBackstageList.FirstOrDefault(pi => pi.Index == idx) : null;
        }

        public void SetEnabledAllPiece(PieceMessage message)
        {
            PieceList.ForEach(p =>p.SetEnabled(message));
        }

        public void DestroyPiece(IPieceInteraction piece)
        {
            var valueObject = _pieceList.FirstOrDefault(vo => vo.Interaction == piece);
            if (valueObject != null)
            {
                _pieceList.Remove(valueObject);
            }
        }

        public bool HasPiece(string uqid)
        {
            // A null or empty id counts as present without checking the list; any other id counts
            // only if a backstage piece holds it.
            return string.IsNullOrEmpty(uqid) || PieceOnBackstageList.Any(p => p.UqId == uqid);
        }

        public PieceOnBackstageInteraction GetPieceInstance(string uqid)
        {
            // Find returns null when no backstage piece holds the id.
            return PieceOnBackstageList.Find(p => p.UqId == uqid);
        }

        public void DeselectPieceAll()
        {
            // Every backstage piece calls UnSelectGameFigure on the same PlayerBS, so the call
            // repeats once per piece.
            PieceOnBackstageList.ForEach(p => p.DeselectPiece());
        }

        #region Message, Collegue

        public bool Receivable
        {
            get { return true; }
        }

        /// <summary>
        /// Sends nothing; the proxy only receives.
        /// </summary>
        public void SendMessage(ITouchMessage message = null)
        {
        }

        public void Receive(ITouchMessage message)
        {
            // Colleague is not checked, so any CloseMenuPallet turns every piece back on and
            // passes along the message's GameMaster.
            if (message.TouchEvent == BattleUIEvent.CloseMenuPallet)
            {
                //　カード選択の復活
                SetEnabledAllPiece(new PieceMessage(message.GameMaster, true));
            }

            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }

        }

        public void DestroyColleague()
        {
            Reset();
            TouchEventMediator.Instance.RemoveColleague(this);
            // Clearing the instance makes the next Instance access build a new proxy, which
            // registers with the mediator again.
            _instance = null;
        }

        #endregion
    }

    /// <summary>
    /// Pairs an interaction with its backstage flag and its index; the index defaults to -1 for
    /// board pieces.
    /// </summary>
    internal class PieceInteractionValueObject
    {
        public IPieceInteraction Interaction { get; private set; }

        public bool BackStage { get; private set; }

        public int Index { get; private set; }

        public PieceInteractionValueObject(IPieceInteraction interaction, bool backstage, int index = -1)
        {
            Interaction = interaction;
            BackStage = backstage;
            Index = index;
        }
    }
}
