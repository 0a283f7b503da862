/*
 * A MonoBehaviour for one board square that parents and positions the visual objects placed on it:
 * the piece, the character, two particle effects, a highlight, a countdown clock and the tribe,
 * special-type and owner markers. Cells are pooled. Initialize calls Reset, which hides the
 * object, tears down the character, particles, markers, clock and highlight, and drops the piece
 * reference. Initialize then applies the new attributes and reactivates the cell, and ReturnToPool
 * hands it back to the cell pool. Tribe and SpecialCellType exclude each other, since each setter
 * clears the other, while the owner marker is kept apart. A clock view can only be created while a
 * piece is present, and it is destroyed together with the character and particles.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Views
{
    public class GameBoardCellView : MonoBehaviour, IResetable
    {
        /// <summary>
        /// Set only through the Piece setter, which refuses a second piece; only Reset and
        /// OnDestroy clear it again.
        /// </summary>
        private GamePiece piece;
        private GameChara chara;

        // プライマリ属性エフェクト
        private GameObject particle_primary;
        // セカンダリ属性エフェクト
        private GameObject particle_secondary;

        /// <summary>
        /// Highlight object currently shown on the cell, or null; currentHighlight records which
        /// CellHighlight built it so Highlight can skip rebuilding the same one.
        /// </summary>
        private GameObject select;
        private CellHighlight currentHighlight = CellHighlight.UNKNOWN;

        [SerializeField]
        private Tribe _tribe = Tribe.UNKNOWN;
        [SerializeField]
        private SpecialCellType _specialCellType = SpecialCellType.UNKNOWN;
        [SerializeField]
        private Region _specialCellOwner = Region.BOTH; // 特殊マスなら所有者BOTHはありえない。所有者が居ないマスは特殊マスでない

        private GameObject tribeDisplay;
        private GameObject specialDisplay;
        private GameObject ownerDisplay;
                
        /// <summary>
        /// At most one clock view per cell; AddClockView refuses to create a second while this is
        /// set.
        /// </summary>
        private IClockView clockView;


        /// <summary>
        /// The piece is detached before teardown so it is not destroyed along with this cell's
        /// hierarchy; the character, particles, highlight, markers and clock are removed around it.
        /// </summary>
        private void OnDestroy()
        {
            RemoveHighlight();
            RemoveCharaAndSkillParticles();
            if (piece != null)
            {
                piece.transform.parent = null;
            }
            piece = null;
            GameObject.Destroy(this.gameObject);
            DestroyTribeDisplay();
            DestroySpecialDisplay();
            DestroyOwnerDisplay();
            DestroyClockView();
        }

        /// <summary>
        /// プールから取り出される前に呼び出されます。
        /// このメソッドは
        /// コンストラクタでは設定できなかったpublic/private field
        /// コンポーネントアタッチ以外の初期化
        /// </summary>
        public void Reset()
        {
            // The character goes back to its pool and the particles and clock are destroyed before
            // the fields below are cleared.
            RemoveCharaAndSkillParticles();
            // Pooled cells stay hidden until Initialize reactivates them.
            this.gameObject.SetActive(false);
            // These assignments go through the property setters, so they also destroy the tribe,
            // special and owner markers; UNKNOWN and BOTH mean no new marker is created.
            this.Tribe = Tribe.UNKNOWN;
            this.SpecialCellType = SpecialCellType.UNKNOWN;
            this.SpecialCellOwner = Region.BOTH;
            this.IsCorner = false;
            // Only the reference is dropped; the piece object is neither destroyed nor detached
            // here.
            this.piece = null;
            this.chara = null;
            this.particle_primary = null;
            this.particle_secondary = null;
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this.DestroyClockView();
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
        /// Arguments equal to UNKNOWN or BOTH are skipped and keep the values Reset left. Because
        /// the SpecialCellType setter clears the tribe, passing both keeps only the special type:
        /// for example GOD with HEAL ends with Tribe UNKNOWN and SpecialCellType HEAL, showing only
        /// the HEAL marker.
        /// </summary>
        public void Initialize(Tribe tribe, string name, SpecialCellType special, Region owner, bool isCorner)
        {
            this.Reset();
            this.gameObject.name += name;
            
            if (tribe != Tribe.UNKNOWN)
            {
                this.Tribe = tribe;
            }
            if (special != SpecialCellType.UNKNOWN)
            {
                this.SpecialCellType = special;
            }
            if (owner != Region.BOTH)
            {
                this.SpecialCellOwner = owner;
            }
            this.IsCorner = isCorner;

            // Activated last, after all markers have been attached.
            this.gameObject.SetActive(true);
        }

        public void ReturnToPool()
        {
            // Gives this cell back to the same shared cell pool that GameBoardView.InitializeCell
            // draws from.
            BraleZo.ReversiD.Battles.Presentations.BattleObjectPool.CellPool.Return(this);
        }

        public override string ToString() // Debug usage
        {
            // Example: an empty cell at column 2, row 5 gives "GameBoardCellView[empty]2,5"; with
            // a piece the brackets hold the piece's Region instead.
            return string.Format("GameBoardCellView[{0}]{1},{2}", (HasPiece ? Piece.Region.ToString() : "empty"), Col, Row);
        }

        /// <summary>
        /// Written by the GameBoardView indexer when the cell is placed on the board.
        /// </summary>
        public int Col { get; set; }
        public int Row { get; set; }

        public bool IsCorner { get; private set; }

        /// <summary>
        /// Null assignments are ignored, and assigning onto an occupied cell throws, so a piece can
        /// only land on an empty cell. The piece is reparented to the cell at height
        /// GamePiece.PositionY with no rotation.
        /// </summary>
        public GamePiece Piece { get {
                return this.piece;
            }
            set {
                if (value == null)
                {
                    return;
                }
                if (this.piece != null)
                {
                    throw new System.Exception("already put piece on this cell.");
                }
                this.piece = value;
                piece.transform.parent = this.transform;
                piece.transform.localPosition = new Vector3(0f, GamePiece.PositionY, 0f);
                piece.transform.localRotation = Quaternion.identity;
            }
        }

        public bool HasPiece
        {
            get
            {
                return this.piece != null;
            }
        }

        /// <summary>
        /// The setter expects a non-null character because it reparents it at once. The character
        /// is placed at the piece height, tilted 60 degrees about X and set to unit scale.
        /// </summary>
        internal GameChara Chara
        {
            get
            {
                return this.chara;
            }
            set
            {
                this.chara = value;
                this.chara.transform.parent = this.transform;
                this.chara.transform.localPosition = new Vector3(0f, GamePiece.PositionY, 0f);
                this.chara.transform.localRotation = Quaternion.Euler(new Vector3(60f, 0f, 0f));
                this.chara.transform.localScale = Vector3.one;
            }
        }
        /// <summary>
        /// Works on an empty cell, since each part is checked for null. The character returns to
        /// the character pool only when that pool exists; otherwise the reference is simply
        /// dropped. The clock view is torn down as well.
        /// </summary>
        public void RemoveCharaAndSkillParticles()
        {
            if (this.chara != null)
            {
                if (BattleObjectPool.CharaPool != null)
                {
                    BattleObjectPool.CharaPool.Return(this.chara);
                }
            }
            this.chara = null;
            if (this.particle_primary != null)
            {
                // The ParticleSystem component is destroyed explicitly before its GameObject.
                GameObject.Destroy(this.particle_primary.GetComponent<ParticleSystem>());
                GameObject.Destroy(this.particle_primary);
            }
            this.particle_primary = null;
            if (this.particle_secondary != null)
            {
                GameObject.Destroy(this.particle_secondary.GetComponent<ParticleSystem>());
                GameObject.Destroy(this.particle_secondary);
            }
            this.particle_secondary = null;
            this.DestroyClockView();
        }

        /// <summary>
        /// The setter reparents the effect to the cell origin with unit scale and no rotation, so a
        /// null value fails on the transform access.
        /// </summary>
        internal GameObject Particle_Primary
        {
            get
            {
                return this.particle_primary;
            }
            set
            {
                this.particle_primary = value;
                particle_primary.transform.parent = this.transform;
                particle_primary.transform.localScale = new Vector3(1f,1f,1f);
                particle_primary.transform.localPosition = Vector3.zero;
                particle_primary.transform.localRotation = Quaternion.identity;
            }
        }
        /// <summary>
        /// Same placement as Particle_Primary, for the second effect.
        /// </summary>
        internal GameObject Particle_Secondary
        {
            get
            {
                return this.particle_secondary;
            }
            set
            {
                this.particle_secondary = value;
                particle_secondary.transform.parent = this.transform;
                particle_secondary.transform.localScale = new Vector3(1f, 1f, 1f);
                particle_secondary.transform.localPosition = Vector3.zero;
                particle_secondary.transform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Creation is refused with a log message when the type is UNKNOWN, when the cell holds no
        /// piece, or when a clock already exists. The clock is attached to the piece's GameObject,
        /// not to the cell. LIFETIME uses only turn and skillType, while CLOCK_BOMB also takes the
        /// protection and penetration types.
        /// </summary>
        public void AddClockView(ClockViewType clockType, int turn, SkillType skillType, ProtectionType protectionType,
            PenetrateType penetrateType)
        {
            if (clockType == ClockViewType.UNKNOWN)
            {
                Debug.LogError("invalid clock type.");
                return;
            }
            if (this.Piece == null)
            {
                Debug.LogError(string.Format("clockViewの生成に失敗\ncellview[{0},{1}]にPieceがない", this.Col, this.Row));
                return;
            }
            if (clockView != null)
            {
                Debug.LogWarning(string.Format("重複したClockViewの生成: {0}", skillType));
                return;
            }
            switch (clockType)
            {
                case ClockViewType.LIFETIME:
                    this.clockView = ClockView.Create(this.Piece.gameObject, turn, skillType);
                    break;
                case ClockViewType.CLOCK_BOMB:
                    this.clockView = ClockBombView.Create(this.Piece.gameObject, turn, skillType, protectionType, penetrateType);
                    break;
                default:
                    this.clockView = null;
                    break;
            }
        }
        /// <summary>
        /// This method, FireClockView and StartBlinkClockView all rely on an earlier successful
        /// AddClockView and only log an error when none exists.
        /// </summary>
        public void CountDownClockView()
        {
            if (this.clockView == null)
            {
                Debug.LogError(string.Format("clockViewがない\n[{0},{1}]", this.Col, this.Row));
                return;
            }
            this.clockView.CountDown();
        }

        /// <summary>
        /// Returns Routine2.Empty() rather than null when there is no clock, so a caller can yield
        /// on the result without a null check.
        /// </summary>
        public IEnumerator FireClockView()
        {
            if (this.clockView == null)
            {
                Debug.LogError(string.Format("clockViewがない\n[{0},{1}]", this.Col, this.Row));
                return Routine2.Empty();
            }
            return clockView.Fire();
        }

        public void StartBlinkClockView()
        {
            if (this.clockView == null)
            {
                Debug.LogError(string.Format("clockViewがない\n[{0},{1}]", this.Col, this.Row));
                return;
            }
            clockView.StartBlink();
        }

        /// <summary>
        /// Clears the field even when no clock exists, so repeated calls do nothing extra.
        /// </summary>
        public void DestroyClockView()
        {
            if (clockView != null)
            {
                clockView.Destroy();
            }
            clockView = null;
        }

        /// <summary>
        /// ハイライトを削除する。
        /// </summary>
        public virtual void RemoveHighlight()
        {
            // Resetting currentHighlight to UNKNOWN makes the next valid Highlight call rebuild
            // the object.
            if (this.select != null)
            {
                GameObject.Destroy(this.select);
            }
            this.select = null;
            this.currentHighlight = CellHighlight.UNKNOWN;
        }

        /// <summary>
        /// ハイライトする。
        /// </summary>
        /// <param name="cellHighlight"></param>
        public virtual void Highlight(CellHighlight cellHighlight)
        {
            // Only the four listed kinds map to a resource. Any other value, such as UNKNOWN,
            // returns below without touching an existing highlight.
            BattleEmbededResource cellResouceId = BattleEmbededResource.NONE;
            switch (cellHighlight)
            {
                case CellHighlight.FLAT:
                    cellResouceId = BattleEmbededResource.puttableCell_slight;
                    break;
                case CellHighlight.BLINK_BLUE:
                    cellResouceId = BattleEmbededResource.puttableCell;
                    break;
                case CellHighlight.BLINK_ORANGE:
                    cellResouceId = BattleEmbededResource.puttableCell_skill;
                    break;
                case CellHighlight.BLINK_RED:
                    cellResouceId = BattleEmbededResource.puttableCell_combo;
                    break;
                default:
                    break;
            }
            if (cellResouceId == BattleEmbededResource.NONE)
            {
                return;
            }
            if (this.select != null && currentHighlight == cellHighlight)
            {
                // 以降で変更する処理が不要だったら何しない
                return;
            }
            // The type is stored after RemoveHighlight, which resets it to UNKNOWN.
            RemoveHighlight();
            this.currentHighlight = cellHighlight;

            // The new highlight is placed 1.02 units above the cell origin with no rotation.
            select = BattleEmbededResourceLoader.Instantiate<GameObject>(cellResouceId);
            select.transform.parent = this.transform;
            select.transform.localPosition = new Vector3(0f, 1.02f, 0f);
            select.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Simulate with restart set rewinds the particle system and its children and fast-forwards
        /// them 1.2 seconds, and Pause freezes that frame, so every paused highlight shows the same
        /// fixed state. Highlights with no ParticleSystem on their root object are left as they
        /// are.
        /// </summary>
        public void PauseHighlight()
        {
            if (select == null)
            {
                return;
            }
            var ps = select.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                return;
            }
            ps.Simulate(1.2f, true, true);
            ps.Pause();
        }

        /// <summary>
        /// Playback continues from the paused frame; nothing happens when there is no highlight or
        /// no particle system.
        /// </summary>
        public void ResumeHighlight()
        {
            if (select == null)
            {
                return;
            }
            var ps = select.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                return;
            }
            ps.Play();
        }

        /// <summary>
        /// Both markers are destroyed first, and setting a tribe clears the special type, so at
        /// most one of the two markers exists. UNKNOWN leaves the cell with neither marker, and the
        /// owner marker is not touched.
        /// </summary>
        public Tribe Tribe
        {
            get
            {
                return this._tribe;
            }
            set
            {
                // プロバイデッドマスは消えない
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();

                this._tribe = value;
                this._specialCellType = SpecialCellType.UNKNOWN;
                if (this._tribe == Tribe.UNKNOWN)
                {
                    // 何も置かない
                    return;
                }
                tribeDisplay = GameBoardFactory.CreateCellViewTribe(this._tribe);
                tribeDisplay.transform.parent = this.transform;
                tribeDisplay.transform.localPosition = Vector3.zero;
                tribeDisplay.transform.localRotation = Quaternion.identity;
                // Markers sit at the cell origin and are stretched to 1.02 on Y.
                tribeDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }

        /// <summary>
        /// Mirror of Tribe: setting a special type sets the tribe to UNKNOWN and replaces either
        /// marker.
        /// </summary>
        public SpecialCellType SpecialCellType
        {
            get
            {
                return this._specialCellType;
            }
            set
            {
                // プロバイデッドマスは消えない
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();

                this._specialCellType = value;
                this._tribe = Tribe.UNKNOWN;
                if (this._specialCellType == SpecialCellType.UNKNOWN)
                {
                    // 何も置かない
                    return;
                }
                specialDisplay = GameBoardFactory.CreateCellViewSpecial(this._specialCellType);
                specialDisplay.transform.parent = this.transform;
                specialDisplay.transform.localPosition = Vector3.zero;
                specialDisplay.transform.localRotation = Quaternion.identity;
                specialDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }

        /// <summary>
        /// BOTH stands for no owner and only removes the owner marker; any other region creates one
        /// through the factory.
        /// </summary>
        public Region SpecialCellOwner
        {
            get
            {
                return this._specialCellOwner;
            }
            set
            {
                // プロバイデッドマスには所有者がない
                this.DestroyOwnerDisplay();
                this._specialCellOwner = value;
                if (this._specialCellOwner == Region.BOTH)
                {
                    return; // no owner
                }
                ownerDisplay = GameBoardFactory.CreateCellViewOwner(this._specialCellOwner);
                ownerDisplay.transform.parent = this.transform;
                ownerDisplay.transform.localPosition = Vector3.zero;
                ownerDisplay.transform.localRotation = Quaternion.identity;
                ownerDisplay.transform.localScale = new Vector3(1f, 1.02f, 1f);
            }
        }

        /// <summary>
        /// cellの属性と特殊マスを削除する
        /// </summary>
        public void RemoveTribeAndSpecialCellType()
        {
            // Writes the backing fields directly instead of using the setters, so the markers are
            // destroyed and nothing is created in their place.
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this._tribe = Tribe.UNKNOWN;
            this._specialCellType = SpecialCellType.UNKNOWN;
            this._specialCellOwner = Region.BOTH;
        }
        /// <summary>
        /// adds modification effect to this(GamePieceView) object based on current tribe.
        /// this must be [add when it called and delete after some time] method.
        /// </summary>
        public void ShowCellModifyEffect()
        {
            // The tribe takes precedence over the special type, and a cell with neither gets the
            // empty-cell effect. The overloads below return without an effect when the owner is
            // BOTH, so a tribe or special cell with no owner shows nothing.
            if (this._tribe != Tribe.UNKNOWN)
            {
                this.ShowCellModifyEffect(this._tribe, this._specialCellOwner);
            }
            else if (this._specialCellType != SpecialCellType.UNKNOWN)
            {
                this.ShowCellModifyEffect(this._specialCellType, this._specialCellOwner);
            }
            else
            {
                _ShowCellModifyEffect(BattleEmbededResource.Cell_Modify_EMPTY);
            }
        }

        public void ShowCellModifyEffect(Tribe tribe, Region owner)
        {
            if (tribe == Tribe.UNKNOWN)
            {
                return;
            }
            if (owner == Region.BOTH)
            {
                return;
            }
            // The chosen integer is cast to a BattleEmbededResource. With a real owner, GOD, DEMON
            // and DRAGON each get a distinct id and any other tribe falls to the last one in the
            // group.
            BattleEmbededResource assetId = (BattleEmbededResource)(
                owner == Region.BOTH
                ? (
                    tribe == Tribe.GOD ? 22 :
                    tribe == Tribe.DEMON ? 23 :
                    tribe == Tribe.DRAGON ? 24 :
                        21
                  )
                : (
                    tribe == Tribe.GOD ? 31 :
                    tribe == Tribe.DEMON ? 32 :
                    tribe == Tribe.DRAGON ? 33 :
                        30
                  )
                );
            _ShowCellModifyEffect(assetId);
        }

        public void ShowCellModifyEffect(SpecialCellType special, Region owner)
        {
            if (special == SpecialCellType.UNKNOWN)
            {
                return;
            }
            if (owner == Region.BOTH)
            {
                return;
            }
            // QUESTION maps to one id whatever the owner. Otherwise HEAL and SAVOID get distinct
            // ids and any other type, such as DMG_A or DMG_B, shares the remaining one.
            BattleEmbededResource assetId = (BattleEmbededResource)(
                        special == SpecialCellType.QUESTION
                            ? 28
                            : (owner == Region.BOTH
                                    ? (
                                        special == SpecialCellType.HEAL ? 25 :
                                        special == SpecialCellType.SAVOID ? 27 :
                                            26
                                      )
                                    : (
                                        special == SpecialCellType.HEAL ? 34 :
                                        special == SpecialCellType.SAVOID ? 36 :
                                            35
                                      )
                              )
                        );

            _ShowCellModifyEffect(assetId);
        }

        /// <summary>
        /// assetIdにより指定されるエフェクトのインスタンスを生成し
        /// このオブジェクトの子以下に追加する。
        /// instantiated object must have <see cref="UnityEngine.ParticleSystem"/> component.
        /// </summary>
        private void _ShowCellModifyEffect(BattleEmbededResource assetId)
        {
            // The effect is created at the cell origin with unit scale and scheduled for
            // destruction one second later, so no field tracks it and callers need no cleanup.
            var go = BattleEmbededResourceLoader.Instantiate<GameObject>(assetId);
            go.transform.parent = this.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            GameObject.Destroy(go, 1f);
        }
    }
}
