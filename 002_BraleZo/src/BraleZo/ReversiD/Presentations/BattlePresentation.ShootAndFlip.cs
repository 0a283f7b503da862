/*
 * Builds the battle animation for one shot that hits and flips a piece, and the protection and
 * counter effects shown while the attacker's damage goes into the HP bars. Nothing runs right
 * away: the methods return IEnumerator routines composed with Routine2, and most of them are built
 * lazily so that they read visitor state only when they start. PieceProtection and PieceCounter
 * put hooks into visitor.Hock_5A, keyed by the skill's board location, and queue tasks on the
 * visitor. ShootAndFlip runs a hook when its shot lands on that location. NormalATKTask and
 * CreateSkillDisplay later play the queued tasks around the physical and skill damage. The two
 * chains are linked through visitor.ATK_SKILL_Delay.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Map;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Models.Pieces;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
  public static partial class BattlePresentation
  {
    /// <summary>
    /// Returns one routine for the shot at the given cell. The hit sound and the shoot motion run
    /// side by side, and any protection or counter hook for the cell plays right after the motion.
    /// Then the piece is flipped unless a counter trap stopped it. A bonus multiplier appears for
    /// every shot except the first, and the last shot starts the avoid task.
    /// </summary>
    public static IEnumerator ShootAndFlip(PresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell, int idx, bool hasCounterTrap, bool isLastShoot)
    {
      var board = GameBoardView.Instance;
      var view = board[cell.Col, cell.Row];
      var piece = view.Piece;

      // The float cast keeps the division from truncating, so the hit sound can be picked by share
      // of total HP. For example, 40 damage against 100 HP gives 0.4, which is above 0.3 and picks
      // the large sound. A value of 0.2 picks the medium sound, and 0.15 or less picks the small
      // one.
      var dmgPerTotalHp = (float)mVisitor.TotalDMG_ToOpponent_WithProtection / mVisitor.Opponent_TotalHP;

      // Wrapped in Lazy so that the Hock_5A lookup, the bonus display and the avoid task are taken
      // from the visitor when the routine starts, not when ShootAndFlip is called. Hooks that
      // protection or counter skills register later can still be found this way.
      return Routine2.Lazy(() => Routine2.Serial(
        // 攻撃受け判定
        Routine2.Parallel(
          Routine2.Then(0.2f, Routine2.Func(() => AudioManager.PlayAudioEvent(dmgPerTotalHp>0.3f ? "sfx_btl006_l" : dmgPerTotalHp > 0.15f ? "sfx_btl006_m" : "sfx_btl006_s", false))),
          Routine2.Serial(
            // 被弾モーション
            visitor.Chara.Shoot(idx, piece.transform.position, !hasCounterTrap, piece.IsSecret),

            // 被攻撃トラップ演出
            Routine2.Lazy(() => !visitor.Hock_5A.ContainsKey(cell.Location)
              ? Routine2.Empty()
              : visitor.Hock_5A[cell.Location](cell.Location))
            )),
        // ピースひっくり返り演出
        Routine2.Func(() =>
        {
          // A counter trap means the piece survives the shot, so the flip and all the cleanup
          // below are skipped.
          if (!hasCounterTrap)
          {
            KillFlippedChara(visitor, mVisitor, rVisitor, cell);
          }
        }),
        // 盤面ボーナス表示
        (idx == 0)
            ? Routine2.Empty()
            : Routine2.Lazy(() => visitor.ATKDisp.GetExpression(ExpressionType.BONUS).Multiple(Battle.FLIP_BONUS, true)),
        // キャラ誘発終了後、回避表示終了しなかったらここで終了させる
        !isLastShoot ? Routine2.Empty()
          : Routine2.Func(() => UnityUtils.StartCoroutine(Routine2.Then(0.2f, visitor.AvoidTask)))
      ));
    }

    /// <summary>
    /// Runs at once, with no routine. It flips the piece on the view toward the flip-list head's
    /// region, then tears down everything attached to that piece on the board: chara, skill
    /// particles, interactions, pooled assets, board particles and voice.
    /// </summary>
    public static void KillFlippedChara(PresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell)
    {
      var board = GameBoardView.Instance;
      var view = board[cell.Col, cell.Row];
      var piece = view.Piece;
      var lines = visitor.Flist;

      var head = lines.Head;

      // The flip direction comes from the first flip line that contains this cell. A cell that
      // sits on more than one line takes the direction of whichever line comes first in
      // visitor.Flist.Lines.
      var dir = lines.Lines.FirstOrDefault(line => line.Contains(cell)).Direction;

      // キャラ死亡
      piece.Flip(head.Region, dir);
      view.RemoveCharaAndSkillParticles();

      // pieceの他の表示の処理
      PieceInteractionProxy.Instance.DestoryBoardPieceInteraction(piece.gameObject);
      // The battle's asset pool entry for this card is released, keyed by battle ID and the
      // piece's unique card ID.
      BattleWarmup.RemoveCharaAssetPool(mVisitor.Battle.BattleID, piece.CardUqId);


      // BFId
      ParticleManager.Instance.DestroyBoardParticle(cell.Location);

      AudioManager.PlayAudioEvent("sfx_btl004", false);

      // boice
      if (piece.HasRichVoice)
      {
        // The damage voice only plays for pieces with a rich voice. The voice is then removed from
        // the piece after it plays.
        AudioUtils.PlayBattleVoice(piece.VoiceId, "damage");
        piece.RemoveVoice(); // 一応

      }
    }



    /// <summary>
    /// Prepares protection effects for a skill and returns an empty routine. All visible work is
    /// deferred: the skill-protection icon is queued on the visitor, the physical protection amount
    /// goes to the skill display, and the show/hide display becomes a hook that ShootAndFlip plays
    /// when this location is shot.
    /// </summary>
    public static IEnumerator PieceProtection(PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
    {
      // Picks the UI of the side being hit. On the player's turn that is the enemy UI, and on the
      // enemy's turn it is the player UI.
      var ui = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
      bool atkProtection = (skill.GetSkillCalcMethod<ByTotalDamaged>() != null);
      bool skillProtection = (skill.GetSkillCalcMethod<BySkillDamaged>() != null);
      bool physicalProtection = (skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null);




      // Each calc method is checked in a fixed order, and the first one found decides the type.
      // ByTotalDamaged means BOTH, even when the other two are also present. BySkillDamaged alone,
      // or with physical, means SKILL, and ByPhysicalDamaged alone means ATK.
      var protectionType = atkProtection                                       // atkProtection
                           ? ProtectionType.BOTH
                           : skillProtection                                   // skillProtection
                             ? ProtectionType.SKILL
                             : physicalProtection                              // physicalProtection
                               ? ProtectionType.ATK
                               : ProtectionType.NONE;

      var protectionDispTask = Routine2.Empty();
      // ATKディスプレイにエフェクト挿入
      if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
      {
        visitor.AddSkillProtectionTask(Routine2.Func(() => ui.AddProtection(protectionType, false)));
      }

      // A penetrating attack skips physical protection. No amount is added and
      // HasPhysicalProtection stays as it was, though skill protection above is still queued.
      if (!modelVisitor.IsPenetrating)
      {
        if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
        {
          // The protection amount is looked up by the skill's UqId combined with its IsPrimary
          // flag. The same skill can therefore keep separate entries as primary and non-primary.
          var dmg = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
          SkillDisplayPresentation.AddPhysicalProtection(dmg);
          visitor.HasPhysicalProtection = true;
        }
      }
      // SkillDispプロテクション処理
      var skillDisp = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, modelVisitor) as SkillDisplay;
      // If the created display is not a SkillDisplay, the cast yields null. The hook then replays
      // only an empty routine.
      if (skillDisp != null)
      {
        skillDisp.AddToDisplayList(true, Layer.OVERLAY);

        protectionDispTask = Routine2.Serial(
          skillDisp.Show(),
          skillDisp.Hide(),
          Routine2.Func(skillDisp.Destroy)
          );
      }

      // keyはフックの順番を後からでも入れかえれるために必要(例、骸)
      // key重複したら以下のディクショナリのaddで失敗する。
      // 精霊召喚キャラとキャラの旗取りスキルがほぼ同時発動したときにありえる。その場合挙動が不安定だが、それもしょうがないし分岐をいたるところにいれたくないので無視する。
      visitor.Hock_5A.Add(skill.Location, _ =>
      {
        return Routine2.Serial(
          protectionDispTask
          // protection演出
        );
      });

      // The hook registered above, not this return value, carries the display animation.
      return Routine2.Empty();
    }

    /// <summary>
    /// Sets up the counter effects for a skill and returns an empty routine. The protection type is
    /// decided exactly as in PieceProtection. It chooses which counter-damage displays get queued:
    /// physical for ATK or BOTH, skill damage for SKILL or BOTH. It also registers a hook that
    /// shows the protection icon and the break particle when this location is shot.
    /// </summary>
    public static IEnumerator PieceCounter(PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
    {
      var ui = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
      bool atkProtection = (skill.GetSkillCalcMethod<ByTotalDamaged>() != null);
      bool skillProtection = (skill.GetSkillCalcMethod<BySkillDamaged>() != null);
      bool physicalProtection = (skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null);

      var protectionType = atkProtection                                       // atkProtection
                           ? ProtectionType.BOTH
                           : skillProtection                                   // skillProtection
                             ? ProtectionType.SKILL
                             : physicalProtection                              // physicalProtection
                               ? ProtectionType.ATK
                               : ProtectionType.NONE;

      // ATKディスプレイにダメージエフェクト挿入
      if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
      {
        AddCounterDMGEffect(visitor, modelVisitor, skill, SkillDisplayType.COUNTER_ATK);
      }
      if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
      {
        AddCounterDMGEffect(visitor, modelVisitor, skill, SkillDisplayType.COUNTER_SKILLDMG);
      }

      // As with PieceProtection, a second skill at the same location makes this Add fail. The
      // flipLoc argument is not used here.
      visitor.Hock_5A.Add(skill.Location, flipLoc =>
      {
        return Routine2.Parallel(
          ui.AddProtection(protectionType, true),
          BreakParticle(skill)
        ).EndTime(0.01f);
      });

      return Routine2.Empty();
    }




    /// <summary>
    /// Queues one counter-damage display routine on the visitor, on the physical list or the skill
    /// list depending on dispType. Any other dispType is ignored.
    /// </summary>
    private static void AddCounterDMGEffect(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, SkillDisplayType dispType)
    {
      // Computed before the new task is queued. It is true only when a task of the same kind
      // already exists, so only the second and later counters of a kind get a random offset in
      // CounterTask.
      var isMultiple = (
        (dispType == SkillDisplayType.COUNTER_ATK && visitor.PhysicalCounterDamageTask != null)
        || (dispType == SkillDisplayType.COUNTER_SKILLDMG && visitor.SkillCounterDamageTask != null)
        );

      // Lazy postpones the HP checks and the display creation in CounterTask until the queued task
      // is actually played.
      var counterTask = Routine2.Lazy(() => CounterTask(visitor, mVisitor, skill, dispType, isMultiple));

      switch (dispType)
      {
        case SkillDisplayType.COUNTER_ATK:
          // A penetrating attack gets no physical counter display. Skill counters below are queued
          // either way.
          if (!mVisitor.IsPenetrating)
          {
            visitor.AddPhysicalCounterDamageTask(counterTask);
          }
          break;
        case SkillDisplayType.COUNTER_SKILLDMG:
          visitor.AddSkillCounterDamageTask(counterTask);
          break;
      }
    }

    /// <summary>
    /// Creates a counter-damage display over an HP bar and moves it into the bar. The bar used is
    /// the enemy's on the player's turn and the player's otherwise. A skill-damage counter shows
    /// nothing if the opponent is already at 0 HP after skill damage, or if no skill damage went
    /// through protection.
    /// </summary>
    private static IEnumerator CounterTask(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill,
      SkillDisplayType dispType, bool isMultiple)
    {
      // スキル被ダメカウンターに関しては、カウンター後にHP小さいとき
      // そもそもスキル被ダメしてないとき、に表示しない
      if (dispType == SkillDisplayType.COUNTER_SKILLDMG)
      {
        if (mVisitor.Opponent_CurrentHP_AfterSkillDMG <= 0
          || mVisitor.SkillDMG_WithProtection <= 0)
        {
          return Routine2.Empty();
        }
      }

      var skillDisp = SkillDisplayPresentation.CreateSkillDisplay(dispType, skill, mVisitor) as SkillDisplay;
      var hpbar = !mVisitor.IsPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
      // Takes the top centre of the HP bar in the bar parent's coordinates, converts it to global
      // coordinates, and then converts it into the display parent's local space. The display then
      // starts right above the bar.
      var location = skillDisp.parent.globalToLocal(hpbar.parent.localToGlobal(new Vector2(hpbar.x + hpbar.width / 2, hpbar.y)));
      // A repeated counter is moved by up to 30 units left or right and up to 30 units along y.
      // This keeps stacked counter numbers from lying exactly on top of each other.
      skillDisp.Location = isMultiple ? location + new Vector2(UnityEngine.Random.Range(-30f, 30f), UnityEngine.Random.Range(0f, 30f)) : location;
      Overlay2DCamera.AddToDisplayList(skillDisp, true, Layer.OVERLAY);

      return Routine2.Serial(
        // 表示
        skillDisp.Show(),

        // 移動
        skillDisp.GoToHPBar(0, 0)
      );
    }


    /// <summary>
    /// Plays the "B_PR2" board effect and its sound at the skill's cell. This happens only for
    /// skills whose definition is a piece-flipped trigger and that are not traps. Every other skill
    /// gets an empty routine.
    /// </summary>
    private static IEnumerator BreakParticle(ISkill skill)
    {
      return
        !SkillUtils.IsPieceFlippedTrigger(skill.SkillDef) // ピースめくられ誘発以外
        || skill.IsTrap // トラップ
        ? Routine2.Empty() : Routine2.Parallel(
          ParticleManager.Instance.ShowOnBoardFX("B_PR2",
            GameBoardView.Instance.GetCellByLocation(skill.Location),
            new Vector3(0, 0, 0), new Vector3(1, 1, 1),
            Quaternion.identity,
            skill.UqId, true
          ),
          Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl019", false))

        );
    }


    /// <summary>
    /// The physical attack chain. The ATK total is calculated, protection and counter traps play,
    /// and the ATK value moves to the HP bar. Queued physical counter damage plays last. Lazy makes
    /// the chain read tasks that were added to the visitor after this method is called.
    /// </summary>
    private static IEnumerator NormalATKTask(PresentationVisitor visitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
    {
      // 左辺の表示終了を待ってからダメージを減算
      return Routine2.Lazy(() =>
        Routine2.Serial(
          visitor.ATKDisp.Calc(),
          visitor.PhysicalProtectionTrapTask ?? Routine2.Empty(),
          visitor.PhysicalCounterTrapTask ?? Routine2.Empty(),
          LetAtkGoToHPBar(visitor, rVisitor, mVisitor),
          visitor.PhysicalCounterDamageTask ?? Routine2.Empty()
        )
      );
    }

    /// <summary>
    /// Runs the physical attack chain and the skill damage chain in parallel. The skill chain waits
    /// until LetAtkGoToHPBar has set ATK_SKILL_Delay, then shows the skill damage. It moves the
    /// non-drain damage to the HP bar, then handles drain displays last. Each later stage is
    /// skipped if a counter would already have ended the game.
    /// </summary>
    public static IEnumerator CreateSkillDisplay(ModelVisitor modelVisitor, PresentationVisitor visitor, RoutingVisitor rVisitor, IEnumerable<ISkillDisplay> sv)
    {
      // ヒットしたスキルのダメージ表示を作成
      var displays = new List<ISkillDisplay>();
      var drainDisplays = new List<ISkillDisplay>();
      var atkTask = NormalATKTask(visitor, rVisitor, modelVisitor);

      var skillTask = Routine2.Lazy(() => Routine2.Serial(
        // スキルダメ受け判定まで待つ演出
        WaitATKFix(visitor),

        Routine2.Parallel(sv.Select(skillDisp =>
        {
          // Every element of sv is cast to DamageDisplay to read its type. Drain displays are held
          // back in drainDisplays and are only shown once counters are resolved. All others are
          // shown now and gathered in displays for the steps below.
          var type = (skillDisp as DamageDisplay).SkillType;
          if (type == SkillType.DRAIN)
          {
            drainDisplays.Add(skillDisp);
            return Routine2.Empty();
          }
          displays.Add(skillDisp);
          return skillDisp.Show();
        })),
        Routine2.Parallel(displays.Select(disp => disp.EnhanceExpressions)), // 数字値のエフェクト化
        Routine2.Parallel((displays.Count(disp => disp.HasOnBoardEffect) > 0) ? BoardFx(displays) : Routine2.Empty()),
        visitor.SkillProtectionTask ?? Routine2.Empty(),
        visitor.SkillCounterTrapTask ?? Routine2.Empty(),
        modelVisitor.Self_CurrentHP_AfterPhysicalCounterDMG > 0 // カウンター受け終わってPhysical反射跳ね返し受けてgameoverになる場合を除外
          ? Routine2.Serial(
            // スキルダメ減算演出まで待つ演出
            Routine2.Lazy(() => {
              // ATK_SKILL_Delay is compared with Time.time, so it holds an absolute time. For
              // example, a delay of 12.5 at time 12.1 waits 0.4 seconds, and a delay already in
              // the past waits for nothing.
              var time = Time.time;
              return (time < visitor.ATK_SKILL_Delay)
                ? Routine2.Wait(visitor.ATK_SKILL_Delay - time)
                : Routine2.Empty();
            }),
            Routine2.Parallel(displays.Select(skillDisp => skillDisp.GoToHPBar(0, 0))),
            visitor.SkillCounterDamageTask ?? Routine2.Empty(),
            modelVisitor.Self_CurrentHP_AfterSkillCounterDMG > 0 // カウンター受け終わってskillcounter受けてgameoverになる場合を除外
              ? Routine2.Serial(
                Routine2.Parallel(drainDisplays.Select(disp => disp.Show())),
                Routine2.Parallel(drainDisplays.Select(disp => disp.EnhanceExpressions)), // 数字値のエフェクト化
                Routine2.Parallel((drainDisplays.Count(disp => disp.HasOnBoardEffect) > 0) ? BoardFx(drainDisplays) : Routine2.Empty()),
                modelVisitor.IsUndeadTurn ? Routine2.Lazy(() => Routine2.Parallel(drainDisplays.Select(skillDisp => skillDisp.DrainToPoison()))) : Routine2.Empty(),
                Routine2.Parallel(drainDisplays.Select(skillDisp => skillDisp.GoToHPBar(0, 0)))
                )
              : Routine2.Empty()
          )
          : Routine2.Empty()
      ));

      // Built lazily, so neither chain is started until the returned routine itself runs.
      return Routine2.Lazy(() => Routine2.Parallel(
        atkTask,
        skillTask
      ));
    }

    /// <summary>
    /// ATK_SKILL_Delay is set first, before the ATK display moves. This ordering releases
    /// WaitATKFix in the skill chain. On a penetrating attack, the shock-wave effect plays
    /// alongside the move.
    /// </summary>
    private static IEnumerator LetAtkGoToHPBar(PresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
    {
      return Routine2.Serial(
        Routine2.Func(() => pVisitor.SetATK_SKILL_Delay(rVisitor)),
        Routine2.Parallel(
          pVisitor.ATKDisp.GoToHPBar(0, 0),
          (mVisitor.IsPenetrating)
            ? PenetrateEffect.ChangeToShockWave()
            : Routine2.Empty()
        )
      );
    }

    /// <summary>
    /// A delay of 0 means "not yet set". The loop yields one frame at a time until ATK_SKILL_Delay
    /// becomes nonzero. In this document the only step that sets it is SetATK_SKILL_Delay in
    /// LetAtkGoToHPBar.
    /// </summary>
    private static IEnumerator WaitATKFix(PresentationVisitor pVisitor)
    {
      while (pVisitor.ATK_SKILL_Delay == 0)
      {
        yield return null;
      }
    }

    /// <summary>
    /// Plays each display's on-board effect, using the routine from that display's
    /// DamageDisplay.Calc. After all of them finish, it runs Calc again through ICalculatable. Each
    /// element must be both a DamageDisplay and an ICalculatable, or the casts fail.
    /// </summary>
    private static IEnumerator BoardFx(IEnumerable<ISkillDisplay> displays)
    {
      return Routine2.Lazy(() => Routine2.Parallel(
        Routine2.Serial(
          Routine2.Parallel(displays.Select(skillDisp => skillDisp.FxOnBoard(((DamageDisplay)skillDisp).Calc()))),
          Routine2.Parallel(displays.Cast<ICalculatable>().Select(calculatable => calculatable?.Calc() ?? Routine2.Empty()))
        )
      ));
    }
  }
}
