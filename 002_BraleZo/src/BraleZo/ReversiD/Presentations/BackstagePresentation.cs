/*
 * Drives the off-board (backstage) pieces of a battle for both sides, keeping one
 * BackstagePresentation for the player and one for the opponent in static properties. Initialize
 * creates both, Destroy clears them, and Recovery rebuilds their pieces. Each instance pairs an
 * IBackStage model with an IBattleUI. UpdateBackstage, RecoveryBackStagePieces and
 * ReplenishBackStagePiece turn the model's entries into UI pieces through CreateBackStagePiece. On
 * the player side only, CreateDetail also registers per-slot interaction and character-detail
 * data. Selection state lives here: SelectGameFigure writes the model's SelectedIndex, and Submit
 * removes the selected piece and clears the selection. The piece-building methods return Routine2
 * coroutines for the caller to run, except RecoveryBackStagePieces, which starts its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cells;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Effects;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Strategies;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Views.Animations;
using BraleZo.ReversiD.Views.Effects;
using pumpkin.display;
using pumpkin.geom;
using UnityEngine;
using Action = System.Action;
using Random = UnityEngine.Random;

namespace BraleZo.ReversiD.Presentations
{
    public class BackstagePresentation
    {
        /// <summary>
        /// Code elsewhere tells the two sides apart by comparing an instance with this property, so
        /// it must hold the instance Initialize created.
        /// </summary>
        public static BackstagePresentation PlayerBS { get; private set; }
        public static BackstagePresentation EnemyBS { get; private set; }

        public static void Initialize(GameMaster gameMaster, IBattleUI plaerUI, IBattleUI enemyUI)
        {
            // Both sides must be initialized before Recovery, and before any player-only check
            // that compares against PlayerBS.
            PlayerBS = new BackstagePresentation(plaerUI, gameMaster.PlayersDeck.BackStage);
            EnemyBS = new BackstagePresentation(enemyUI, gameMaster.OpponentsDeck.BackStage);
        }

        public static void Destroy()
        {
            PlayerBS = null;
            EnemyBS = null;

            // Tearing down also disposes the piece cursors, so none remain after the presentations
            // are gone.
            PieceCursor.Destroy();
        }

        public static void Recovery(GameMaster gameMaster)
        {
            if (PlayerBS == null || EnemyBS == null)
            {
                Debug.LogError("not Initialization");
                return;
            }

            var bs_player = gameMaster.PlayersDeck.BackStage;
            // The last submitted card is left out, so the rebuilt backstage shows only the cards
            // still waiting there.
            var entryPlayer = bs_player.AllEntries.Where(card => card != bs_player.LastSubmit).ToList();
            PlayerBS.RecoveryBackStagePieces(gameMaster.Battle, gameMaster.PlayersRegion, entryPlayer);

            var bs_opponent = gameMaster.OpponentsDeck.BackStage;
            var entryEnemy = bs_opponent.AllEntries.Where(card => card != bs_opponent.LastSubmit).ToList();
            EnemyBS.RecoveryBackStagePieces(gameMaster.Battle, gameMaster.OpponentsRegion, entryEnemy);
        }

        public IBattleUI BattleUI { get; private set; }
        /// <summary>
        /// AddAuraEffect appends to this list, and nothing in this class removes entries from it.
        /// </summary>
        public List<ISkill> IntroducedAuras { get; private set; }

        public BackstagePresentation(IBattleUI battleUI, IBackStage backStage)
        {
            BattleUI = battleUI;
            _backStage = backStage;
            IntroducedAuras = new List<ISkill>();
            // A new presentation starts with no card selected.
            ClearSelection();
        }

        public IEnumerator UpdateBackstage(Battle battle, Region region, List<ICard> newEntry, bool withAnim)
        {
            // 不正値
            if (newEntry == null)
            {
                // A null entry list still yields an empty routine, so the caller can run the
                // result without checking it.
                return Routine2.Empty();
            }

            // 変更されていたら再構築
            if (_backStage.IsModified)
            {
                // Single() throws unless exactly one new card is given, so a modified backstage
                // must be refilled one card at a time.
                return ReplenishBackStagePiece(battle, region, newEntry.Single(), withAnim);
            }

            // 変更されていなかったら登場演出
            return InitializeBackStagePieces(battle, region, withAnim);
        }

        public void DestroyAllEntried()
        {
            if (BattleUI == null)
            {
                return;
            }
            BattleUI.Reset();
        }

        IEnumerator InitializeBackStagePieces(Battle battle, Region region, bool withAnim)
        {
            // Reference equality with the static PlayerBS decides whether the player-only detail
            // registration runs.
            var isPlayer = this == PlayerBS;
            if (isPlayer && !ApplicationSettings.IsGameModeFirstPlay)
            {
                var i = 0;
                // ForEach runs at once, giving detail slots 0, 1, 2 … in entry order.
                _backStage.AllEntries.ForEach(card => CreateDetail(i++, card));
            }

            // j is incremented inside Select, which ToArray evaluates immediately, so the pieces
            // get slot indexes 0, 1, 2 … before any routine runs.
            var j = 0;
            return
                Routine2.Serial
                    (
                        // 生成した駒を盤外に追加
                        Routine2.Parallel
                            (
                                _backStage.AllEntries.Select(card => CreateBackStagePiece(battle, region, card, j++)).ToArray()
                            ),
                        // 駒を登場させる
                        this.BattleUI.ShowAllPieces(withAnim, isPlayer && withAnim, true)
                    );
        }

        void RecoveryBackStagePieces(Battle battle, Region region, IEnumerable<ICard> entry)
        {
            if (this == PlayerBS)
            {
                var i = 0;
                entry.ToList().ForEach(
                    card =>
                        {
                            // The empty slot is skipped. For example, with EmptySlot 1 and entries
                            // A, B, C, the cards go to slots 0, 2 and 3.
                            if (this._backStage.EmptySlot == i)
                            {
                                ++i;
                            }

                            CreateDetail(i++, card);
                        });
            }

            var j = 0;
            UnityUtils.StartCoroutine(
                 Routine2.Serial
                     (
                            // 生成した駒を盤外に追加
                            Routine2.Parallel
                                (
                                 entry.Select(
                                     card =>
                                         {
                                             // This uses the same skip as the detail loop, so each
                                             // piece's slot matches its detail slot; with
                                             // EmptySlot 1, j runs 0, 2, 3.
                                             j += j == _backStage.EmptySlot ? 1 : 0;
                                             var r = CreateBackStagePiece(battle, region, card, j);
                                             j++;
                                             return r;
                                         })
                                     .ToArray()
                                ),
                            // 駒を登場させる(次がゲームスタートならアニメーションOFFにする)
                            this.BattleUI.ShowAllPieces(false, false, false)
                     )
             );
        }

        IEnumerator ReplenishBackStagePiece(Battle battle, Region region, ICard card, bool withAnim)
        {
            var isPlayer = this == PlayerBS;
            if (isPlayer)
            {
                // The replacement card takes the slot at the model's current SelectedIndex, for
                // both its detail registration and its piece.
                CreateDetail(_backStage.SelectedIndex, card);
            }

            return Routine2.Serial
                                (
                                    // 盤外キャラ生成
                                    CreateBackStagePiece(battle, region, card, _backStage.SelectedIndex),
                                    // 生成された盤外キャラを見せる
                                    BattleUI.ShowPieceByCardUqId(card.UqId, withAnim, 0, isPlayer, card.HasRichVoice)
                                );
        }

        IEnumerator CreateBackStagePiece(Battle battle, Region region, ICard card, int emptySlotIndex)
        {
            // インスタンス化されてなかったら作れないのでスキップ
            var c = card as ImmutableCardModel;
            if (c == null)
            {
                return Routine2.Empty();
            }

            // 攻撃力を多少ならしとく
            var baseAtk = battle.CalcBaseAtk_WithoutCellBonus(card);

            // 盤外に配置の初期化
            var backStagePiece = BattleUI.AddBackStagePiece(
                region,
                card.Id,
                card.CharacterVoice,
                card.UqId,
                card.Tribe,
                card.IsLeader,
                card.IsHelper,
                c.IsMaxLevel ? 0 : card.Level,
                c.SkillID_Primary,
                c.SkillLevel_Primary,
                c.MaxSkillLevel_Primary,
                c.SKillUqId_Primary,
                c.SkillID_Secondary,
                c.SkillLevel_Secondary,
                c.MaxSkillLevel_Secondary,
                Mathf.RoundToInt(card.ATK * baseAtk),
                baseAtk,
                1f,
                emptySlotIndex);

            // Returning the thumbnail build routine lets the caller's Serial or Parallel wait
            // until the piece's image is ready.
            return backStagePiece.BuildTumbnail();
        }

        /// <summary>
        /// Binds card data to the interaction slot at index i and registers its character detail;
        /// cards that are not ImmutableCardModel are skipped.
        /// </summary>
        static void CreateDetail(int i, ICard card)
        {
            // インスタンス化されてなかったら作れないのでスキップ
            var c = card as ImmutableCardModel;
            if (c == null)
            {
                return;
            }

            // A slot with no interaction instance logs an error and registers nothing for this
            // card.
            var pieceInteraction = PieceInteractionProxy.Instance.GetInstanceByIndex(i);
            if (pieceInteraction == null)
            {
                Debug.LogError("pieceInteraction is null");
                return;
            }

            pieceInteraction.RegisterInteraction(c.UqId);

            var exists_primary = c.Skill_Primary != null;
            var exists_secondary = c.Skill_Secondary != null;
            // A failure while registering the detail is logged and swallowed, and the interaction
            // registered above stays in place.
            try
            {
                CharaDetailPresentation.Register(
                    c.UqId,
                    c.Name_JP,
                    c.CardType,
                    c.Tribe,
                    c.SkillType_Primary,
                    c.SkillID_Primary,
                    c.SkillLevel_Primary,
                    c.MaxSkillLevel_Primary,
                    exists_primary ? c.Skill_Primary.CompleteDescription : string.Empty,
                    c.SkillType_Secondary,
                    c.SkillID_Secondary,
                    c.SkillLevel_Secondary,
                    c.MaxSkillLevel_Secondary,
                    exists_secondary ? c.Skill_Secondary.CompleteDescription : string.Empty);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("キャラ詳細の生成に失敗\n{0}", e));
            }
        }

        private readonly IBackStage _backStage;

        // 選択中の駒
        internal string SelectedCardUqId { get; private set; }
        internal ICard SelectedCard { get; private set; }
        /// <summary>
        /// A null UqId is the only marker for "nothing selected"; ClearSelection sets it back to
        /// null.
        /// </summary>
        internal bool HasSelectedFigure { get { return this.SelectedCardUqId != null; } }
        private readonly string NO_SELECTED = "NO_SELECTED";
        /// <summary>
        /// Callers get a non-null id: the selected UqId, or the NO_SELECTED sentinel when nothing
        /// is selected.
        /// </summary>
        internal string SelectedFiguresInternalID { get { return this.HasSelectedFigure ? this.SelectedCardUqId : NO_SELECTED; } }

        public void CreateCursor()
        {
            // 成果を潰すために削除。
            RemoveCursor();

            // 駒が選択されている間は生成しない。
            if (HasSelectedFigure)
            {
                return;
            }

            // The cursor reads PlayerUI.Instance whichever side this instance belongs to.
            if (PlayerUI.Instance == null)
            {
                return;
            }

            if (PlayerUI.Instance.BackStagePieces == null)
            {
                return;
            }

            var pieces = PlayerUI.Instance.BackStagePieces.Cast<DisplayObjectContainer>().ToList();
            // Pieces are ordered by x from left to right, and x values that compare as nearly
            // equal keep no defined order.
            pieces.Sort((a, b) => (ReversidUtils.IsEqualsFloat(a.x, b.x) ? 0 : a.x > b.x ? 1 : -1));
            pieces.ToList().ForEach(piece =>
            {
                var ip = piece as IBackStagePiece;

                if (ip.IsLock)
                {
                    return;
                }

                // Locked pieces get no cursor. Each other piece gets one at its own x and y −230
                // in its parent's space, converted to global coordinates.
                PieceCursor.Create(piece.parent.localToGlobal(new Vector2(piece.x, -230)), 0f, false);
            });
        }

        public static void RemoveCursor()
        {
            PieceCursor.DisposeAll();
        }

        /// <summary>
        /// Cardの選択解除。
        /// </summary>
        public void UnSelectGameFigure()
        {
            if (this.SelectedCardUqId == null)
            {
                return;
            }
            // The unselect animation is started before the selection is cleared, because the piece
            // is looked up by the UqId that is about to be cleared.
            UnityUtils.StartCoroutine(this.BattleUI.GetBackStagePieceByUqID(this.SelectedCardUqId).UnSelect());
            this.ClearSelection();
        }

        internal ICard SelectGameFigure(int index)
        {
            // The index goes straight into AllEntries, so an out-of-range value throws from the
            // list indexer.
            ICard card = _backStage.AllEntries[index];
            return SelectGameFigure(card.UqId);
        }

        internal string SelectedIndex
        {
            set
            {
                // A UqId that matches no entry leaves IndexOf at −1, which is stored as 0.
                var card = _backStage.AllEntries.FirstOrDefault(c => c.UqId == value);
                var result = _backStage.AllEntries.IndexOf(card);
                _backStage.SelectedIndex = result < 0 ? 0 : result;
            }
        }

        internal ICard SelectGameFigure(string selectedPieceUqID)
        {
            // Selecting the card that is already selected does nothing and returns null.
            if (selectedPieceUqID == this.SelectedCardUqId)
            {
                return null;
            }
            this.UnSelectGameFigure();
            this.SelectedCardUqId = selectedPieceUqID;
            // The model's SelectedIndex must be set before the next line reads AllEntries at that
            // index.
            this.SelectedIndex = this.SelectedCardUqId;
            this.SelectedCard = _backStage.AllEntries[_backStage.SelectedIndex];


            var backStagePiece = this.BattleUI.GetBackStagePieceByUqID(this.SelectedCardUqId);
            UnityUtils.StartCoroutine(backStagePiece.Select());

            AudioManager.PlayAudioEvent("sfx_btl002", false);
            return this.SelectedCard;
        }

        private void ClearSelection()
        {
            this.SelectedCardUqId = null;
            this.SelectedCard = null;
        }

        internal void Submit()
        {
            // This needs an active selection, because the UI piece and the interaction slot are
            // both found by SelectedCardUqId.
            this.BattleUI.RemoveBackStagePiece(this.SelectedCardUqId);
            var pieceInteraction = PieceInteractionProxy.Instance.GetInstanceByUqid(SelectedCardUqId);
            if (pieceInteraction != null)
            {
                pieceInteraction.UnRegisterInteraction();
            }
            this.ClearSelection();
        }

        public IEnumerator AddAuraEffect(ISkill aura, float delay)
        {
            // The aura is recorded as soon as this is called, even if the returned routine is
            // never run.
            IntroducedAuras.Add(aura);

            // 演出
            return Routine2.Then(delay, Routine2.Parallel(
                Routine2.Func(() =>
                {
                    AudioManager.PlayAudioEvent("sfx_btl024", false);
                }),
                BattleUI.AddAuraDisplay(aura.Id, aura.UqId)));
        }

        public ICard GetCardByUqID(string uqid)
        {
            // Returns null when no backstage entry has this UqId.
            return _backStage.AllEntries.Find(c => c.UqId == uqid);
        }
    }
}
