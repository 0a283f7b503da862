/*
 * Wraps battle presentation coroutines with scripted tutorial steps for the first-play battle and
 * the two how-to-battle battles. AddPresentation picks a tutorial code from the game mode and
 * battle id, and GetRoutine picks a wrapper by phase label. Each wrapper matches on tutorial code
 * and turn number, then either returns the presentation unchanged or chains it through Routine2
 * with log calls, titles, messages, pointers, masks and piece locks. Some steps start detached
 * coroutines that wait for the next turn start or for a piece tap, so the chain can finish while
 * guidance keeps running. The static pieceSelected flag and PutPieceTask field tie those detached
 * steps to the piece-selection callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Tutorial;
using BraleZo.ReversiD.Tutorial.Presentations;
using BraleZo.ReversiD.Tutorial.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using Routine2 = BraleZo.ReversiD.Utils.Routine2;


namespace BraleZo.ReversiD.Presentations {
    public class FirstPlayPresentationVisitor : PresentationVisitor {
        /// <summary>
        /// Set by ShowCharaDetail and read by HideCharaDetail, so a hide step must come after a
        /// show step in the same chain.
        /// </summary>
        private CharaDetail detail;
        /// <summary>
        /// While true, AuraLabelStopper keeps looping. FP_2B clears it after the player taps past
        /// the second aura message.
        /// </summary>
        private bool waitingAuraLabel = true;
        /// <summary>
        /// Static, so every instance shares it. SelectPiece sets it when the player taps the guided
        /// piece. AfterPieceLockTasks resets it and stops early if it was already set again.
        /// </summary>
        private static bool pieceSelected;

        public FirstPlayPresentationVisitor(int battleId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase, BattleInitialInfo battleEnv)
            : base(battleId, fList, isPlayersTurn, isDrawPhase, battleEnv) {
        }

        private static float HorizonalCenter() {
            return UniSWFUtils.StageRef.screenWidth / 2f;
        }

        private static float VerticalCenter() {
            return UniSWFUtils.StageRef.screenHeight / 2f;
        }

        private static Vector2 ScreenCenter() {
            return new Vector2(HorizonalCenter(), VerticalCenter());
        }

        /// <summary>
        /// Maps the object's position from its parent's local space to stage space. The object must
        /// have a parent.
        /// </summary>
        static Vector2 GetGlobalUIPosition(DisplayObject p)
        {
            return p.parent.localToGlobal(new Vector2(p.x, p.y));
        }
        
        /// <summary>
        /// Every presentation passes through GetRoutine first, so phase labels without a tutorial
        /// wrapper reach the base class unchanged.
        /// </summary>
        public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor) {
            var routine = GetRoutine(at, presentation, turnCount, GetTutorialCode(), visitor);
            base.AddPresentation(at, routine, turnCount, visitor);
        }

        /// <summary>
        /// Gives 0 for first play. In how-to-battle mode it gives 1 or 2 for battle id 1 or 2.
        /// Anything else gives 3, including a how-to-battle battle with another id. The first-play
        /// check wins if both flags are set.
        /// </summary>
        private int GetTutorialCode() {
            if(ApplicationSettings.IsGameModeFirstPlay) {
                return 0;
            } else if(ApplicationSettings.IsGameModeHowToBattle) {
                if(_battleId == 1) {
                    return 1;
                }
                if(_battleId == 2) {
                    return 2;
                }
            }
            return 3;
        }

        /// <summary>
        /// Picks the wrapper by phase label. The tutorial code is computed once per call in
        /// AddPresentation.
        /// </summary>
        IEnumerator GetRoutine(string at, IEnumerator presentation, int turnCount, int tutorial, RoutingVisitor visitor) {
            switch(at) {
            case "2A":
                return FP_2A(presentation, turnCount, tutorial);
            case "2B":
                return FP_2B(presentation, turnCount, tutorial);
            case "2K":
                return FP_2K(presentation, turnCount, tutorial, visitor);
            case "3A":
                return FP_3A(presentation, turnCount, tutorial);
            case "7E":
                return FP_7E(presentation, turnCount, tutorial);
            default:
                break;
            }
            return presentation;
        }

        IEnumerator FP_2A(IEnumerator presentation, int turnCount, int tutorial) {
            // Blocks the character detail popup during the first-play battle and the first five
            // turns of battle 1. FP_3A lifts the block later. For example, tutorial 1 turn 3 sets
            // it and turn 6 does not.
            if(tutorial < 1 || (tutorial == 1 && turnCount < 6)) {
                CharaDetailPresentation.IsPrevent = true;
            }
            if(tutorial == 0) {
                if(turnCount == 11) {
                    // Serial runs steps one after another, so the log call finishes before the
                    // presentation starts.
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_BATTLE_START, true),
                        presentation
                    );
                } else if(turnCount == 12) {
                    return presentation;
                }
            }
            if(tutorial == 1) {
                if(turnCount == 1) {
                    // On turn 1 of battle 1 the start is logged, then the ad start event is sent,
                    // then the presentation plays.
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_START, true),
                        Routine2.Func(() => {
                            AdLogger.SendStartFirstPlay();
                        }),
                        presentation
                    );
                } else if(turnCount == 3) {
                    // InsertTitleView plays the title before the presentation.
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_1, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                } else if(turnCount == 5) {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_2, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }
            } else if(tutorial == 2) {
                if(turnCount == 1) {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_3, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                } else if(turnCount == 3) {
                    return presentation;
                } else if(turnCount == 5) {
                    return Routine2.Serial(
                        MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.FIRST_BATTLE_4, true),
                        InsertTitleView(presentation, turnCount, tutorial)
                    );
                }
            }
            return presentation;
        }

        IEnumerator FP_2B(IEnumerator presentation, int turnCount, int tutorial) {
            // Only turn 5 of battle 2 gets the aura explanation; every other case passes through.
            if(tutorial == 2 && turnCount == 5) {
                // piece and piecePos are filled in when the Func step runs after the 0.4 second
                // delay, not when this chain is built.
                var piecePos = Vector2.zero;
                BackStagePiece piece = null;

                ((PlayerUI)PlayerUI.Instance).AuraDispInsertProcess = AuraLabelStopper();
                // The stopper set just above keeps the aura display waiting until waitingAuraLabel
                // is cleared near the end of this chain.
                return Routine2.Serial(
                    Routine2.Parallel(
                        presentation,
                        Routine2.Then(0.4f,
                            Routine2.Func(() => {
                                piece = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[2].UqID) as BackStagePiece;
                                piecePos = GetGlobalUIPosition(piece);
                            }),
                            Routine2.Lazy(()=> {
                                // This runs inside Lazy, so piecePos already holds the position
                                // read by the Func before it. Building the message eagerly would
                                // place it relative to Vector2.zero. The -120 offset puts the
                                // message above the piece.
                                return Routine2.Parallel(
                                    FirstPlayUIPresentation.ShowMessage(piecePos + new Vector2(0, -120f), "2_5_2c_1")                                
                                );
                            }),
                            FirstPlayUIPresentation.WaitStageTap(false)
                        )
                    ),
                    Routine2.Lazy(() => {
                        // Also deferred, so the second message uses the same captured position.
                        return FirstPlayUIPresentation.ShowMessage(piecePos + new Vector2(0, -120f), "2_5_2c_2");
                    }),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    Routine2.Func(() => {
                        // Releases AuraLabelStopper so the aura display goes on once both messages
                        // are dismissed.
                        waitingAuraLabel = false;
                    }),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
            }
            return presentation;
        }
        /// <summary>
        /// The flag is set before the loop, so each call re-arms the wait even if an earlier run
        /// cleared it. Each pass yields one frame.
        /// </summary>
        public IEnumerator AuraLabelStopper() {
            waitingAuraLabel = true;
            while(waitingAuraLabel) {
                yield return null;
            }
        }

        /// <summary>
        /// Centers the message horizontally, 10 units above the top of the player UI (ui.y -
        /// ui.height - 10). The step ends when both the message and the tap wait are done.
        /// </summary>
        private IEnumerator GetMessagePresentation(string label) {
            var ui = PlayerUI.Instance as DisplayObjectContainer;
            return Routine2.Parallel(
                FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), ui.y - ui.height - 10), label),
                FirstPlayUIPresentation.WaitStageTap(false)
            );
        }

        /// <summary>
        /// Uses the same vertical placement as the label-only overload, but lines the message up
        /// horizontally with the given piece.
        /// </summary>
        private IEnumerator GetMessagePresentation(string label, BackStagePiece piece) {
            var targetPos = GetGlobalUIPosition(piece);
            var ui = PlayerUI.Instance as DisplayObjectContainer;
            return Routine2.Parallel(
                FirstPlayUIPresentation.ShowMessage(new Vector2(targetPos.x, ui.y - ui.height - 10), label),
                FirstPlayUIPresentation.WaitStageTap(true)
            );
        }

        /// <summary>
        /// The card must be an ImmutableCardModel. Otherwise the as cast yields null and the
        /// property reads throw. The initialized popup is kept in detail for HideCharaDetail.
        /// </summary>
        IEnumerator ShowCharaDetail(ICard card) {
            var immutableCard = card as ImmutableCardModel;
            detail = CharaDetail.Instance.Initialize(
                immutableCard.Name_JP, immutableCard.CardType, immutableCard.Tribe,
                immutableCard.SkillType_Primary, immutableCard.SkillID_Primary, immutableCard.SkillLevel_Primary, immutableCard.MaxSkillLevel_Primary, immutableCard.Skill_Primary.CompleteDescription,
                immutableCard.SkillType_Secondary, immutableCard.SkillID_Secondary, immutableCard.SkillLevel_Secondary, immutableCard.MaxSkillLevel_Secondary, immutableCard.Skill_Secondary.CompleteDescription
            );
            return detail.Show(0.4f);
        }

        IEnumerator HideCharaDetail() {
            return detail.Hide();
        }

        IEnumerator FP_2K(IEnumerator presentation, int turnCount, int tutorial, RoutingVisitor visitor) {
            if(tutorial == 0 && turnCount == 12) {
                // On turn 12 the first-play battle guides the piece in status slot 2.
                int pieceIndex = 2;
                return FirstBattle2K(presentation, turnCount, tutorial, pieceIndex);
            } else if(tutorial == 1) {
                // Battle 1 turn 1: after the presentation, every piece is locked and the title is
                // shown. The explanation and piece guidance wait for the next turn-start display.
                if(turnCount == 1) {
                    // TurnStartDisplay.Counter is read while this chain is built. WaitYOURTURN
                    // therefore waits for the counter to move past its value at the moment FP_2K
                    // was called.
                    return Routine2.Serial(
                        presentation,
                        AllPieceLock(),
                        GetTitleView(turnCount, tutorial),
                        WaitYOURTURN(
                            TurnStartDisplay.Counter,
                            Routine2.Serial(
                                GetMessagePresentation("1_1_2k_1"),
                                Routine2.Parallel(
                                    GetMessagePresentation("1_1_2k_2"),
                                    FirstPlayUIPresentation.ShowPointerATKs()
                                ),
                                FirstPlayUIPresentation.RemoveAllUI(),
                                BackStagePieceLock(1, turnCount, tutorial)
                            )
                        )
                    );
                } else if(turnCount == 3) {
                    // From turn 3 the guidance goes straight to the piece in slot 2, without
                    // waiting for a turn start.
                    return Routine2.Serial(
                        presentation,
                        ExecPieceLock(turnCount, tutorial, 2)
                    );
                } else if(turnCount == 5) {
                    // This lookup runs when FP_2K is called, so the piece in status slot 1 is
                    // found before the presentation plays.
                    var waitSkillType = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[1].UqID) as BackStagePiece;
                    // Points at the skill icon during the first message. It then opens the same
                    // piece's character detail beside a second message, hides it, and guides the
                    // player to that piece.
                    return Routine2.Serial(
                        presentation,
                        Routine2.Parallel(
                            ShowIconPointer(1, "skill"),
                            GetMessagePresentation("1_5_2k_1", waitSkillType)
                        ),
                        FirstPlayUIPresentation.RemovePointer(),
                        Routine2.Parallel(
                            GetMessagePresentation("1_5_2k_2", waitSkillType),
                            ShowCharaDetail(BackstagePresentation.PlayerBS.GetCardByUqID(waitSkillType.CardUqId))
                        ),
                        HideCharaDetail(),
                        ExecPieceLock(turnCount, tutorial, 1)
                    );
                }
            } else if(tutorial == 2) {
                if(turnCount == 1) {
                    // Battle 2 turn 1 shows no message first. After the next turn start it only
                    // guides the piece in slot 2.
                    return Routine2.Serial(
                        presentation,
                        AllPieceLock(),
                        WaitYOURTURN(
                            TurnStartDisplay.Counter,
                            BackStagePieceLock(2, turnCount, tutorial)
                        )
                    );
                } else if(turnCount == 3) {
                    return Routine2.Serial(
                        presentation,
                        ExecPieceLock(turnCount, tutorial, 2)
                    );
                } else if(turnCount == 5) {
                    // Battle 2 turn 5 ends the scripted part. After the closing message the detail
                    // popup is allowed again, HowToBattleEnd becomes the extra battle-end task,
                    // and aura pieces get an explanation on tap.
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
                            Routine2.Func(() => {
                                // The aura display is hidden while the full mask and centered
                                // message are up, and shown again after the tap.
                                AuraDisplay.Visible = false;
                            }),
                            FirstPlayUIPresentation.SetMaskByRect(new Rect(), null, true),
                            FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "2_5_end", true, new Vector2(0f, 34f))
                        ),
                        FirstPlayUIPresentation.WaitStageTap(false),
                        FirstPlayUIPresentation.RemoveAllUI(),
                        Routine2.Func(() => {
                            AuraDisplay.Visible = true;
                        }),
                        Routine2.Func(() => {
                            CharaDetailPresentation.IsPrevent = false;
                            BattleEndState.ExtraEndingTask = HowToBattleEnd;
                            // Pairs each backstage entry with its position in AllEntries. For
                            // entries whose primary skill is an aura, OnClickAuraPiece is
                            // registered on the interaction at that same index.
                            visitor.Deck_Self.BackStage.AllEntries.Select((card, index) => new {card, index}).ToList().ForEach((obj) => {
                                if(obj.card.Skill_Primary.IsAura) {
                                    var pi = PieceInteractionProxy.Instance.GetInstanceByIndex(obj.index);
                                    pi.AddSelectedCallback(OnClickAuraPiece);
                                }
                            });
                        })
                    );
                }
            }
            return presentation;
        }

        /// <summary>
        /// Clears the registered selected callbacks before starting the explanation. The detail
        /// popup is hidden and blocked while the aura message shows, then unblocked.
        /// </summary>
        void OnClickAuraPiece(PieceInteraction interaction, IBackStagePiece piece) {
            PieceInteractionProxy.Instance.RemoveAllSelectedCallback();
            // Lazy defers building the chain until the coroutine starts.
            UnityUtils.StartCoroutine(Routine.Lazy(()=> {
                return Routine2.Serial(
                    Routine2.Func(() => {
                        CharaDetailPresentation.Hide();
                        CharaDetailPresentation.IsPrevent = true;
                    }),
                    GetMessagePresentation("2_5_aura"),
                    FirstPlayUIPresentation.RemoveAllUI(),
                    Routine2.Func(() => {
                        CharaDetailPresentation.IsPrevent = false;
                    })
                );
            }));
        }

        /// <summary>
        /// Returns a step that only starts AfterYOURTURN and ends at once, so the enclosing Serial
        /// chain does not wait for the next turn.
        /// </summary>
        IEnumerator WaitYOURTURN(int currentCounter, IEnumerator afterTask) {
            return Routine2.Func(() => {
                UnityUtils.StartCoroutine(AfterYOURTURN(currentCounter, afterTask));
            });
        }

        /// <summary>
        /// Polls at each end of frame until TurnStartDisplay.Counter differs from the captured
        /// value. It then runs afterTask as its own coroutine and waits for it. If the counter
        /// never changes, afterTask never runs.
        /// </summary>
        IEnumerator AfterYOURTURN(int currentCounter, IEnumerator afterTask) {
            while(TurnStartDisplay.Counter == currentCounter) {
                yield return new WaitForEndOfFrame();
            }
            yield return UnityUtils.StartCoroutine(afterTask);
        }

        /// <summary>
        /// After the presentation it locks all pieces and shows and removes the revenge balloon. It
        /// then unlocks only the piece in the given slot, selects it, waits and clears cursors.
        /// Finally it points the hand cursor at the first 0_12 cell, (4, 5).
        /// </summary>
        IEnumerator FirstBattle2K(IEnumerator presentation, int turnCount, int tutorial, int pieceIndex) {
            return Routine2.Serial(
                presentation,
                AllPieceLock(),
                Routine2.Wait(0.1f),
                FirstPlayUIPresentation.ShowRevengeBalloon(),
                FirstPlayUIPresentation.RemoveRevengeBalloon(),
                Routine2.Func(() => {
                    // This runs inside Func, so the slot's piece is looked up when this step runs.
                    PlayerUI.Instance.LockPiecesExcept(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID, false);
                }),
                ForceSelectPiece(pieceIndex),
                Routine2.Wait(0.5f),
                Routine.Func(RemoveCursor),
                FirstPlayUIPresentation.ShowHandCursor(GetTargetCellPos(turnCount, tutorial), true, 0f)
            );
        }

        /// <summary>
        /// Runs ahead of each 3A phase. It stops any pending put-piece guidance and clears the
        /// tutorial UI, then plays the presentation.
        /// </summary>
        IEnumerator FP_3A(IEnumerator presentation, int turnCount, int tutorial) {
            return Routine2.Serial(
                Routine2.Func(() => {
                    if(PutPieceTask != null) {
                        PutPieceTask.Stop();
                    }
                    // Lifts the FP_2A block for battle 1 from turn 5 on, and for tutorial codes 2
                    // and 3. Tutorial 1 turn 4, for example, stays blocked.
                    if(((tutorial == 1 && turnCount > 4) || tutorial > 1)) {
                        CharaDetailPresentation.IsPrevent = false;
                    }
                }),
                FirstPlayUIPresentation.RemoveAllUI(),
                presentation
            );
        }

        IEnumerator FP_7E(IEnumerator presentation, int turnCount, int tutorial) {
            // Keys are built from code and turn. Here the key is 1_2_7e, placed 20 units above the
            // player HP bar after a 2 second wait.
            if(tutorial == 1 && turnCount == 2) {
                var hpBar = PlayerUI.Instance.Hpbar;
                return Routine2.Serial(
                    presentation,
                    Routine2.Wait(2f),
                    FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), GetGlobalUIPosition(hpBar).y - 20f), tutorial + "_" + turnCount + "_7e"),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
            } else if(tutorial == 1 && turnCount == 5) {
                // The end message sits 116 scaled units below the enemy HP bar, and a square
                // pointer 28 scaled units above it. Both come from the bar's stage position.
                var hpBar = EnemyUI.Instance.Hpbar;
                return Routine2.Serial(
                    presentation,
                    Routine2.Wait(2f),
                    Routine2.Parallel(
                        FirstPlayUIPresentation.ShowMessage(new Vector2(HorizonalCenter(), GetGlobalUIPosition(hpBar).y + 116 * UniSWFUtils.fluidScale), tutorial + "_" + turnCount + "_end", true, new Vector2(0f, 34f)),
                        FirstPlayUIPresentation.ShowPointer(new Vector2(0f, GetGlobalUIPosition(hpBar).y - 28f * UniSWFUtils.fluidScale), RingPointer.Type.SQUARE)
                    ),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    FirstPlayUIPresentation.RemoveAllUI()
                );
            } else if(tutorial == 2 && turnCount == 3) {
                // Battle 2 turn 3 shows a centered message over a full mask with the aura display
                // hidden, then shows the aura display again.
                return Routine2.Serial(
                    presentation,
                    Routine2.Func(() => {
                        AuraDisplay.Visible = false;
                    }),
                    FirstPlayUIPresentation.SetMaskByRect(new Rect(), null, true),
                    FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "2_3_7e", true, new Vector2(0, 34)),
                    FirstPlayUIPresentation.WaitStageTap(false),
                    FirstPlayUIPresentation.RemoveAllUI(),
                    Routine2.Func(() => {
                        AuraDisplay.Visible = true;
                    })
                );
            }
            return presentation;
        }

        /// <summary>
        /// Set as BattleEndState.ExtraEndingTask; arg is the point to highlight. The mask rect is
        /// 558 by 110 scaled units centered on arg. For example, fluidScale 1 and arg (500, 300)
        /// give x 221 and y 245, and the first message sits at (500, 235), just above the rect. A
        /// second full mask then shows the centered closing message.
        /// </summary>
        IEnumerator HowToBattleEnd(Vector2 arg) {
            var scaledX = 558 * UniSWFUtils.fluidScale;
            var scaledY = 110 * UniSWFUtils.fluidScale;
            var rect = new Rect(arg.x-scaledX/2, arg.y-scaledY/2, scaledX, scaledY);
            return Routine2.Serial(
                FirstPlayUIPresentation.SetMaskByRect(rect, null, true),
                FirstPlayUIPresentation.ShowMessage(new Vector2(arg.x, rect.y - 10), "clear1"),
                FirstPlayUIPresentation.WaitStageTap(false),
                FirstPlayUIPresentation.RemoveAllUI(),
                FirstPlayUIPresentation.SetMaskByRect(new Rect(), null, true),
                FirstPlayUIPresentation.ShowMessage(ScreenCenter(), "clear2", true, new Vector2(0, 34)),
                FirstPlayUIPresentation.WaitStageTap(false),
                FirstPlayUIPresentation.RemoveAllUI()
            );
        }

        /// <summary>
        /// The title, with its 2 second hold, finishes before the presentation starts.
        /// </summary>
        IEnumerator InsertTitleView(IEnumerator presentation, int turnCount, int tutorial) {
            return Routine2.Serial(
                GetTitleView(turnCount, tutorial),
                presentation
            );
        }

        /// <summary>
        /// Locks every piece except the one in slot lockIndex and starts the guidance for it. With
        /// autoSelect it also selects that slot right away.
        /// </summary>
        IEnumerator ExecPieceLock(int turnCount, int tutorial, int lockIndex, bool autoSelect = false) {
            return Routine2.Serial(
                BackStagePieceLock(lockIndex, turnCount, tutorial),
                autoSelect ? ForceSelectPiece(lockIndex) : Routine2.Empty()
            );
        }

        IEnumerator ForceSelectPiece(int pieceIndex) {
            return Routine2.Serial(
                Routine2.Func(() => {
                    BackstagePresentation.RemoveCursor();
                    BackstagePresentation.PlayerBS.SelectGameFigure(pieceIndex);
                })
            );
        }

        /// <summary>
        /// Locks all pieces. When the Func step runs, it reads the player UI and the piece in the
        /// slot. It then starts AfterPieceLockTasks as a detached coroutine and ends without
        /// waiting for it.
        /// </summary>
        IEnumerator BackStagePieceLock(int pieceIndex, int turnCount, int tutorial) {
            PlayerUI ui = null;
            BackStagePiece piece = null;
            return Routine2.Serial(
                AllPieceLock(),
                Routine2.Func(() => {
                    ui = PlayerUI.Instance as PlayerUI;
                    piece = PlayerUI.Instance.GetBackStagePieceByUqID(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID) as BackStagePiece;
                }),
                Routine2.Parallel(
                    Routine2.Lazy(() => {
                        // Lazy moves this position read after the step above has set piece.
                        var targetPos = GetGlobalUIPosition(piece);
                        return Routine2.Func(() => {
                            UnityUtils.StartCoroutine(AfterPieceLockTasks(pieceIndex, ui, targetPos, turnCount, tutorial));
                        });
                    })
                )
            );
        }

        /// <summary>
        /// Resets pieceSelected and shows the tutorial_turn_2k message 270 scaled units above the
        /// piece, e.g. 1_3_2k. Starts an icon pointer where the turn calls for one. Unless the
        /// piece is already selected, it unlocks only the target piece, attaches the turn's select
        /// handler and shows the hand cursor on it.
        /// </summary>
        IEnumerator AfterPieceLockTasks(int pieceIndex, PlayerUI ui, Vector2 targetPos, int turnCount, int tutorial) {
            pieceSelected = false;
            UnityUtils.StartCoroutine(FirstPlayUIPresentation.ShowMessage(targetPos + new Vector2(0, -270f * UniSWFUtils.fluidScale), tutorial + "_" + turnCount + "_2k", false));
            if(tutorial == 1) {
                // Battle 1 points at the skill icon on turns 3 and 5. Battle 2 points at the combo
                // icon on turns 1 and 5 and at the skill icon on turn 3.
                if(turnCount == 3 || turnCount == 5) {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "skill"));
                }
            } else if(tutorial == 2) {
                if(turnCount == 1 || turnCount == 5) {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "combo"));
                } else if(turnCount == 3) {
                    UnityUtils.StartCoroutine(ShowIconPointer(pieceIndex, "skill"));
                }
            }
            RemoveCursor();
            if(tutorial == 1 && turnCount == 5) {
                CharaDetailPresentation.IsPrevent = false;
            }
            // SelectPiece sets this when the guided piece is tapped. In that case the lock,
            // handler and cursor below are skipped.
            if(pieceSelected) {
                yield break;
            }
            var piece = PlayerUI.Instance.LockPiecesExcept(PlayerUI.Instance.StatusDisplays[pieceIndex].UqID, false) as BackStagePiece;
            // Null for turns without scripted placement, such as battle 2 turn 5, so no proxy is
            // made.
            var selectAction = GetSelectCallback(turnCount, tutorial);
            if(selectAction != null) {
                // The proxy is not kept here; what gets registered with the piece interaction is
                // its OnSelectedPiece method.
                new PieceEventProxy(piece, selectAction, turnCount, tutorial);
            }
            yield return UnityUtils.StartCoroutine(FirstPlayUIPresentation.ShowHandCursor(targetPos, false, 50f));
        }

        /// <summary>
        /// Wrapped in Func so the pieces are locked when the step runs, not when the chain is
        /// built.
        /// </summary>
        static IEnumerator AllPieceLock() {
            return Routine2.Func(() => {
                PlayerUI.Instance.BackStagePieces.ToList().ForEach((p) => {
                    p.Lock(false);
                });
            });
        }

        /// <summary>
        /// Masks to the stage-space bounds of the player UI's child named asset, and passes rect2
        /// through as the second mask argument.
        /// </summary>
        static IEnumerator SetPlayerUIMask(Rect? rect2 = default(Rect?)) {
            return FirstPlayUIPresentation.SetMaskByRect(
                (PlayerUI.Instance as DisplayObjectContainer)
                    .getChildByName("asset")
                    .getBounds(UniSWFUtils.StageRef).rect,
                rect2
            );
        }

        /// <summary>
        /// Picks the handler for the player's tap on the guided piece. Pairs not listed return
        /// null.
        /// </summary>
        Action<int, int> GetSelectCallback(int turnCount, int tutorial) {
            if(tutorial == 1) {
                if(turnCount == 1) {
                    return Battle1Turn1SelectPiece;
                } else if(turnCount == 3) {
                    return Battle1Turn3SelectPiece;
                } else if(turnCount == 5) {
                    return Battle1Turn5SelectPiece;
                }
            } else if(tutorial == 2) {
                if(turnCount == 1) {
                    return Battle2Turn1SelectPiece;
                } else if(turnCount == 3) {
                    return Battle2Turn3SelectPiece;
                }
            }
            return null;
        }

        /// <summary>
        /// Places the message 60 units above the second cell, (3, 2), while the hand cursor goes to
        /// the first, (3, 4).
        /// </summary>
        void Battle1Turn1SelectPiece(int turnCount, int tutorial) {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[1]) + new Vector2(0, -60f);
            SelectPiece(turnCount, tutorial, cellLocs, pos);
        }
        /// <summary>
        /// Shares turn 5's handling. Its own turn and tutorial select the 1_3 cells.
        /// </summary>
        void Battle1Turn3SelectPiece(int turnCount, int tutorial) {
            Battle1Turn5SelectPiece(turnCount, tutorial);
        }
        /// <summary>
        /// Places the message 60 units above the first listed cell, where the hand cursor also
        /// points.
        /// </summary>
        void Battle1Turn5SelectPiece(int turnCount, int tutorial) {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[0]) + new Vector2(0, -60f);
            SelectPiece(turnCount, tutorial, cellLocs, pos, true);
        }
        /// <summary>
        /// Places the message 60 units below the second cell, (2, 3), and passes isUP false for the
        /// hand cursor.
        /// </summary>
        void Battle2Turn1SelectPiece(int turnCount, int tutorial) {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            var pos = CellLocToScreenPos(cellLocs[1]) + new Vector2(0, 60f);
            SelectPiece(turnCount, tutorial, cellLocs, pos, false);
        }
        /// <summary>
        /// Reuses Battle1Turn5SelectPiece. With tutorial 2 and turn 3 it reads the 2_3 cells.
        /// </summary>
        void Battle2Turn3SelectPiece(int turnCount, int tutorial) {
            Battle1Turn5SelectPiece(turnCount, tutorial);
        }

        /// <summary>
        /// Marks the selection so AfterPieceLockTasks skips its lock and cursor if it has not
        /// reached them yet. Then it starts the put guidance.
        /// </summary>
        void SelectPiece(int turnCount, int tutorial, List<ILocation> cellLocs, Vector2 pos, bool isUP = true) {
            pieceSelected = true;
            UnityUtils.StartCoroutine(PutPiece(turnCount, tutorial, cellLocs, pos, isUP));
        }

        /// <summary>
        /// Static, so a later PutPiece call or FP_3A can stop whichever put guidance is still
        /// running.
        /// </summary>
        static Routine2 PutPieceTask;
        /// <summary>
        /// Stops the previous guidance before replacing it, so two runs do not overlap. It clears
        /// the UI, shows the tutorial_turn_put message at pos, waits 0.1 seconds, then points the
        /// hand cursor at the first listed cell.
        /// </summary>
        IEnumerator PutPiece(int turnCount, int tutorial, List<ILocation> cellLocs, Vector2 pos, bool isUP = true) {
            if(PutPieceTask != null) {
                PutPieceTask.Stop();
            }
            PutPieceTask = Routine2.Serial(
                Routine2.Parallel(
                    FirstPlayUIPresentation.RemoveMessage(),
                    FirstPlayUIPresentation.RemoveAllUI()
                ),
                FirstPlayUIPresentation.ShowMessage(pos, tutorial + "_" + turnCount + "_put", false),
                Routine2.Wait(0.1f),
                FirstPlayUIPresentation.ShowHandCursor(GetTargetCellPos(turnCount, tutorial), isUP, 0f)
            );
            return PutPieceTask;
        }

        /// <summary>
        /// skill picks the status display's primary icon; any other value picks the secondary icon.
        /// </summary>
        IEnumerator ShowIconPointer(int pieceIndex, string iconType) {
            var status = PlayerUI.Instance.StatusDisplays[pieceIndex];
            var target = iconType == "skill" ? status.primary : status.secondary;
            return FirstPlayUIPresentation.ShowPointer(GetGlobalUIPosition(target), RingPointer.Type.NORMAL);
        }

        /// <summary>
        /// Clears existing cursors and orders pieces left to right by x, with nearly equal x
        /// counted as equal. It then creates a cursor for each locked piece at local y -200 in its
        /// parent's space.
        /// </summary>
        void CreateCursor() {
            RemoveCursor();
            var pieceList = PlayerUI.Instance.BackStagePieces.Cast<DisplayObjectContainer>().ToList();
            pieceList.Sort((a, b) => {
                if(ReversidUtils.IsEqualsFloat(a.x, b.x)) { return 0; }
                return a.x > b.x ? 1 : -1;
            });
            var lockedPieceList = pieceList.ToList();
            lockedPieceList.ForEach((piece) => {
                var cpiece = piece as IBackStagePiece;
                if(!cpiece.IsLock) { return; }
                PieceCursor.Create(piece.parent.localToGlobal(new Vector2(piece.x, -200f)));
            });
        }

        void RemoveCursor() {
            PieceCursor.DisposeAll();
        }

        /// <summary>
        /// Links a piece's selection to a turn handler. On selection it removes the selected
        /// callback, then calls the handler with the stored turn and tutorial.
        /// </summary>
        class PieceEventProxy {
            readonly int turnCount;
            readonly int tutorial;
            readonly Action<int, int> callback;
            public PieceEventProxy(BackStagePiece piece, Action<int, int> callback, int turnCount, int tutorial) {
                this.callback = callback;
                this.tutorial = tutorial;
                this.turnCount = turnCount;
                // The piece's interaction is found through the proxy by its UqID and cast to
                // PieceInteraction.
                var pi = PieceInteractionProxy.Instance.GetInstanceByUqid(piece.UqID) as PieceInteraction;
                pi.AddSelectedCallback(OnSelectedPiece);
            }

            void OnSelectedPiece(PieceInteraction pieceInteraction, IBackStagePiece piece) {
                pieceInteraction.RemoveSelectedCallback();
                callback(turnCount, tutorial);
            }
        }

        /// <summary>
        /// Shows this turn's title, holds it 2 seconds, then removes it.
        /// </summary>
        IEnumerator GetTitleView(int turnCount, int tutorial) {
            var id = GetTitleID(turnCount, tutorial);
            return Routine2.Serial(
                FirstPlayUIPresentation.ShowHowToBattleTitle(id),
                Routine2.Wait(2f),
                FirstPlayUIPresentation.RemoveHowToBattleTitle()
            );

        }

        /// <summary>
        /// Maps the tutorial_turn key to a title id. Tutorial 2 turn 5 gives 5, and any other key,
        /// such as 2_3, falls back to 1.
        /// </summary>
        int GetTitleID(int turnCount, int tutorial) {
            var str = tutorial + "_" + turnCount;
            switch(str) {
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
            default:
                break;
            }
            return 1;
        }

        /// <summary>
        /// The first listed cell is the hand cursor target. The key must be one GetNextPutLocation
        /// lists, since an empty list has no element 0.
        /// </summary>
        Vector2 GetTargetCellPos(int turnCount, int tutorial) {
            var cellLocs = GetNextPutLocation(turnCount, tutorial);
            return CellLocToScreenPos(cellLocs[0]);
        }

        /// <summary>
        /// Raises the cell position 1.6 units and projects it with the main camera. Viewport y
        /// grows upward, so it is flipped when converted to stage pixels. For example, viewport
        /// (0.5, 0.25) on a 1280 by 720 stage gives (640, 540).
        /// </summary>
        Vector2 CellLocToScreenPos(ILocation loc) {
            var pos = GameBoardView.Instance.GetCellByLocation(loc).transform.position + new Vector3(0f, 1.6f);
            var viewportPoint = Camera.main.WorldToViewportPoint(pos);
            return new Vector2(viewportPoint.x * UniSWFUtils.StageRef.screenWidth, (1f - viewportPoint.y) * UniSWFUtils.StageRef.screenHeight);
        }

        /// <summary>
        /// Holds the cells for each tutorial_turn key. Index 0 is where the hand cursor points, and
        /// the select handlers place the message by index 0 or 1. Keys not listed give an empty
        /// list.
        /// </summary>
        List<ILocation> GetNextPutLocation(int turnCount, int tutorial) {
            var str = tutorial + "_" + turnCount;
            switch(str) {
            case "0_12":
                return new List<ILocation>() {
                    new Location(4, 5),
                    new Location(0, 5),
                    new Location(0, 1),
                    new Location(4, 0)
                };
            case "1_1":
                return new List<ILocation>() {
                    new Location(3, 4),
                    new Location(3, 2)
                };
            case "1_3":
                return new List<ILocation>() {
                    new Location(5, 1),
                    new Location(3, 3)
                };
            case "1_5":
                return new List<ILocation>() {
                    new Location(1, 2),
                    new Location(4, 2),
                    new Location(3, 4)
                };
            case "2_1":
                return new List<ILocation>() {
                    new Location(2, 1),
                    new Location(2, 3)
                };
            case "2_3":
                return new List<ILocation>() {
                    new Location(4, 1),
                    new Location(2, 1)
                };
            default:
                break;
            }
            return new List<ILocation>();
        }
    }
}
