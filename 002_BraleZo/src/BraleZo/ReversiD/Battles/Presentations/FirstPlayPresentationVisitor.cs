/*
 * Adds tutorial steps to battle presentations, keyed by presentation code and turn count.
 * AddPresentation sends each incoming presentation through GetRoutine, which picks an FP_ handler
 * by code. That handler wraps the original in Routine2 serial or parallel sequences that add
 * messages, taps, pointers, piece locks, titles and log calls. Most extra steps apply only to
 * tutorial codes 0 to 2, but "3A" wraps the presentation for every code. Some steps start detached
 * coroutines through UnityUtils.StartCoroutine, so they outlive the returned sequence. The static
 * pieceSelected and PutPieceTask, and the fields waitingAuraLabel and detail, carry state between
 * those coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Tutorial;
using BraleZo.ReversiD.Tutorial.Presentations;
using BraleZo.ReversiD.Tutorial.Views;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using Routine2 = BraleZo.ReversiD.Utils.Routine2;

namespace BraleZo.ReversiD.Battles.Presentations
{
    /// <summary>
    /// Overrides AddPresentation so that every presentation goes through tutorial routing before it
    /// reaches the base implementation.
    /// </summary>
    public class FirstPlayPresentationVisitor : PresentationVisitor
    {
        /// <summary>
        /// Gates AuraLabelStopper. The stopper sets it to true when it starts, and the last steps
        /// of the tutorial-2, turn-5 "2B" sequence set it to false, which releases the stopper.
        /// </summary>
        bool waitingAuraLabel = true;

        /// <summary>
        /// Set by ShowCharaDetail and read by HideCharaDetail, so HideCharaDetail must be called
        /// after ShowCharaDetail or this is still null.
        /// </summary>
        private CharaDetail detail;

        public FirstPlayPresentationVisitor(int battleId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase, BattleInitialInfo battleEnv) : base(battleId, fList, isPlayersTurn, isDrawPhase, battleEnv)
        {
        }

        /// <summary>
        /// Half the stage width, used as the x coordinate for messages centred across the screen.
        /// </summary>
        private static float HorizonalCenter()
        {
            return UniSWFUtils.StageRef.screenWidth / 2f;
        }

        private static float VerticalCenter()
        {
            return UniSWFUtils.StageRef.screenHeight / 2f;
        }

        private static Vector2 ScreenCenter()
        {
            return new Vector2(HorizonalCenter(), VerticalCenter());
        }

        /// <summary>
        /// Converts p's position from its parent's local space into global stage coordinates, so p
        /// must already have a parent.
        /// </summary>
        private static Vector2 GetGlobalUIPosition(DisplayObject p)
        {
            return p.parent.localToGlobal(new Vector2(p.x, p.y));
        }

        /// <summary>
        /// The tutorial code is worked out again on every call, so the routing always follows the
        /// current game-mode settings.
        /// </summary>
        public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            var routine = GetRoutine(at, presentation, turnCount, GetTutorialCode(), visitor);
            base.AddPresentation(at, routine, turnCount, visitor);
        }

        /// <summary>
        /// Maps the game mode and battle id to a tutorial code. For example, how-to mode with
        /// _battleId 2 gives 2, _battleId 5 gives 3, and first-play mode gives 0 for any battle.
        /// The handlers have no branch for code 3, so it mostly leaves presentations unchanged.
        /// </summary>
        private int GetTutorialCode()
        {
            if (ApplicationSettings.IsGameModeFirstPlay)
            {
                // ファーストプレイのチュートリアル(対象バトルはなし)
                return 0;
            }
            else if (ApplicationSettings.IsGameModeHowToBattle)
            {
                if (_battleId == 1)
                {
                    // バトルチュートリアル: 第1戦
                    return 1;
                }
                else if (_battleId == 2)
                {
                    // バトルチュートリアル: 第2戦
                    return 2;
                }
                // バトルチュートリアル: 第3戦以降
                return 3;
            }
            else
            {
                // 初回プレイ以外通常ゲーム
                return 3;
            }
        }

        /// <summary>
        /// The code must match a case exactly; any other code returns the presentation unchanged.
        /// </summary>
        private IEnumerator GetRoutine(string at, IEnumerator presentation, int turnCount, int tutorial, RoutingVisitor visitor)
        {
            switch (at)
            {
                // 紅軍タイターン
                case "2A":
                    return FP_2A(presentation, turnCount, tutorial);
                
                // 紅軍アーチャーターン
                case "2B":
                    return FP_2B(presentation, turnCount, tutorial);
                
                // 紅軍キャスターターン
                case "2K":
                    return FP_2K(presentation, turnCount, tutorial, visitor);
                
                // 蒼軍アーチャーターン
                case "3A":
                    return FP_3A(presentation, turnCount, tutorial);
                
                // 紅軍モードターン
                case "7E":
                    return FP_7E(presentation, turnCount, tutorial);
            }

            return presentation;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the flag is set for tutorial 0 or for tutorial 1
        /// before turn 6. For example, tutorial 1 turn 5 sets it and turn 6 does not. It is set
        /// when the routine is built, not when it runs.
        /// </summary>
        private IEnumerator FP_2A(IEnumerator presentation, int turnCount, int tutorial)
        {
            if (tutorial < 1 || tutorial == 1 && turnCount < 6)
            {
                CharaDetailPresentation.IsPrevent = true;
            }

            // In first play, turn 11 logs before the presentation and turn 12 passes through
            // unchanged, leaving its tutorial steps to FP_2K.
            if (tutorial == 0)
            {
                // 背面に配置されたキャラクターの説明表示後
                if (turnCount == 11)
                {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_BATTLE_START, true),
                        presentation
                    );
                }
                
                // 敵が配置したキャラクターの詳細を表示するのでプレゼンをスキップ
                if (turnCount == 12)
                {
                    return presentation;
                }
            }

            // 007バトルチュートリアル
            if (tutorial == 1)
            {
                // 007初期配置表示後
                if (turnCount == 1)
                {
                    // The log call runs first, then the start event is sent, then the presentation
                    // plays.
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_START, true),
                        Routine2.Func(() =>
                        {
                            // 007バトルチュートリアル開始
                            AdLogger.SendStartFirstPlay();
                        }),
                        presentation
                    );
                }
                // キャスターキャラのモードターン後
                if (turnCount == 3)
                {
                    // InsertTitleView shows the title card for this turn before the wrapped
                    // presentation plays.
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_1, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }
                if (turnCount == 5)
                {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_2, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }
            }

            // 第2戦バトルチュートリアル
            if (tutorial == 2)
            {
                // 第2戦初期配置表示後
                if (turnCount == 1)
                {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_3, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }

                // サポーターのモードターン後
                if (turnCount == 3)
                {
                    // Turn 3 of battle 2 adds nothing at this code; its piece lock comes from
                    // FP_2K.
                    return presentation;
                }
                
                // リペアのモードターン後
                if (turnCount == 5)
                {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_4, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }
            }
            
            return presentation;
        }

        /// <summary>
        /// Adds steps only for tutorial 2, turn 5; every other case passes through unchanged.
        /// </summary>
        private IEnumerator FP_2B(IEnumerator presentation, int turnCount, int tutorial)
        {
            // 第2戦のリペアのモードターン後
            if (tutorial == 2 && turnCount == 5)
            {
                // piece and piecePos are captured by the closures below. They are filled in when
                // the Func step runs and read later by the Lazy steps, so the messages use the
                // piece's position at that moment rather than when the sequence was built.
                var piecePos = Vector2.zero;
                
                BackStagePiece piece = null;

                ((PlayerUI)PlayerUI.Instance).AuraDispInsertProcess = AuraLabelStopper(); 
                
                // The presentation runs in parallel with a Then branch (0.4f). That branch
                // resolves the piece of status display 2, shows the first message 120 units above
                // it and waits for a tap. After that come the second message, another tap, the
                // release of the aura stopper and the removal of the UI.
                return Routine2.Serial(
                    Routine2.Parallel(
                        presentation,
                        Routine2.Then(
                            0.4f,
                            Routine2.Func(() =>
                            {
                                piece = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[2].UqID) as BackStagePiece;
                                piecePos = GetGlobalUIPosition(piece);
                            }),
                            Routine2.Lazy(() =>
                            {
                                // A Parallel with a single child runs just that message.
                                return Routine2.Parallel(
                                    FirstPlayUIPresentation.ShowMessage(piecePos + new Vector2(0, -120), "2_5_2c_1", true)
                                );
                            }),
                            FirstPlayUIPresentation.WaitStageTap(false)
                        )
                    ),
                    Routine2.Lazy(() =>
                    {
                        return FirstPlayUIPresentation.ShowMessage(piecePos + new Vector2(0, -120), "2_5_2c_2", true);
                    }),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    Routine2.Func(() =>
                    {
                        // Clearing the flag ends AuraLabelStopper's loop; without this step the
                        // stopper would yield forever.
                        waitingAuraLabel = false;
                    }),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
            }
            
            return presentation;
        }

        /// <summary>
        /// Yields once per frame while the flag stays true. Because the flag is reset to true on
        /// start, each new stopper waits for its own release.
        /// </summary>
        public IEnumerator AuraLabelStopper()
        {
            waitingAuraLabel = true;
            while (waitingAuraLabel)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The message is centred horizontally at y = ui.y − ui.height − 10. For example, ui.y 900
        /// and height 200 give 690. This overload passes false to WaitStageTap.
        /// </summary>
        private IEnumerator GetMessagePresentation(string label)
        {
            var ui = PlayerUI.Instance as DisplayObjectContainer;
            return Routine2.Parallel(
                FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), ui.y - ui.height - 10), label, true),
                FirstPlayUIPresentation.WaitStageTap(false)
            );
        }

        /// <summary>
        /// Same placement as the label-only overload, but x follows the piece's global position and
        /// WaitStageTap gets true.
        /// </summary>
        private IEnumerator GetMessagePresentation(string label, BackStagePiece piece)
        {
            var pos = GetGlobalUIPosition(piece);
            var ui = PlayerUI.Instance as DisplayObjectContainer;
            return Routine2.Parallel(
                FirstPlayUIPresentation.ShowMessage(new Vector2(pos.x, ui.y - ui.height - 10), label, true),
                FirstPlayUIPresentation.WaitStageTap(true)
            );
        }

        /// <summary>
        /// Expects card to be an ImmutableCardModel. Initialize runs as soon as this method is
        /// called, which is when the sequence is built, and only the returned Show animation (0.4f)
        /// is deferred.
        /// </summary>
        private IEnumerator ShowCharaDetail(ICard card)
        {
            var immutableCard = card as ImmutableCardModel;
            detail = CharaDetail.Instance.Initialize(
                immutableCard.Name_JP,
                immutableCard.CardType,
                immutableCard.Tribe,
                immutableCard.SkillType_Primary,
                immutableCard.SkillID_Primary,
                immutableCard.SkillLevel_Primary,
                immutableCard.MaxSkillLevel_Primary,
                immutableCard.Skill_Primary.CompleteDescription,
                immutableCard.SkillType_Secondary,
                immutableCard.SkillID_Secondary,
                immutableCard.SkillLevel_Secondary,
                immutableCard.MaxSkillLevel_Secondary,
                immutableCard.Skill_Secondary.CompleteDescription
            );
            return detail.Show(0.4f);
        }

        private IEnumerator HideCharaDetail()
        {
            // Calls detail.Hide() immediately. At the turn-5 call site this is safe only because
            // C# evaluates arguments left to right, so ShowCharaDetail has already set detail.
            return detail.Hide();
        }

        /// <summary>
        /// First play at turn 12 uses FirstBattle2K with status display 2; tutorials 1 and 2 add
        /// lock and message steps on turns 1, 3 and 5.
        /// </summary>
        private IEnumerator FP_2K(IEnumerator presentation, int turnCount, int tutorial, RoutingVisitor visitor)
        {
            if (tutorial == 0 && turnCount == 12)
            {
                const int pieceIndex = 2;
                return FirstBattle2K(presentation, turnCount, tutorial, pieceIndex);
            }

            // 007バトルチュートリアル
            if (tutorial == 1)
            {
                // 007紅軍初期配置表示後
                if (turnCount == 1)
                {
                    // WaitYOURTURN reads TurnStartDisplay.Counter now and finishes at once. The
                    // two messages and the lock on piece 1 run only after the counter changes, in
                    // a detached coroutine.
                    return Routine2.Serial(
                        presentation,
                        AllPieceLock(),
                        GetTitleView(turnCount, tutorial),
                        WaitYOURTURN(TurnStartDisplay.Counter, Routine2.Serial(
                            GetMessagePresentation("1_1_2k_1"),
                            Routine2.Parallel(
                                GetMessagePresentation("1_1_2k_2"), 
                                FirstPlayUIPresentation.ShowPointerATKs()
                            ),
                            FirstPlayUIPresentation.RemoveAllUI(),
                            BackStagePieceLock(1, turnCount, tutorial)
                        ))
                    );
                }

                // 紅軍モードターン後
                if (turnCount == 3)
                {
                    // Locks every piece except status display 2's piece and starts its
                    // guided-selection tasks, without forcing the selection.
                    return Routine2.Serial(
                        presentation,
                        ExecPieceLock(turnCount, tutorial, 2)
                    );
                }
                
                // 紅軍ターン後
                if (turnCount == 5)
                {
                    // The piece is resolved when the sequence is built, unlike "2B", which
                    // resolves it at run time.
                    var piece = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[1].UqID) as BackStagePiece;
                    
                    // Points at the skill icon while the first message shows, then shows the
                    // second message alongside the card detail, hides the detail, and locks on
                    // piece 1.
                    return Routine2.Serial(
                        presentation,
                        Routine2.Parallel(
                            ShowIconPointer(1, "skill"),
                            GetMessagePresentation("1_5_2k_1", piece)
                        ),
                        FirstPlayUIPresentation.RemovePointer(),
                        Routine2.Parallel(
                            GetMessagePresentation("1_5_2k_2", piece),
                            ShowCharaDetail(BackstagePresentation.PlayerBS.GetCardByUqID(piece.CardUqId))
                        ),
                        HideCharaDetail(),
                        ExecPieceLock(turnCount, tutorial, 1)
                    );
                }
            }

            // 第2戦バトルチュートリアル
            if (tutorial == 2)
            {
                // 第2戦初期配置表示後
                if (turnCount == 1)
                {
                    // Locks every piece, then, once the next turn start changes the counter, locks
                    // on piece 2 and starts its guidance.
                    return Routine2.Serial(
                        presentation,
                        AllPieceLock(),
                        WaitYOURTURN(TurnStartDisplay.Counter, BackStagePieceLock(2, turnCount, tutorial))
                    );
                }

                // サポーターのモードターン後
                if (turnCount == 3)
                {
                    return Routine2.Serial(
                        presentation,
                        ExecPieceLock(turnCount, tutorial, 2)
                    );
                }
                
                // リペアのターン後
                if (turnCount == 5)
                {
                    // Points at the attack displays, then at piece 2, then shows a centred end
                    // message with the aura display hidden and an empty mask rect. Finally it
                    // re-enables character detail, sets the battle-end task, and hooks the aura
                    // pieces.
                    return Routine2.Serial(
                        presentation,
                        Routine2.Parallel(
                            FirstPlayUIPresentation.ShowPointerATKs(),
                            GetMessagePresentation("2_5_2c_3")
                        ),
                        Routine2.Parallel(
                            FirstPlayUIPresentation.RemovePointer(),
                            GetMessagePresentation("2_5_2c_4", PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[2].UqID) as BackStagePiece)
                        ),
                        Routine2.Parallel(
                            Routine2.Func(() =>
                            {
                                // The aura display is hidden only while the full-screen message is
                                // shown; it is made visible again after the tap.
                                AuraDisplay.Visible = false;
                            }),
                            FirstPlayUIPresentation.SetMaskByRect(new Rect()),
                            FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "2_5_end", true, new Vector2(0, 34))
                        ), 
                        FirstPlayUIPresentation.WaitStageTap(),
                        FirstPlayUIPresentation.RemoveAllUI(),
                        Routine2.Func(() =>
                        {
                            AuraDisplay.Visible = true;
                        }),
                        Routine2.Func(() =>
                        {
                            // 敵軍の効果のオーラ表示のマスク処理
                            CharaDetailPresentation.IsPrevent = false;
                            
                            // 勝敗決定後の処理を追加
                            BattleEndState.ExtraEndingTask = HowToBattleEnd;
                            
                            // Pairs each backstage entry with its index and assumes entry i
                            // matches interaction instance i. Only cards whose primary skill is an
                            // aura get the callback.
                            visitor.Deck_Self.BackStage.AllEntries
                                .Select((card, index) => new {card, index})
                                .ToList().ForEach(obj =>
                                {
                                    if (obj.card.Skill_Primary.IsAura)
                                    {
                                        var interaction = PieceInteractionProxy.Instance.GetInstanceByIndex(obj.index);
                                        interaction.AddSelectedCallback((pieceInteraction, piece) => OnClickAuraPiece(pieceInteraction, piece));
                                    }
                                });
                        })
                    );
                }
            }

            return presentation;
        }

        /// <summary>
        /// Removes every selected callback first, so the aura message plays once however many aura
        /// pieces were hooked. Character detail is hidden and blocked while the message shows, then
        /// allowed again.
        /// </summary>
        void OnClickAuraPiece(PieceInteraction interaction, IBackStagePiece piece)
        {
            PieceInteractionProxy.Instance.RemoveAllSelectedCallback();
            UnityUtils.StartCoroutine(Routine.Lazy(()  => Routine2.Serial(
                Routine2.Func(() =>
                {
                    CharaDetailPresentation.Hide();
                    CharaDetailPresentation.IsPrevent = true;
                }),
                GetMessagePresentation("2_5_aura"),
                FirstPlayUIPresentation.RemoveAllUI(),
                Routine2.Func(() =>
                {
                    CharaDetailPresentation.IsPrevent = false;
                })
            )));
        }

        /// <summary>
        /// The returned step finishes immediately, so an outer Serial goes on without waiting; the
        /// real wait happens in AfterYOURTURN as a separate coroutine.
        /// </summary>
        private IEnumerator WaitYOURTURN(int currentCounter, IEnumerator afterTask)
        {
            return Routine2.Func(() =>
            {
                UnityUtils.StartCoroutine(AfterYOURTURN(currentCounter, afterTask));
            });
        }

        /// <summary>
        /// Polls at the end of each frame until the counter differs from the captured value, then
        /// runs afterTask as its own coroutine and waits for it to finish.
        /// </summary>
        IEnumerator AfterYOURTURN(int currentCounter, IEnumerator afterTask)
        {
            while (TurnStartDisplay.Counter == currentCounter)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return UnityUtils.StartCoroutine(afterTask);
        }
        
        // ホームへ戻ったバトル
        private IEnumerator FirstBattle2K(IEnumerator presentation, int turnCount, int tutorial, int pieceIndex)
        {
            return Routine2.Serial(
                presentation,
                AllPieceLock(),
                Routine2.Wait(0.1f),
                FirstPlayUIPresentation.ShowRevengeBalloon(),
                FirstPlayUIPresentation.RemoveRevengeBalloon(),
                Routine2.Func(() =>
                {
                    PlayerUI.Instance.LockPiecesExcept(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID, false);
                }),
                ForceSelectPiece(pieceIndex),
                Routine2.Wait(0.5f),
                Routine.Func(RemoveCursor),
                FirstPlayUIPresentation.ShowHandCursor(GetTargetCellPos(turnCount, tutorial))
            );
        }

        /// <summary>
        /// Applies to every tutorial code. It stops any pending PutPieceTask so that a hand-cursor
        /// sequence does not keep running over the new presentation, then clears the UI.
        /// </summary>
        private IEnumerator FP_3A(IEnumerator presentation, int turnCount, int tutorial)
        {
            // 「あらかじめ配置されたキャラを更新する」のプレゼンが流れたときに
            // putPieceし終わってない場合はその処理を止める
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    if (PutPieceTask != null)
                    {
                        PutPieceTask.Stop();
                    }
                    
                    // おまけの2戦目以降はキャラ詳細表示可能
                    if (tutorial > 1 || (tutorial == 1 && turnCount > 4))
                    {
                        CharaDetailPresentation.IsPrevent = false;
                    }
                }),
                FirstPlayUIPresentation.RemoveAllUI(),
                presentation
            );
        }

        /// <summary>
        /// Each branch waits 2 s after the presentation before its message. The label is built as
        /// tutorial_turn_suffix, so tutorial 1 turn 2 gives "1_2_7e".
        /// </summary>
        private IEnumerator FP_7E(IEnumerator presentation, int turnCount, int tutorial)
        {
            HpBar hpbar;
            
            // 007バトルチュートリアル
            // スキル説明全表示するまえ
            if (tutorial == 1 && turnCount == 2)
            {
                // The message sits 20 units above the player HP bar's global y.
                hpbar = PlayerUI.Instance.Hpbar;
                
                return Routine2.Serial(
                    presentation,
                    Routine2.Wait(2f),
                    FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), GetGlobalUIPosition(hpbar).y - 20), 
                        tutorial + "_" + turnCount + "_7e", true),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
                
            }
            
            if (tutorial == 1 && turnCount == 5)
            {
                // Uses the enemy HP bar instead. The message goes 116 × fluidScale below it, and a
                // square pointer at x 0 goes 28 × fluidScale above it.
                hpbar = EnemyUI.Instance.Hpbar;
                return Routine2.Serial(
                    presentation,
                    Routine2.Wait(2f),
                    Routine2.Parallel(
                        FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), GetGlobalUIPosition(hpbar).y + 116 * UniSWFUtils.fluidScale), tutorial + "_" + turnCount + "_end", true, new Vector2(0, 34)),
                        FirstPlayUIPresentation.ShowPointer(new Vector2(0, GetGlobalUIPosition(hpbar).y - 28 * UniSWFUtils.fluidScale), RingPointer.Type.SQUARE)
                    ),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
            }
            
            // 第2戦バトルチュートリアル
            // リペアのモードターン後
            if (tutorial == 2 && turnCount == 3)
            {
                // Hides the aura display and shows a centred message with an empty mask rect, then
                // restores the aura display after the tap.
                return Routine2.Serial(
                    presentation,
                    Routine2.Func(() =>
                    {
                        AuraDisplay.Visible = false;
                    }),
                    FirstPlayUIPresentation.SetMaskByRect(new Rect()),
                    FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "2_3_7e", true, new Vector2(0, 34)), 
                    FirstPlayUIPresentation.WaitStageTap(),
                    FirstPlayUIPresentation.RemoveAllUI(),
                    Routine2.Func(() =>
                    {
                        AuraDisplay.Visible = true;
                    })
                );
            }

            return presentation;
        }

        /// <summary>
        /// arg is the centre of a 558 × 110 rect scaled by fluidScale. With scale 1 and arg (400,
        /// 300), the rect is (121, 245, 558, 110) and the first message sits at (400, 235). The
        /// mask is then cleared for a second, centred message.
        /// </summary>
        private IEnumerator HowToBattleEnd(Vector2 arg)
        {
            var polyScale = UniSWFUtils.fluidScale;
            var w = 558 * polyScale;
            var h = 110 * polyScale;
            var rect = new Rect(arg.x - w / 2f, arg.y - h / 2f, w, h);
            
            return Routine2.Serial(
                FirstPlayUIPresentation.SetMaskByRect(rect),
                FirstPlayUIPresentation.ShowMessage(new Vector2(arg.x, rect.y - 10), "clear1", true),
                FirstPlayUIPresentation.WaitStageTap(false),
                FirstPlayUIPresentation.RemoveAllUI(),
                FirstPlayUIPresentation.SetMaskByRect(new Rect()),
                FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "clear2", true, new Vector2(0, 34)),
                FirstPlayUIPresentation.WaitStageTap(false),
                FirstPlayUIPresentation.RemoveAllUI()
            );
        }

        /// <summary>
        /// The title is built now from turnCount and tutorial, and plays before the presentation.
        /// </summary>
        private IEnumerator InsertTitleView(IEnumerator presentation, int turnCount, int tutorial)
        {
            return Routine2.Serial(
                GetTitleView(turnCount, tutorial),
                presentation
            );
        }

        /// <summary>
        /// Every caller in this class leaves autoSelect false, so the ForceSelectPiece branch is
        /// not taken from here.
        /// </summary>
        private IEnumerator ExecPieceLock(int turnCount, int tutorial, int lockIndex, bool autoSelect = false)
        {
            return Routine2.Serial(
                BackStagePieceLock(lockIndex, turnCount, tutorial),
                autoSelect ? ForceSelectPiece(lockIndex) : Routine2.Empty()
            );
        }

        /// <summary>
        /// Removes the current backstage cursor, then selects the piece at pieceIndex on the
        /// player's backstage.
        /// </summary>
        private IEnumerator ForceSelectPiece(int pieceIndex)
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    BackstagePresentation.RemoveCursor();
                    BackstagePresentation.PlayerBS.SelectGameFigure(pieceIndex);
                })
            );
        }

        /// <summary>
        /// ui and piece are resolved when the Func step runs, and the Lazy step reads the position
        /// after that. AfterPieceLockTasks is then started detached, so this sequence ends without
        /// waiting for the player to pick the piece.
        /// </summary>
        private IEnumerator BackStagePieceLock(int pieceIndex, int turnCount, int tutorial)
        {
            PlayerUI ui = null;
            BackStagePiece piece = null;
            
            return Routine2.Serial(
                AllPieceLock(),
                Routine2.Func(() =>
                {
                    ui = PlayerUI.Instance as PlayerUI;
                    piece = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID) as BackStagePiece;
                }),
                Routine2.Parallel(
                    Routine2.Lazy(() =>
                    {
                        Vector2 targetPos = GetGlobalUIPosition(piece);
                        return Routine2.Func(() =>
                        {
                            UnityUtils.StartCoroutine(AfterPieceLockTasks(pieceIndex, ui, targetPos, turnCount, tutorial));
                        });
                    })
                )
            );
        }

        /// <summary>
        /// Resets pieceSelected, then shows the tutorial_turn_"2k" message 270 × fluidScale above
        /// the piece, icon pointers for some turns, and clears the cursors. If a selection has set
        /// pieceSelected by the check, it stops before locking. Otherwise it unlocks only this
        /// piece, hooks the turn's selection callback, and shows the hand cursor.
        /// </summary>
        IEnumerator AfterPieceLockTasks(int pieceIndex, PlayerUI ui, Vector2 targetPos, int turnCount, int tutorial)
        {
            pieceSelected = false;

            UnityUtils.StartCoroutine(FirstPlayUIPresentation.ShowMessage(
                targetPos + new Vector2(0, -270 * UniSWFUtils.fluidScale), 
                tutorial + "_" + turnCount + "_2k",
                false));

            if (tutorial == 1)
            {
                if (turnCount == 3 || turnCount == 5)
                {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "skill"));
                }
            }

            if (tutorial == 2)
            {
                if (turnCount == 1 || turnCount == 5)
                {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "combo"));
                }
                else if (turnCount == 3)
                {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "skill"));
                }
            }

            RemoveCursor();

            // Character detail opens from turn 5 of tutorial 1 onward, matching the condition in
            // FP_3A.
            if (tutorial == 1 && turnCount == 5)
            {
                CharaDetailPresentation.IsPrevent = false;
            }

            if (pieceSelected) yield break;

            // LockPiecesExcept returns the piece left unlocked, which is the one the callback is
            // hooked to. The PieceEventProxy is not stored; the callback registered in its
            // constructor keeps it alive.
            var piece = ui.LockPiecesExcept(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID, false) as BackStagePiece;
            var callback = GetSelectCallback(turnCount, tutorial);

            if (callback != null)
            {
                new PieceEventProxy(piece, callback, turnCount, tutorial);
            }

            // Places the hand cursor on the piece and waits for that routine to finish.
            yield return UnityUtils.StartCoroutine(FirstPlayUIPresentation.ShowHandCursor(targetPos, false, 50f));
        }

        /// <summary>
        /// The lock runs when the step executes, not when it is built. ToList makes a copy so that
        /// ForEach can be used on the piece sequence.
        /// </summary>
        private static IEnumerator AllPieceLock()
        {
            return Routine2.Func(() =>
            {
                PlayerUI.Instance.BackStagePieces.ToList().ForEach(p =>
                {
                    p.Lock(false);
                });
            });
        }

        /// <summary>
        /// Takes the stage-space bounds of the player UI's "asset" child as the mask area and
        /// passes the optional rect through to SetMaskByRect.
        /// </summary>
        private static IEnumerator SetPlayerUIMask(Rect? rect = null)
        {
            var ui = PlayerUI.Instance as DisplayObjectContainer;
            var asset = ui.getChildByName("asset");
            var uiRect =new Rect(asset.getBounds(UniSWFUtils.StageRef).rect);

            return FirstPlayUIPresentation.SetMaskByRect(uiRect, rect);
        }

        /// <summary>
        /// Returns the placement handler for a tutorial and turn, or null otherwise, for example
        /// tutorial 2 turn 5, in which case AfterPieceLockTasks hooks nothing.
        /// </summary>
        Action<int, int> GetSelectCallback(int turnCount, int tutorial)
        {
            if (tutorial == 1)
            {
                if (turnCount == 1) return Battle1Turn1SelectPiece;
                if (turnCount == 3) return Battle1Turn3SelectPiece;
                if (turnCount == 5) return Battle1Turn5SelectPiece;
            }

            if (tutorial == 2)
            {
                if (turnCount == 1) return Battle2Turn1SelectPiece;
                if (turnCount == 3) return Battle2Turn3SelectPiece;
            }

            return null;
        }

        /// <summary>
        /// Places the "put" message 60 units above the second location while the hand cursor goes
        /// to the first. For "1_1" that is message at (3, 2) and cursor at (3, 4).
        /// </summary>
        void Battle1Turn1SelectPiece(int turnCount, int tutorial)
        {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[1]) + new Vector2(0, -60);
            SelectPiece(turnCount, tutorial, cellLocs, pos);
        }

        /// <summary>
        /// Reuses the turn-5 handler; the locations still come from this turn, so "1_3" puts the
        /// message and cursor on (5, 1).
        /// </summary>
        void Battle1Turn3SelectPiece(int turnCount, int tutorial)
        {
            Battle1Turn5SelectPiece(turnCount, tutorial);
        }

        void Battle1Turn5SelectPiece(int turnCount, int tutorial)
        {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[0]) + new Vector2(0, -60);
            SelectPiece(turnCount, tutorial, cellLocs, pos);
        }

        /// <summary>
        /// Places the message 60 units below the second location, (2, 3) for "2_1", and passes isUP
        /// as false.
        /// </summary>
        void Battle2Turn1SelectPiece(int turnCount, int tutorial)
        {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[1]) + new Vector2(0, 60);
            SelectPiece(turnCount, tutorial, cellLocs, pos, false);
        }

        /// <summary>
        /// Also reuses the turn-5 handler, so "2_3" uses (4, 1) for both the message and the
        /// cursor.
        /// </summary>
        void Battle2Turn3SelectPiece(int turnCount, int tutorial)
        {
            Battle1Turn5SelectPiece(turnCount, tutorial);
        }

        /// <summary>
        /// Setting pieceSelected lets AfterPieceLockTasks see that a selection has happened before
        /// it locks.
        /// </summary>
        void SelectPiece(int turnCount, int tutorial, List<ILocation> cellLocs, Vector2 pos, bool isUP = true)
        {
            pieceSelected = true;
            UnityUtils.StartCoroutine(PutPiece(turnCount, tutorial, cellLocs, pos, isUP));
        }

        /// <summary>
        /// Static, so it is shared by every instance. PutPiece replaces it, and both PutPiece and
        /// FP_3A stop it.
        /// </summary>
        private static Routine2 PutPieceTask;

        /// <summary>
        /// Not an iterator, so the body runs at call time: it stops the previous task, builds the
        /// new one and returns it for the caller to run. The label is tutorial_turn_"put", for
        /// example "1_1_put".
        /// </summary>
        private IEnumerator PutPiece(int turnCount, int tutorial, List<ILocation> cellLocs, Vector2 pos, bool isUP = true)
        {
            if (PutPieceTask != null)
            {
                PutPieceTask.Stop();
            }

            PutPieceTask = Routine2.Serial(
                Routine2.Parallel(
                    FirstPlayUIPresentation.RemoveMessage(),
                    FirstPlayUIPresentation.RemoveAllUI()
                ),
                FirstPlayUIPresentation.ShowMessage(pos, tutorial + "_" + turnCount + "_put", false),
                Routine2.Wait(0.1f),
                FirstPlayUIPresentation.ShowHandCursor(GetTargetCellPos(turnCount, tutorial), isUP)
            );
			
            return PutPieceTask;
        }

        /// <summary>
        /// Resolves the icon container of the given type ("skill" or "combo" in this class) at call
        /// time and rings its global position.
        /// </summary>
        private IEnumerator ShowIconPointer(int pieceIndex, string iconType)
        {
            var ui = PlayerUI.Instance;
            var status = ui.StatusDisplays[pieceIndex];
            var icon = status.GetIconContainer(iconType);
            return FirstPlayUIPresentation.ShowPointer(GetGlobalUIPosition(icon), RingPointer.Type.NORMAL);
        }

        /// <summary>
        /// Clears the cursors, sorts pieces by ascending x, treating nearly equal x as ties, and
        /// puts a cursor at y −200 in the parent's space above each piece that is locked.
        /// </summary>
        void CreateCursor()
        {
            RemoveCursor();

            var pieces = PlayerUI.Instance.BackStagePieces
                .Cast<DisplayObjectContainer>()
                .ToList();

            pieces.Sort((a, b) =>
            {
                if (a.x.IsEqualsFloat(b.x))
                {
                    return 0;
                }
                return a.x <= b.x ? -1 : 1;
            });

            pieces.ToList().ForEach(piece =>
            {
                var lockPiece = piece as IBackStagePiece;

                if (!lockPiece.IsLock) return;

                BackStageCursor.Create(piece.parent.localToGlobal(new Vector2(piece.x, -200)), 0, false);
            });
        }

        void RemoveCursor()
        {
            BackStageCursor.DisposeAll();
        }

        /// <summary>
        /// The title shows for 2 s and is then removed.
        /// </summary>
        private IEnumerator GetTitleView(int turnCount, int tutorial)
        {
            int titleID = GetTitleID(turnCount, tutorial);

            return Routine2.Serial(
                FirstPlayUIPresentation.ShowHowToBattleTitle(titleID),
                Routine2.Wait(2.0f),
                FirstPlayUIPresentation.RemoveHowToBattleTitle()
            );
        }

        /// <summary>
        /// For example, key "2_5" gives 5. Any key not listed, such as "2_3", falls back to 1.
        /// </summary>
        int GetTitleID(int turnCount, int tutorial)
        {
            switch (tutorial + "_" + turnCount)
            {
                case "1_1":
                    return 1;
                case "1_3":
                    return 2;
                case "1_5":
                    return 3;
                case "2_1":
                    return 4;
                case "2_5":
                    return 5;
            }

            return 1;
        }

        /// <summary>
        /// Index 0 of each list is the hand-cursor target. A key with no list returns an empty
        /// list, and the indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        private Vector2 GetTargetCellPos(int turnCount, int tutorial)
        {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            return CellLocToScreenPos(cellLocs[0]);
        }

        /// <summary>
        /// Moves the cell position 1.6 world units up, projects it to viewport space (0 to 1,
        /// origin at bottom left), and scales it to stage pixels with y flipped. For example,
        /// viewport (0.5, 0.25) on 1080 × 1920 gives (540, 1440).
        /// </summary>
        Vector2 CellLocToScreenPos(ILocation loc)
        {
            var cell = GameBoardView.Instance.GetCellByLocation(loc);
            var offset = new Vector3(0, 1.6f);//ハンドカーソルの座標補正
            var viewPos = Camera.main.WorldToViewportPoint(cell.transform.position + offset);

            return new Vector2(
                UniSWFUtils.StageRef.screenWidth * viewPos.x,
                UniSWFUtils.StageRef.screenHeight * (1 - viewPos.y)
            );
        }

        /// <summary>
        /// The key is tutorial_turn. The order of each list matters: entry 0 is the target cell and
        /// later entries are used only to place messages.
        /// </summary>
        private List<ILocation> GetNextPutLocation(int turnCount, int tutorial)
        {
            switch (tutorial + "_" + turnCount)
            {
                // 第0戦バトルチュートリアル
                case "0_12":
                    return new List<ILocation>
                    {
                        new Location(4, 5),
                        new Location(0, 5),
                        new Location(0, 1),
                        new Location(4, 0)
                    };
                    
                // 007バトルチュートリアル
                case "1_1":
                    return new List<ILocation>
                    {
                        new Location(3, 4),
                        new Location(3, 2)
                    };
                case "1_3":
                    return new List<ILocation>
                    {
                        new Location(5, 1),
                        new Location(3, 3)
                    };
                case "1_5":
                    return new List<ILocation>
                    {
                        new Location(1, 2),
                        new Location(4, 2),
                        new Location(3, 4)
                    };
                    
                // 第2戦バトルチュートリアル
                case "2_1":
                    return new List<ILocation>
                    {
                        new Location(2, 1),
                        new Location(2, 3)
                    };
                case "2_3":
                    return new List<ILocation>
                    {
                        new Location(4, 1),
                        new Location(2, 1)
                    };
            }

            return new List<ILocation>();
        }

        /// <summary>
        /// Static and shared by every instance. AfterPieceLockTasks resets it and SelectPiece sets
        /// it.
        /// </summary>
        static bool pieceSelected = false;

        /// <summary>
        /// Holds the turn and tutorial so that the selection callback receives them; it fires once
        /// and then unhooks itself.
        /// </summary>
        class PieceEventProxy
        {
            readonly int turnCount;
            readonly int tutorial;
            readonly Action<int, int> callback;

            public PieceEventProxy(BackStagePiece piece, Action<int, int> callback, int turnCount, int tutorial)
            {
                this.callback = callback;
                this.tutorial = tutorial;
                this.turnCount = turnCount;
                // The lambda's second parameter is the selected piece despite its name; it is
                // passed on to OnSelectedPiece.
                var interaction = PieceInteractionProxy.Instance.GetInstanceByUqid(piece.UqID);
                interaction.AddSelectedCallback((pieceInteraction, cell) => OnSelectedPiece(pieceInteraction, cell));
            }

            void OnSelectedPiece(PieceInteraction pieceInteraction, IBackStagePiece piece)
            {
                // Unhooks before calling back, so a later selection of the same piece does not run
                // the placement step again.
                pieceInteraction.RemoveSelectedCallback();
                callback(turnCount, tutorial);
            }
        }
    }
}
