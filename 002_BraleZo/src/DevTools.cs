/*
 * Puts cards and pieces straight onto the board for development use. It writes the model cell,
 * sets skill locations, registers skills with the turn state machine and runs a ModelVisitor
 * traversal over it. The view-side methods return routines that first build a character asset
 * pool, then fetch it by battle ID and card UqId, attach the character to the
 * GameBoardView.Instance cell, and finally pass the piece to an optional callback. Fetching only
 * works after the pool has been created, so the pool-creation routine comes first in each
 * Routine2.Serial chain.
 */
using System;
using System.Collections;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;

/// <summary>
/// Stateless helpers: every method reads and writes the GameMaster it is given and the
/// GameBoardView.Instance singleton.
/// </summary>
public static class DevTools
{
    /// <summary>
    /// Model-only placement with no view changes; how the skills are registered depends on the
    /// primary skill's Type.
    /// </summary>
    public static void UpdateTurnStateMachine(GameMaster gameMaster, Region region, ImmutableCardModel card, int col, int row, bool reqSkillParticle = false, bool reqDetailVeiw = false)
    {
        var board = gameMaster.Board;
        var cell = board[col, row];
        cell.Region = region;
        cell.RegisterCard(card);
        // The flip-line list starts at the placed cell and is handed to the visitor as this
        // placement's flip context.
        var flipLines = new FlipLineList();
        flipLines.RegisterHead(cell);
        var location = new Location(col, row);
        // Both skills get the placement location, the same one CreatePiece and SetPieceWithChara
        // use.
        card.Skill_Primary.SetLocation(location);
        card.Skill_Secondary.SetLocation(location);
        var trapComboStatusManager = gameMaster.TrapComboStatusManager;
        // A new CurseExtractor is built on each call from the state machine and both decks.
        var curseExtractor = new CurseExtractor(gameMaster.TStateMachine, gameMaster.PlayersDeck, gameMaster.OpponentsDeck);
        var visitor = new ModelVisitor(region,
                                       card,
                                       gameMaster.PlayersDeck,
                                       gameMaster.OpponentsDeck,
                                       gameMaster.Board,
                                       gameMaster.Battle,
                                       gameMaster.PlayersRegion,
                                       gameMaster.OpponentsRegion,
                                       flipLines,
                                       99,
                                       gameMaster.PenetrateRegistory,
                                       gameMaster.ConfusionRegistry,
                                       gameMaster.ChargedValueRegistry,
                                       gameMaster.ProtectionCounter,
                                       null,
                                       null,
                                       trapComboStatusManager,
                                       curseExtractor);
        var primarySkill = card.Skill_Primary;
        // Replaces the primary skill's start condition with the one named "AlwaysSuccess" before
        // any registration.
        primarySkill.Override_Condition_Start("AlwaysSuccess");
        // UNDEAD: the primary skill is not registered itself; a clock skill built from its
        // definition goes to the trap combo manager, state "3F" and every state listed in
        // InvokeTiming, then the secondary skill is registered and the machine traversed.
        if (primarySkill.Type == SkillType.UNDEAD)
        {
            var clockSkillDef = SkillUtils.ReplaceSkillDefForClockSkill(primarySkill);
            var clockSkill = SkillFactory.Create(clockSkillDef);
            visitor.TrapComboStatusManager.Register(clockSkill);
            gameMaster.TStateMachine.GetState("3F").RegisterInvokingSkill(clockSkill);
            clockSkillDef.InvokeTiming.ForEach(state =>
                {
                    gameMaster.TStateMachine.GetState(state).RegisterInvokingSkill(clockSkill);
                });
            gameMaster.TStateMachine.AllSkills.Add(clockSkill);
            // Runs after the clock skill is in AllSkills and its states, so the lifetime-skill
            // helper sees a fully registered skill.
            TurnState.CreateLifeTimeSkillIfNeed(clockSkill, gameMaster.TStateMachine, visitor);
            gameMaster.TStateMachine.RegisterSkill(card.Skill_Secondary);
            // Traversal comes last so the visitor sees the clock skill and the secondary skill.
            gameMaster.TStateMachine.Traverse(visitor);
        }
        else if (primarySkill.Type == SkillType.CURSE)
        {
            var cloneSkillDef = SkillUtils.ReplaceSkillDefForClockSkill(primarySkill);
            var clockSkill = SkillFactory.Create(cloneSkillDef);
            if (clockSkill.IsKeep)
            {
                gameMaster.TStateMachine.GetState("5I").RegisterInvokingSkill(clockSkill);
                cloneSkillDef.InvokeTiming.ForEach(state =>
                    {
                        gameMaster.TStateMachine.GetState(state).RegisterInvokingSkill(clockSkill);
                    });
                gameMaster.TStateMachine.AllSkills.Add(clockSkill);
                TurnState.CreateLifeTimeSkillIfNeed(clockSkill, gameMaster.TStateMachine, visitor);
            }
            // The clone gets IsDead = false whatever the state of clockSkill, so the "2M" entry
            // starts live.
            var clockSkillClone = clockSkill.Clone();
            clockSkillClone.IsDead = false;
            gameMaster.TStateMachine.GetState("2M").RegisterInvokingSkill(clockSkillClone);
            gameMaster.TStateMachine.RegisterSkill(card.Skill_Secondary);
        }
        else
        {
            // Every other type registers both skills directly and then traverses.
            gameMaster.TStateMachine.RegisterSkill(primarySkill);
            gameMaster.TStateMachine.RegisterSkill(card.Skill_Secondary);
            gameMaster.TStateMachine.Traverse(visitor);
        }
    }

    /// <summary>
    /// Not an iterator, so the lines before the return run at call time; the model cell is never
    /// touched.
    /// </summary>
    public static IEnumerator CreatePiece(GameMaster gameMaster, Region region, ImmutableCardModel card, int col, int row, bool reqSkillParticle = false, bool reqDetailVeiw = false, Action<GamePiece> callback = null)
    {
        var boardView = GameBoardView.Instance;
        var board = gameMaster.Board;
        var cell = board[col, row];
        var location = new Location(col, row);
        // The piece is read from the cell view now, so that cell must already hold a piece, and it
        // is passed into pool creation.
        var piece = boardView[cell.Col, cell.Row].Piece;
        return Routine2.Serial(
                BattleWarmup.CreateCharaAssetPool(gameMaster.Battle.BattleID, card, region, region == gameMaster.PlayersRegion, reqDetailVeiw, reqSkillParticle, piece),
                Routine2.Func(() =>
                    {
                        var pool = BattleWarmup.RetrieveCharaAssetPool(gameMaster.Battle.BattleID, card.UqId);
                        var chara = pool.Chara;
                        boardView.AttachChara(location, chara, SubstanceMode.CAMERAZOOM);
                        // The second flag is true only when the card's region is the player's
                        // region.
                        piece.SetTrapStatus(card.Skill_Primary.IsTrap, region == gameMaster.PlayersRegion);
                    }),
                Routine2.Func(() =>
                    {
                        // The callback is optional; null skips it.
                        if (callback != null)
                        {
                            callback(piece);
                        }
                    }));
    }

    /// <summary>
    /// Does the model work first, then returns a routine for the view; both skills are registered
    /// directly whatever their type.
    /// </summary>
    public static IEnumerator SetPieceWithChara(GameMaster gameMaster, Region region, ImmutableCardModel card, int col, int row, bool reqSkillParticle = false, bool reqDetailVeiw = false, Action<GamePiece> callback = null)
    {
        var board = gameMaster.Board;
        var cell = board[col, row];
        cell.Region = region;
        cell.RegisterCard(card);
        var flipLines = new FlipLineList();
        flipLines.RegisterHead(cell);
        var location = new Location(col, row);
        card.Skill_Primary.SetLocation(location);
        card.Skill_Secondary.SetLocation(location);
        var primarySkill = card.Skill_Primary;
        primarySkill.Override_Condition_Start("AlwaysSuccess");
        gameMaster.TStateMachine.RegisterSkill(primarySkill);
        gameMaster.TStateMachine.RegisterSkill(card.Skill_Secondary);
        var curseExtractor = new CurseExtractor(gameMaster.TStateMachine, gameMaster.PlayersDeck, gameMaster.OpponentsDeck);
        var visitor = new ModelVisitor(region,
                                       card,
                                       gameMaster.PlayersDeck,
                                       gameMaster.OpponentsDeck,
                                       gameMaster.Board,
                                       gameMaster.Battle,
                                       gameMaster.PlayersRegion,
                                       gameMaster.OpponentsRegion,
                                       flipLines,
                                       99,
                                       gameMaster.PenetrateRegistory,
                                       gameMaster.ConfusionRegistry,
                                       gameMaster.ChargedValueRegistry,
                                       gameMaster.ProtectionCounter,
                                       null,
                                       null,
                                       null,
                                       curseExtractor);
        // Traversal happens at call time with a null trap combo manager, before the returned
        // routine is ever enumerated.
        gameMaster.TStateMachine.Traverse(visitor);
        var boardView = GameBoardView.Instance;
        // Stays null until the first Func step sets it from the pool; the callback step reads it
        // afterwards.
        GamePiece piece = null;
        return Routine2.Serial(
                BattleWarmup.CreateCharaAssetPool(gameMaster.Battle.BattleID, card, region, region == gameMaster.PlayersRegion, reqDetailVeiw, reqSkillParticle),
                Routine2.Func(() =>
                    {
                        var pool = BattleWarmup.RetrieveCharaAssetPool(gameMaster.Battle.BattleID, card.UqId);
                        // Unlike CreatePiece, the piece comes from the asset pool and replaces
                        // whatever the cell view held.
                        piece = pool.Piece;
                        var chara = pool.Chara;
                        boardView[cell.Col, cell.Row].Piece = piece;
                        boardView.AttachChara(location, chara, SubstanceMode.CAMERAZOOM);
                        piece.transform.localScale = new UnityEngine.Vector3(1.658385f, 1.658385f, 1.658385f);
                        piece.Thumb.Sync(true);
                        // The second trap-status flag is always false here, even for the player's
                        // own cards.
                        piece.SetTrapStatus(card.Skill_Primary.IsTrap, false);
                    }),
                Routine2.Func(() =>
                    {
                        if (callback != null)
                        {
                            callback(piece);
                        }
                    }));
    }

    /// <summary>
    /// Same call as BattleWarmup.CreateCharaAssetPool with the detail-view flag fixed at false.
    /// </summary>
    public static IEnumerator CreateCharaAssetPool(int battleId,
                                                   ICard card,
                                                   Region region,
                                                   bool isPlayersCard,
                                                   bool reqSkillParticle)
    {
        return BattleWarmup.CreateCharaAssetPool(battleId, card, region, isPlayersCard, false, reqSkillParticle);
    }

    /// <summary>
    /// Changes only the cell's region and its view piece, with no card and no skills.
    /// </summary>
    public static void SetPiece(GameMaster gameMaster, Region region, int col, int row)
    {
        var board = gameMaster.Board;
        var cell = board[col, row];
        // Set before the try, so the model region stays changed even if the view update throws.
        cell.Region = region;
        var piece = BattleObjectPool.PiecePool.New();
        piece.Region = cell.Region;
        var cellView = GameBoardView.Instance[cell.Col, cell.Row];
        try
        {
            // An existing piece is kept and the freshly pooled one is returned; for example, an
            // existing opponent piece with region = player flips to InvertRegion(opponent).
            if (cellView.HasPiece)
            {
                piece.ReturnToPool();
                if (cellView.Piece.Region != region)
                {
                    cellView.Piece.Flip(BattleUtils.InvertRegion(cellView.Piece.Region), UnityEngine.Vector3.up);
                }
            }
            else
            {
                cellView.Piece = piece;
            }
        }
        catch (Exception e)
        {
            // The exception is logged with col, row and region and is not rethrown.
            UnityEngine.Debug.LogError(string.Format("{0} {1} {2}\n{3}", col, row, region, e.ToString()));
        }
    }
}
