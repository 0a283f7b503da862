/*
 * Manages the on-screen backstage (reserve cards) for one side of a battle. It links an IBackStage
 * model, which holds entries, slot flags and selection indexes, to an IBattleUI view. Initialize
 * creates one static instance for the player and one for the enemy from the GameMaster decks, and
 * Destroy clears both. UpdateBackstage and Recovery build piece thumbnails and register player
 * card details, with UpdateBackstage returning coroutines for the caller to run. Selection is
 * tracked by card UqId and copied into the model's SelectedIndex, which ReplenishBackStagePiece
 * later uses as the slot for a new card.
 */
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Player = BraleZo.ReversiD.Common.PlayerType;
namespace BraleZo.ReversiD.Battles.Presentations
{
    public class BackstagePresentation
    {
        /// <summary>
        /// Model shared with the deck's backstage; its entries, Slots, SelectedIndex and
        /// LastSubmitIndex decide which slot each piece gets.
        /// </summary>
        private readonly IBackStage _backStage;

        /// <summary>
        /// Set only by Initialize and nulled by Destroy; instance methods compare `this` against it
        /// to decide whether to do player-only work such as detail registration.
        /// </summary>
        public static BackstagePresentation PlayerBS { get; private set; }

        public static BackstagePresentation EnemyBS { get; private set; }


        /// <summary>
        /// Any value other than PLAYER returns the enemy instance, which is null before Initialize.
        /// </summary>
        public static BackstagePresentation GetBackStage(Player pType)
        {
            return pType == Player.PLAYER ? PlayerBS : EnemyBS;
        }

        /// <summary>
        /// Must run before Recovery or GetBackStage; calling it again replaces both instances.
        /// </summary>
        public static void Initialize(GameMaster gameMaster, IBattleUI plaerUI, IBattleUI enemyUI)
        {
            PlayerBS  = new BackstagePresentation(plaerUI , gameMaster.PlayersDeck.BackStage);
            EnemyBS   = new BackstagePresentation(enemyUI , gameMaster.OpponentsDeck.BackStage);
        }

        public static void Destroy()
        {
            PlayerBS  = null;
            EnemyBS   = null;
            BackStageCursor.Destroy();
        }

        /// <summary>
        /// Each list leaves out the card equal to LastSubmit, and RecoveryBackStagePieces skips
        /// LastSubmitIndex, so that slot stays empty. Without prior initialization it only logs and
        /// returns.
        /// </summary>
        public static void Recovery(GameMaster gameMaster)
        {
            if(PlayerBS == null || EnemyBS == null){
                Debug.LogError("not Initialization");
                return;
            }
            var bs_player   = gameMaster.PlayersDeck.BackStage;
            var p_entryNew  = bs_player.AllEntries.Where(card => card != bs_player.LastSubmit).ToList();
            PlayerBS.RecoveryBackStagePieces(gameMaster.Battle, gameMaster.PlayersRegion, p_entryNew);

            var bs_opponent = gameMaster.OpponentsDeck.BackStage;
            var e_entryNew  = bs_opponent.AllEntries.Where(card => card != bs_opponent.LastSubmit).ToList();
            EnemyBS.RecoveryBackStagePieces (gameMaster.Battle, gameMaster.OpponentsRegion, e_entryNew);
        }


        public IBattleUI BattleUI { get; private set; }

        public List<ISkill> IntroducedAuras { get; private set; }

        /// <summary>
        /// Returned by SelectedFiguresInternalID when no card is selected.
        /// </summary>
        readonly string NO_SELECTED = "NO_SELECTED";


        public BackstagePresentation( IBattleUI battleUI, IBackStage backStage )
        {
            BattleUI        = battleUI;
            _backStage       = backStage;
            IntroducedAuras = new List<ISkill>();
            ClearSelection();
        }


        /// <summary>
        /// A null newEntry gives an empty routine. When the model is modified, exactly one new card
        /// is expected, and Single throws on zero or several. Otherwise every entry is laid out
        /// from scratch.
        /// </summary>
        public IEnumerator UpdateBackstage(Battle battle, Region region, List<ICard> newEntry, bool withAnim)
        {
            if(newEntry == null){
                return Routine2.Empty();
            }
            return _backStage.IsModified 
                ? ReplenishBackStagePiece(battle, region, newEntry.Single(), withAnim)
                : InitializeBackStagePieces(battle, region, withAnim);
        }

        public void DestroyAllEntried()
        {
            if(BattleUI == null){
                return;
            }
            BattleUI.Reset();
        }


        /// <summary>
        /// Details are registered only for the player and only outside first-play mode, at indexes
        /// 0..n-1 in entry order. emptySlotIndex is captured by the lambda and advanced when
        /// ToArray enumerates, so entry i gets slot i. All thumbnails build in parallel before
        /// ShowAllPieces runs.
        /// </summary>
        private IEnumerator InitializeBackStagePieces(Battle battle, Region region, bool withAnim)
        {
            bool isPlayer = this == PlayerBS;

            if( isPlayer && (! ApplicationSettings.IsGameModeFirstPlay) ){
                int createOrder = 0;
                _backStage.AllEntries.ForEach( card => {
                    CreateDetail(createOrder++, card as ImmutableCardModel);
                });
            }

            int emptySlotIndex = 0;
            return Routine2.Serial(
                Routine2.Parallel(_backStage.AllEntries.Select(card => CreateBackStagePiece(battle, region, card, emptySlotIndex++)).ToArray()),
                BattleUI.ShowAllPieces(withAnim, isPlayer && withAnim, true)
            );
        }

        /// <summary>
        /// Both loops skip LastSubmitIndex. With LastSubmitIndex 1 and three entries, details and
        /// slots go 0, 2, 3. The routine starts at once instead of being returned, and pieces
        /// appear without animation.
        /// </summary>
        private void RecoveryBackStagePieces(Battle battle, Region region, IEnumerable<ICard> entry)
        {
            if(this == PlayerBS){
                int i = 0;
                entry.ToList().ForEach( card => {
                    if(_backStage.LastSubmitIndex == i){
                        i++;
                    }
                    CreateDetail(i++, card as ImmutableCardModel);
                });
            }
            int emptySlotIndex = 0;
            UnityUtils.StartCoroutine(Routine2.Serial(
                Routine2.Parallel(entry.Select(card => {
                    emptySlotIndex += emptySlotIndex == _backStage.LastSubmitIndex ? 1 : 0;
                    var ret = CreateBackStagePiece(battle, region, card, emptySlotIndex);
                    emptySlotIndex++;
                    return ret;
                }).ToArray()),
                BattleUI.ShowAllPieces(false, false, false)
            ));
        }

        /// <summary>
        /// The new card takes the model's SelectedIndex slot, and only that one piece is then
        /// revealed.
        /// </summary>
        private IEnumerator ReplenishBackStagePiece(Battle battle, Region region, ICard card, bool withAnim)
        {
            bool isPlayer = this == PlayerBS;

            if(isPlayer){
                CreateDetail(_backStage.SelectedIndex, card as ImmutableCardModel);
            }
            return Routine2.Serial(
                CreateBackStagePiece(battle, region, card, _backStage.SelectedIndex),
                BattleUI.ShowPieceByCardUqId(card.UqId, withAnim, 0, isPlayer, card.HasRichVoice)
            );
        }

        /// <summary>
        /// Cards that are not ImmutableCardModel get no piece. Max-level cards pass level 0. The
        /// displayed attack is ATK times the base multiplier without cell bonus, rounded: ATK 100 ×
        /// 1.25 gives 125.
        /// </summary>
        private IEnumerator CreateBackStagePiece(Battle battle, Region region, ICard card, int emptySlotIndex)
        {
            var data = card as ImmutableCardModel;
            if(data == null){
                return Routine2.Empty() ;
            }
            float calcedBaseAtk = battle.CalcBaseAtk_WithoutCellBonus(card);
            var backStagePiece = BattleUI.AddBackStagePiece(
                region, 
                card.Id, 
                card.CharacterVoice, 
                card.UqId, 
                card.Tribe, 
                card.IsLeader, 
                card.IsHelper, 
                data.IsMaxLevel   ? 0 : card.Level, 
                data.SkillID_Primary      , 
                data.SkillLevel_Primary   , 
                data.MaxSkillLevel_Primary   , 
                data.SKillUqId_Primary    , 
                data.SkillID_Secondary    , 
                data.SkillLevel_Secondary , 
                data.MaxSkillLevel_Secondary , 
                Mathf.RoundToInt(card.ATK * calcedBaseAtk),
                calcedBaseAtk,
                1f,
                emptySlotIndex
                );
            return backStagePiece.BuildTumbnail() ;
        }

        /// <summary>
        /// Binds interaction slot i to the card's UqId and then registers its detail text, leaving
        /// the description empty when a skill is missing. A failed registration is logged and not
        /// rethrown, so callers looping over cards keep going.
        /// </summary>
        private static void CreateDetail(int i,ImmutableCardModel card)
        {
            if(card == null){
                return ;
            }
            PieceInteraction pieceInteraction = PieceInteractionProxy.Instance.GetInstanceByIndex(i);
            if(pieceInteraction == null){
                Debug.LogError ("pieceInteraction is null");
                return;
            }
            pieceInteraction.RegisterInteraction(card.UqId);
            bool hasPriSkill = card.Skill_Primary != null;
            bool hasSecSkill = card.Skill_Secondary != null;
            try{
                CharaDetailPresentation.Register(
                    card.UqId,
                    card.Name_JP,
                    card.CardType,
                    card.Tribe,
                    card.SkillType_Primary,
                    card.SkillID_Primary,
                    card.SkillLevel_Primary,
                    card.MaxSkillLevel_Primary,
                    hasPriSkill ? card.Skill_Primary.CompleteDescription : string.Empty,
                    card.SkillType_Secondary,
                    card.SkillID_Secondary,
                    card.SkillLevel_Secondary,
                    card.MaxSkillLevel_Secondary,
                    hasSecSkill ? card.Skill_Secondary.CompleteDescription : string.Empty
                );
            }catch(Exception e){
                Debug.LogError ( string.Format ("キャラ詳細の生成に失敗\n{0}", e)  );
            }
        }

        /// <summary>
        /// Old cursors are always cleared first. No new ones are made while a figure is selected or
        /// when the player UI or its pieces are missing. Pieces come from PlayerUI.Instance rather
        /// than this instance's BattleUI.
        /// </summary>
        public void CreateCursor()
        {
            RemoveCursor();

            if(HasSelectedFigure){
                return;
            }
            if(PlayerUI.Instance == null){
                return;
            }
            if(PlayerUI.Instance.BackStagePieces == null){
                return;
            }
            var list = PlayerUI.Instance.BackStagePieces.Cast<pumpkin.display.DisplayObjectContainer >().ToList();
            // Sorts left to right by x, treating x values that IsEqualsFloat matches as equal.
            list.Sort( (a,b) => 
                ReversidUtils.IsEqualsFloat(a.x, b.x) ? 
                0 :
                a.x > b.x ?
                1 :
                -1);
            list.ToList().ForEach(
                (piece) => { 
                    if(((IBackStagePiece)piece).IsLock){
                        return;
                    }
                    // The cursor sits at the piece's x and a fixed y of -230 in the parent's local
                    // space, converted to global coordinates.
                    var global = piece.parent.localToGlobal( new Vector2 (piece.x,-230 ) );
                    BackStageCursor.Create(global, 0, false);
                });
        }

        public static void RemoveCursor(){
            BackStageCursor.DisposeAll();
        }

        /// <summary>
        /// Null means nothing is selected, and HasSelectedFigure derives from it.
        /// </summary>
        internal string SelectedCardUqId{ get; private set; }
        internal ICard SelectedCard    { get; private set; }
        internal bool HasSelectedFigure         { get { return SelectedCardUqId != null;  } }
        internal string SelectedFiguresInternalID { get { return HasSelectedFigure ? SelectedCardUqId : NO_SELECTED; } }

        /// <summary>
        /// Starts the unselect animation in the background, then clears the fields without waiting
        /// for it.
        /// </summary>
        public void UnSelectGameFigure()
        {
            if(SelectedCardUqId == null){
                return;
            }
            UnityUtils.StartCoroutine(BattleUI.GetBackStagePieceByUqID(SelectedCardUqId).UnSelect());
            ClearSelection();
        }

        /// <summary>
        /// The index points into AllEntries, and an out-of-range index throws.
        /// </summary>
        internal ICard SelectGameFigure(int index)
        {
            var selectedPiece = _backStage.AllEntries[index];
            return SelectGameFigure(selectedPiece.UqId);
        }

        /// <summary>
        /// Write-only. It turns a UqId into its entry position and stores 0 when no entry matches.
        /// </summary>
        internal string SelectedIndex{
            set{
                var v = _backStage.AllEntries.FirstOrDefault(c => { return c.UqId == value; });
                var index = _backStage.AllEntries.IndexOf(v);
                _backStage.SelectedIndex = index < 0 ? 0 : index;
            }
        }

        /// <summary>
        /// Picking the card that is already selected returns null and changes nothing. Otherwise
        /// the previous selection is released and the model index is synced. Because SelectedCard
        /// is read back through that index, an unknown UqId selects entry 0 while SelectedCardUqId
        /// keeps the unknown id.
        /// </summary>
        internal ICard SelectGameFigure (string selectedPieceUqID)
        {
            if (selectedPieceUqID == SelectedCardUqId)
            {
                return null;
            }
            UnSelectGameFigure();
            SelectedCardUqId = selectedPieceUqID;
            SelectedIndex = SelectedCardUqId;
            SelectedCard       = _backStage.AllEntries[_backStage.SelectedIndex];
            var backStagePiece = BattleUI.GetBackStagePieceByUqID(SelectedCardUqId);
            UnityUtils.StartCoroutine(backStagePiece.Select());
            AudioManager.PlayAudioEvent("sfx_btl002");
            return SelectedCard;
        }

        void ClearSelection()
        {
            SelectedCardUqId = null;
            SelectedCard     = null;
        }

        /// <summary>
        /// Removes the view piece and its interaction binding, and clears the selection; the
        /// model's entries are left unchanged.
        /// </summary>
        internal void Submit(string cardUqId)
        {
            BattleUI.RemoveBackStagePiece(cardUqId);
            PieceInteraction pieceInteraction = PieceInteractionProxy.Instance.GetInstanceByUqid(cardUqId);
            if(pieceInteraction != null){
                pieceInteraction.UnRegisterInteraction();
            }
            ClearSelection();
        }

        /// <summary>
        /// The aura is recorded immediately, even though its sound and display only start after the
        /// delay.
        /// </summary>
        public IEnumerator AddAuraEffect(ISkill aura, float delay)
        {
            IntroducedAuras.Add(aura);

            return Routine2.Then(delay, 
                Routine2.Parallel(
                    Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl024")),
                    BattleUI.AddAuraDisplay(aura.Id, aura.UqId)
                )
            );
        }

        public ICard GetCardByUqID(string uqid){
            return _backStage.AllEntries.Find( c => (c.UqId == uqid) );
        }

        /// <summary>
        /// A PlayerUI plays the buff effect with per-slot values, and any other UI plays the
        /// generic boss effect; either runs in parallel with the ATK bonus display.
        /// </summary>
        public IEnumerator BackStageBuff(Region playersRegion)
        {
            // スロットの状態と、表示バフ情報を組み合わせたデータを作る
            var buffInfo = GetBuffInfo();
            // スロットのバフ状態を表示
            return Routine2.Parallel(
                (BattleUI is PlayerUI) ? PlayerAction.DoExecForBuff(BattleUIAction.EFFECT_INCREASE, buffInfo, ExpressionType.BONUS) : BossAction.DoExec(BattleUIAction.EFFECT_INCREASE),
                BattleUI.SetATKBonus(buffInfo, ExpressionType.BONUS)
                );
        }

        /// <summary>
        /// Reapplies the current buff values to the display without the effect animation.
        /// </summary>
        internal IEnumerator BackStageBuffClear()
        {
            return BattleUI.SetATKBonus(GetBuffInfo(), ExpressionType.BONUS);

        }

        /// <summary>
        /// Display i is paired with Slots[i], so Slots needs at least as many entries as
        /// StatusDisplays. Displays whose slot flag is false are dropped, and the rest map to their
        /// registry buff by UqID.
        /// </summary>
        Dictionary<BackStageStatusDisplay, float> GetBuffInfo(){
            return BattleUI.StatusDisplays.
                Where((sDisp, i) => _backStage.Slots[i]).
                ToDictionary(sDisp => sDisp, 
                             sDisp => BuffRegistry.GetBuff(sDisp.UqID));
        }


        /// <summary>
        /// Same flow as BackStageBuff, but with debuff values and the decrease and penalty
        /// variants.
        /// </summary>
        public IEnumerator BackStageDeBuff()
        {
            // スロットの状態と、表示バフ情報を組み合わせたデータを作る
            var buffInfo = GetDebuffInfo();
            // スロットのバフ状態を表示
            return Routine2.Parallel(
                (BattleUI is PlayerUI) ? PlayerAction.DoExecForDeBuff(BattleUIAction.EFFECT_DECREASE, buffInfo, ExpressionType.PENALTY) : BossAction.DoExec(BattleUIAction.EFFECT_DECREASE),
                BattleUI.SetATKBonus(buffInfo, ExpressionType.PENALTY)
                );
        }

        /// <summary>
        /// Reapplies the current debuff values to the display without the effect animation.
        /// </summary>
        public IEnumerator BackStageDebuffClear(){
            return BattleUI.SetATKBonus(GetDebuffInfo(), ExpressionType.PENALTY);
        }


        /// <summary>
        /// Uses the same slot filter as GetBuffInfo but maps each display to its registry debuff
        /// value.
        /// </summary>
        Dictionary<BackStageStatusDisplay, float> GetDebuffInfo(){
            return BattleUI.StatusDisplays.
                Where((sDisp, i) => _backStage.Slots[i]).
                ToDictionary(sDisp => sDisp, 
                             sDisp => BuffRegistry.GetDebuff(sDisp.UqID));
        }
    }
}
