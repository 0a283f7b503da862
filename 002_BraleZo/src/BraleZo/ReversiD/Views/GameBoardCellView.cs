/*
 * Presents one board square. It places its piece, chara, skill particles, clock and highlight as
 * child objects, and shows a tribe or special-cell marker plus an owner marker. Initialize first
 * calls Reset and then applies tribe, special type and owner through their setters. Each setter
 * destroys the old marker before creating a new one through GameBoardFactory. Tribe and special
 * type exclude each other, since each setter clears the other's field and display. Cells are
 * recycled through BattleObjectPool.CellPool, so Reset puts every child reference back to a
 * neutral state before reuse.
 */
using System;
using BraleZo.ReversiD.Presentations;
using Object = UnityEngine.Object;

namespace BraleZo.ReversiD.Views
{
    using UnityEngine;
    using Common;

    public class GameBoardCellView : MonoBehaviour, IResetable
    {
        private GamePiece piece;
        private GameChara chara;
        private GameObject particle_primary;
        private GameObject particle_secondary;
        private GameObject select;
        /// <summary>
        /// Records which highlight kind the select object shows, so Highlight can skip a repeat of
        /// the same kind; RemoveHighlight resets it to UNKNOWN.
        /// </summary>
        private CellHighlight currentHighlight;
        /// <summary>
        /// Tribe and special type are never both set, because each setter clears the other and
        /// RemoveTribeAndSpecialCellType clears both.
        /// </summary>
        private Tribe _tribe = Tribe.UNKNOWN;
        private SpecialCellType _specialCellType = SpecialCellType.UNKNOWN;
        /// <summary>
        /// Region.BOTH means neutral: no owner marker is shown and cell effects use the Neutral
        /// variants.
        /// </summary>
        private Region _specialCellOwner;
        private GameObject tribeDisplay;
        private GameObject specialDisplay;
        private GameObject ownerDisplay;
        
        public int Col { get; set; }
        public int Row { get; set; }
        public bool IsCorner { get; private set; }
        
        /// <summary>
        /// Detaches the piece before the cell goes away, so Unity does not destroy the piece along
        /// with its parent; the chara goes back to its pool, and particles, highlight, markers and
        /// clock are destroyed.
        /// </summary>
        void OnDestroy()
        {
            this.RemoveHighlight();
            this.RemoveCharaAndSkillParticles();
            if (this.piece != null)
            {
                this.piece.transform.parent = null;
            }
            this.piece = null;
            Destroy(gameObject);
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this.DestroyClockView();
        }

        /// <summary>
        /// Brings a pooled cell back to a blank, inactive state. Chara and particles are released
        /// before their fields are nulled, because RemoveCharaAndSkillParticles needs those
        /// references. Owner becomes BOTH, which creates no marker. The piece reference is dropped
        /// without reparenting, so the piece object is not moved here.
        /// </summary>
        public void Reset()
        {
            this.RemoveCharaAndSkillParticles();
            gameObject.SetActive(false);
            // Going through the setters destroys the current markers as well as clearing the
            // values.
            this.Tribe = Tribe.UNKNOWN;
            this.SpecialCellType = SpecialCellType.UNKNOWN;
            this.SpecialCellOwner = Region.BOTH;
            this.IsCorner = false;
            this.piece = null;
            this.chara = null;
            this.particle_primary = null;
            this.particle_secondary = null;
            DestroyTribeDisplay();
            DestroySpecialDisplay();
            DestroyOwnerDisplay();
            DestroyClockView();
            this.RemoveHighlight();
        }

        private void DestroyTribeDisplay()
        {
            GameObject.Destroy(this.tribeDisplay);
            this.tribeDisplay = null;
        }

        private void DestroySpecialDisplay()
        {
            GameObject.Destroy(this.specialDisplay);
            this.specialDisplay = null;
        }

        private void DestroyOwnerDisplay()
        {
            GameObject.Destroy(this.ownerDisplay);
            this.ownerDisplay = null;
        }
        
        /// <summary>
        /// Starts from Reset, so nothing from a previous use survives, then applies only values
        /// that are not UNKNOWN. Because the SpecialCellType setter clears the tribe, passing both
        /// keeps only the special type: tribe GOD with special HEAL ends as HEAL with tribe
        /// UNKNOWN. An UNKNOWN owner leaves the BOTH set by Reset.
        /// </summary>
        public void Initialize(Tribe tribe, string name, SpecialCellType special, Region owner, bool isCorner)
        {
            this.Reset();
            // Appends the coordinate label to the existing object name rather than replacing it;
            // Reset does not restore the name.
            gameObject.name = gameObject.name + name;
            if (tribe != Tribe.UNKNOWN)
            {
                this.Tribe = tribe;
            }
            if (special != SpecialCellType.UNKNOWN)
            {
                this.SpecialCellType = special;
            }
            if (owner != Region.UNKNOWN)
            {
                this.SpecialCellOwner = owner;
            }
            this.IsCorner = isCorner;
            gameObject.SetActive(true);
        }

        public void ReturnToPool()
        {
            // Hands the cell back to the shared cell pool instead of destroying it.
            BattleObjectPool.CellPool.Return(this);
        }
        
        public override string ToString()
        {
            // Example: an empty cell at col 2, row 5 gives "GameBoardCellView[empty]2,5"; with a
            // piece, the piece's Region name takes the place of empty.
            return string.Format("GameBoardCellView[{0}]{1},{2}",
                                 this.HasPiece ? Piece.Region.ToString() : "empty",
                                 Col,
                                 Row);
        }

        public GamePiece Piece
        {
            get
            {
                return this.piece;
            }
            
            // A null value is ignored, so the piece can't be cleared through this setter; Reset
            // and OnDestroy clear the field directly. Placing a second piece throws. The piece is
            // parented to the cell and lifted to GamePiece.PositionY with no local rotation.
            set
            {
                if (value == null) return;
                if (this.piece != null)
                {
                    throw new Exception("already put piece on this cell.");
                }
                this.piece = value;
                this.piece.transform.parent = transform;
                this.piece.transform.localPosition = new Vector3(0, GamePiece.PositionY, 0);
                this.piece.transform.localRotation = Quaternion.identity;
            }
        }

        public bool HasPiece
        {
            get
            {
                return this.piece != null;
            }
        }

        internal GameChara Chara
        {
            get
            {
                return this.chara;
            }
            // Parents the chara at piece height, tilted 60 degrees about X and at unit scale. A
            // chara already here is replaced without being returned to its pool.
            set
            {
                this.chara = value;
                this.chara.transform.parent = this.transform;
                this.chara.transform.localPosition = new Vector3(0, GamePiece.PositionY, 0);
                this.chara.transform.localRotation = Quaternion.Euler(new Vector3(60, 0, 0));
                this.chara.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Returns the chara to CharaPool only when that pool exists; otherwise the reference is
        /// just dropped. Each particle object loses its ParticleSystem along with the object
        /// itself, and the clock view is destroyed too. The piece and markers are left in place.
        /// </summary>
        public void RemoveCharaAndSkillParticles()
        {
            if (this.chara != null && BattleObjectPool.CharaPool != null)
            {
                BattleObjectPool.CharaPool.Return(this.chara);
            }
            this.chara = null;
            if (this.particle_primary != null)
            {
                Destroy(this.particle_primary.GetComponent<ParticleSystem>());
                Destroy(this.particle_primary);
            }
            this.particle_primary = null;
            if (this.particle_secondary != null)
            {
                Destroy(this.particle_secondary.GetComponent<ParticleSystem>());
                Destroy(this.particle_secondary);
            }
            this.particle_secondary = null;

            DestroyClockView();
        }

        internal GameObject Particle_Primary
        {
            get
            {
                return this.particle_primary;
            }
            
            set
            {
                // Unlike the chara, particles sit at the cell origin with identity rotation and
                // unit scale.
                this.particle_primary = value;
                this.particle_primary.transform.parent = transform;
                this.particle_primary.transform.localScale = new Vector3(1,1,1);
                this.particle_primary.transform.localPosition = Vector3.zero;
                this.particle_primary.transform.localRotation = Quaternion.identity;
            }
        }

        internal GameObject Particle_Secondary
        {
            get
            {
                return this.particle_secondary;
            }
            
            set
            {
                // Same placement as the primary particle.
                this.particle_secondary = value;
                this.particle_secondary.transform.parent = transform;
                this.particle_secondary.transform.localScale = new Vector3(1,1,1);
                this.particle_secondary.transform.localPosition = Vector3.zero;
                this.particle_secondary.transform.localRotation = Quaternion.identity;
            }
        }
        
        /// <summary>
        /// The countdown shown on this cell's piece; at most one exists per cell.
        /// </summary>
        private ClockView clockView;
        /// <summary>
        /// Needs a piece, since the clock is created on the piece's object. With no piece, or with
        /// a clock already present, it logs and returns without creating one.
        /// </summary>
        public void AddClockView(int turn, SkillType skillType)
        {
            if (this.Piece == null)
            {
                UnityEngine.Debug.LogError(String.Format("clockViewの生成に失敗\ncellview[{0},{1}]にPieceがない", Col, Row));
                return;
            }
            if (clockView != null)
            {
                UnityEngine.Debug.LogWarning(String.Format("重複したClockViewの生成: {0}", skillType));
                return;
            }
            clockView = ClockView.Create(Piece.gameObject,
                                         turn,
                                         skillType);
        }
        /// <summary>
        /// Must follow AddClockView; with no clock it only logs an error.
        /// </summary>
        public void CountDownClockView()
        {
            if (clockView == null)
            {
                UnityEngine.Debug.LogError(String.Format("clockViewがない\n[{0},{1}]", Col, Row));
                return;
            }
            clockView.CountDown();
        }

        /// <summary>
        /// Can be called when no clock exists; the field is cleared either way.
        /// </summary>
        public void DestroyClockView()
        {
            if (this.clockView != null)
            {
                this.clockView.Destroy();
            }
            this.clockView = null;
        }

        /// <summary>
        /// Destroys any highlight object and resets currentHighlight, so the next Highlight call
        /// with a mapped kind creates a fresh one.
        /// </summary>
        public virtual void RemoveHighlight()
        {
            if (this.select != null)
            {
                GameObject.Destroy(this.select);
            }

            this.select = null;
            this.currentHighlight = CellHighlight.UNKNOWN;
        }
        
        /// <summary>
        /// Maps the highlight kind to a prefab. Kinds not in the switch, such as UNKNOWN, return
        /// early and leave any current highlight untouched. A different kind replaces the current
        /// highlight, while the same kind is ignored as long as one is shown.
        /// </summary>
        public virtual void Highlight(CellHighlight cellHighlight)
        {
            BattleEmbededResource id = BattleEmbededResource.NONE;

            switch (cellHighlight)
            {
                case CellHighlight.FLAT:
                    id = BattleEmbededResource.puttableCell_slight;
                    break;
                case CellHighlight.BLINK_BLUE:
                    id = BattleEmbededResource.puttableCell;
                    break;
                case CellHighlight.BLINK_ORANGE:
                    id = BattleEmbededResource.puttableCell_skill;
                    break;
                case CellHighlight.BLINK_RED:
                    id = BattleEmbededResource.puttableCell_combo;
                    break;
            }

            if (id == BattleEmbededResource.NONE)
            {
                return;
            }

            if (this.select != null && this.currentHighlight == cellHighlight)
            {
                // 3回ハイライトする処理がある関係上、同じ場合は無視する
                return;
            }

            // 一回削除
            RemoveHighlight();

            // This must come after RemoveHighlight, which resets currentHighlight to UNKNOWN.
            this.currentHighlight = cellHighlight;

            // 流し込んでいく
            this.select = ResourceLoader.Instantiate<GameObject>(id);
            this.select.transform.parent = this.transform;
            this.select.transform.localPosition = new Vector3(0, 1.02f, 0);
            this.select.transform.localRotation = Quaternion.identity;
        }
        
        public Tribe Tribe
        {
            get
            {
                return this._tribe;
            }
            set
            {
                // Clears both markers and the special type before storing the tribe, keeping the
                // two exclusive. UNKNOWN leaves the cell unmarked; any other tribe gets a factory
                // marker at the cell origin.
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();
                this._tribe = value;
                this._specialCellType = SpecialCellType.UNKNOWN;

                if (this._tribe == Tribe.UNKNOWN)
                {
                    return;
                }
                this.tribeDisplay = GameBoardFactory.CreateCellViewTribe(this._tribe);
                this.tribeDisplay.transform.parent = this.transform;
                this.tribeDisplay.transform.localPosition = Vector3.zero;
                this.tribeDisplay.transform.localRotation = Quaternion.identity;
                this.tribeDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }


        public SpecialCellType SpecialCellType
        {
            get
            {
                return this._specialCellType;
            }
            set
            {
                // Mirrors the Tribe setter: storing a special type clears the tribe and both
                // markers.
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();
                this._specialCellType = value;
                this._tribe = Tribe.UNKNOWN;
                if (this._specialCellType == SpecialCellType.UNKNOWN)
                {
                    return;
                }
                this.specialDisplay = GameBoardFactory.CreateCellViewSpecial(this._specialCellType);
                this.specialDisplay.transform.parent = this.transform;
                this.specialDisplay.transform.localPosition = Vector3.zero;
                this.specialDisplay.transform.localRotation = Quaternion.identity;
                this.specialDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }

        public Region SpecialCellOwner
        {
            get
            {
                return this._specialCellOwner;
            }
            set
            {
                // Replaces only the owner marker; BOTH shows none, and any other region gets a
                // marker from CreateCellViewOwner.
                this.DestroyOwnerDisplay();
                this._specialCellOwner = value;
                if (this._specialCellOwner == Region.BOTH)
                {
                    return;
                }
                this.ownerDisplay = GameBoardFactory.CreateCellViewOwner(this._specialCellOwner);
                this.ownerDisplay.transform.parent = this.transform;
                this.ownerDisplay.transform.localPosition = Vector3.zero;
                this.ownerDisplay.transform.localRotation = Quaternion.identity;
                this.ownerDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }

        /// <summary>
        /// Writes the fields directly instead of using the setters, so no replacement markers are
        /// created and the cell ends neutral and unmarked.
        /// </summary>
        public void RemoveTribeAndSpecialCellType()
        {
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this._tribe = Tribe.UNKNOWN;
            this._specialCellType = SpecialCellType.UNKNOWN;
            this._specialCellOwner = Region.BOTH;
        }

        /// <summary>
        /// Chooses the effect from the cell's own state. A tribe takes precedence, then a special
        /// type, and a cell with neither plays the empty effect whatever its owner.
        /// </summary>
        public void ShowCellModifyEffect()
        {
            if (this._tribe != Tribe.UNKNOWN)
            {
                ShowCellModifyEffect(this._tribe, this._specialCellOwner);
            }
            else if (this._specialCellType != SpecialCellType.UNKNOWN)
            {
                this.ShowCellModifyEffect(this._specialCellType, this._specialCellOwner);
            }
            else
            {
                this._ShowCellModifyEffect(BattleEmbededResource.Cell_Modify_EMPTY);
            }
        }

        /// <summary>
        /// An UNKNOWN tribe or an UNKNOWN owner skips the effect. BOTH picks a Neutral variant and
        /// any other owner picks an OWNER variant. For example, DEMON with BLACK plays
        /// Cell_Modify_DEMON_OWNER, while a tribe such as ALL falls back to the EMPTY pair.
        /// </summary>
        public void ShowCellModifyEffect(Tribe tribe, Region owner)
        {
            if (tribe == Tribe.UNKNOWN)
            {
                return;
            }
            if (owner == Region.UNKNOWN)
            {
                return;
            }
            BattleEmbededResource id = owner == Region.BOTH
                ? (tribe == Tribe.GOD
                    ? BattleEmbededResource.Cell_Modify_GOD_Neutral
                    : (tribe == Tribe.DEMON
                        ? BattleEmbededResource.Cell_Modify_DEMON_Neutral
                        : (tribe == Tribe.DRAGON
                            ? BattleEmbededResource.Cell_Modify_DRAGON_Neutral
                            : BattleEmbededResource.Cell_Modify_EMPTY)))
                : (tribe == Tribe.GOD
                    ? BattleEmbededResource.Cell_Modify_GOD_OWNER
                    : (tribe == Tribe.DEMON
                        ? BattleEmbededResource.Cell_Modify_DEMON_OWNER
                        : (tribe == Tribe.DRAGON
                            ? BattleEmbededResource.Cell_Modify_DRAGON_OWNER
                            : BattleEmbededResource.Cell_Modify_EMPTY_OWNER)));
            _ShowCellModifyEffect(id);
        }

        /// <summary>
        /// QUESTION ignores the owner. HEAL picks a heal effect and every other special type, DMG_A
        /// and DMG_B alike, picks a damage effect: the Neutral variant for BOTH, otherwise the
        /// OWNER variant.
        /// </summary>
        public void ShowCellModifyEffect(SpecialCellType special, Region owner)
        {
            if (special == SpecialCellType.UNKNOWN)
            {
                return;
            }
            if (owner == Region.UNKNOWN)
            {
                return;
            }
            BattleEmbededResource id = special == SpecialCellType.QUESTION
                ? BattleEmbededResource.Cell_Modify_QUESTION
                : (owner == Region.BOTH
                    ? (special == SpecialCellType.HEAL
                        ? BattleEmbededResource.Cell_Modify_HEAL_Neutral
                        : BattleEmbededResource.Cell_Modify_DAMAGE_Neutral)
                    : (special == SpecialCellType.HEAL
                        ? BattleEmbededResource.Cell_Modify_HEAL_OWNER
                        : BattleEmbededResource.Cell_Modify_DAMAGE_OWNER));
            _ShowCellModifyEffect(id);
        }

        /// <summary>
        /// Spawns a one-shot effect at the cell origin; the cell does not track it, and it is
        /// destroyed one second later.
        /// </summary>
        private void _ShowCellModifyEffect(BattleEmbededResource assetId)
        {
            GameObject effect = ResourceLoader.Instantiate<GameObject>(assetId);
            effect.transform.parent = this.transform;
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            GameObject.Destroy(effect, 1f);
        }
    }
}
