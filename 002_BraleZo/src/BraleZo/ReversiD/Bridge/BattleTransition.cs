using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Bridge
{
    /// <summary>
    /// 起動時に最後のPvP試合の状態を確認し、遷移先を決定する
    /// 
    /// ペナルティ時間中はBattleを起動できない
    /// 未決着の場合は一定間隔で再度チェックする
    /// 相手がいない場合は自分のスナップショットからAIで決着させてレジストする
    /// </summary>
    public class BattleTransition
    {
        public const int PENALTY_TIME = 600000;//ミリ秒
        public static BattleTransition Instance { get; private set; }
        readonly int PollingInterval = 15;//ポーリング間隔.単位は秒

        TransitionTemporary Temp;
        ImmutableSessionModel Session;
        Action<TransitionStatus> Callback;
        TransitionStatus Status;
        string BattleNo;
        BattleSnapShoot Snapshoot;

        static BattleTransition()
        {
            Instance = new BattleTransition();
        }
        public BattleTransition()
        {
        }



        /// <summary>
        /// PvPによるバトル開始の状態を確認する
        /// </summary>
        /// <param name="session"></param>
        public void GetStatus(ImmutableSessionModel session, Action<TransitionStatus> callback)
        {
            Debug.Log(string.Format("[PvP] ------- GetStatus開始 --------:{0}", Status));
            if (session == null)
            {
                throw new Exception("session's required.");
            }
            if (callback == null)
            {
                throw new Exception("callback's required.");
            }
            //二重呼び出し防止
            if (Status != TransitionStatus.UNKNOWN)
            {
                Debug.Log(string.Format("[PvP] ------- GetStatus終了 --------:{0}を返却", Status));
                callback?.Invoke(Status);
                return;
            }

            BattleNo = UserManager.Instance.User.PvPBattleNo;
            // The status is set before any server call, so a second call during processing gets
            // PROCCESING back.
            Status = TransitionStatus.PROCCESING;
            Session = session;
            Callback = (status) =>
            {
                Debug.Log(string.Format("[PvP] ------- GetStatus終了 --------:{0}を返却", status));
                callback?.Invoke(status);
            };

            //最後に試合を開始したのがPvP以外→通常モード
            //06_battle_start → 06_bps_result で battleNoが設定される
            //結果の表示はBattleMainで
            if (string.IsNullOrEmpty(BattleNo))
            {
                Debug.Log("[PvP] サーバが返すpvpbattleNoがない");
                CallNormalBack();
                return;
            }
            //最後に終了したのが無効試合でregsit後に到達した
            if (Battle.IsMatchLastNoGameNo(BattleNo))
            {
                Debug.Log("[PvP] 無効試合だが表示済みなので通常遷移");
                CallNormalBack();
                return;
            }
            // Each check starts from a fresh TransitionTemporary so values from an earlier run do
            // not carry over.
            Temp = new TransitionTemporary();
            Snapshoot = null;
            CheckPenalty();
        }


        /// <summary>
        /// 試合終了時間の見積もり
        /// </summary>
        public double BattleEndTimeEstimate
        {
            get
            {
                if (Temp == null)
                {
                    return 0;
                }
                Debug.Log(string.Format("[PvP] 試合終了時間見積もり: {0}<<{1}>>", DateTimeUtils.FromUnixTime(Temp._penaltyEndTime), Temp._penaltyEndTime));
                Debug.Log(string.Format("[PvP] 現在時間: {0}<<{1}>>", DateTimeUtils.FromUnixTime(APIClock.Instance.Now), APIClock.Instance.Now));
                bool isPenalty = Temp._penaltyEndTime > 0.0;
                // With a penalty the estimate is the penalty end plus whatever of the full
                // PENALTY_TIME the penalty itself does not cover; without one it is the battle
                // start plus PENALTY_TIME. E.g. start 1,000,000 with no penalty gives 1,600,000;
                // penalty end 2,000,000 with a 300,000 ms penalty gives 2,300,000.
                double endTimeEstimate = (isPenalty) ? (Temp._penaltyEndTime + PENALTY_TIME - Temp._penaltyTime) : (Temp._battleStartTime + PENALTY_TIME);
                return endTimeEstimate;
            }
        }


        /// <summary>
        /// キャンペーン報酬を追加する処理
        /// </summary>
        public IEnumerator PvPCampaingTask
        {
            get
            {
                if (Temp == null)
                {
                    return Routine2.Empty();
                }
                return Temp._pvpCampaingTask ?? Routine2.Empty();
            }
        }
        /// <summary>
        /// 外部処分遷移を促す強制クールタイムを解除するタイミングで呼び出す
        /// </summary>
        public void ResetStatus()
        {
            Status = TransitionStatus.UNKNOWN;
        }


        private void CallNormalBack()
        {
            Debug.Log("[PvP] 通常遷移");
            Status = TransitionStatus.NORMAL;
            //ペナルティ中のQuestに行く前のステータスチェックで、中断QuestのPvP試合を発見した時はここを通る
            var isRequiredRecovery = BattleRecovery.IsRequiredRecoveryQuest;
            // A pending quest recovery takes priority over the normal transition.
            if (isRequiredRecovery)
            {
                CallQuestBack();
                return;
            }
            Callback.Invoke(Status);
        }
        private void CallQuestBack()
        {
            Debug.Log("[PvP] Questへ");
            Status = TransitionStatus.TO_QUEST;
            Callback.Invoke(Status);
        }
        private void CallPvPBack(BattleSnapShoot snapshoot, bool isOpponentFriend)
        {
            Debug.Log("[PvP] PvPへ");
            BattleMain.PvPSnapShoot = snapshoot;

            CheckOpponentInfo(snapshoot, isOpponentFriend, () =>
            {
                Status = TransitionStatus.TO_PVP;
                Callback.Invoke(Status);
            });
        }
        private void CallPvPBack_NoGame()
        {
            Debug.Log("[PvP] 無効試合");

            //無効試合なのでスナップショットからは進められないがPvP結果を生成可能なように現在のpvptypeを設定しておく
            PvP.Instance.SetPvPType(Temp._pvpType);

            Snapshoot = new BattleSnapShoot(GameMode.PVP);
            Snapshoot.GameMaster = new GameMaster(null, null, null, null);
            Snapshoot.GameMaster.Battle.Start(BattleNo);
            Snapshoot.GameMaster.Battle.SetResult(BattleResult.NOGAME);
            //バトル画面への遷移
            CallPvPBack(Snapshoot, true);
        }
        private void CallPenaltyBack()
        {
            Debug.Log("[PvP] ペナルティ中");

            // The expiation request is scheduled for the penalty end time, and the caller is
            // immediately given a restriction status.
            PenaltyEndChecker.Start(Temp._penaltyEndTime, ExpinatePenalty);
            CallUnsettledBack();
        }
        private void CallUnsettledBack()
        {
            if (string.IsNullOrEmpty(Temp._pvpType))
            {
                Debug.LogError("pvpタイプが不明.本来ありえないはず.");
                // An unknown type is mapped to the friends restriction so the player is never sent
                // to normal mode.
                Status = TransitionStatus.RESTRICTION_FRIENDS;//通常モードに行かないようにとりあえずフレンドに行かせとく
            }
            else
            {
                Status =
                    (Temp._pvpType == "CS") ? TransitionStatus.RESTRICTION_CS :
                    (Temp._pvpType == "CM") ? TransitionStatus.RESTRICTION_CM :
                    (Temp._pvpType == "CP") ? TransitionStatus.RESTRICTION_CP :
                    /*存在しない*/              TransitionStatus.RESTRICTION_FRIENDS;
            }
            Callback.Invoke(Status);
        }
        private void CheckPenalty()
        {
            var api = new PvPBattlePenaltyCheckAPI(Session);
            api.RegisterCallback((sender, json) =>
            {
                Debug.Log(string.Format("[PvP] ペナルティチェック\n{0} {1} {2}",
                    json["pvp_battle_no"].Value,
                    json["pvp_type"].Value,
                    json["status"].Value));

                var penaltyBattleNo = json["pvp_battle_no"].Value;
                var penaltyStatus = json["status"].Value;

                Temp._pvpType = (string)json["pvp_type"];
                Temp._penaltyEndTime = json["to_time"].AsDouble;
                // The server sends penalty_time in seconds; it is scaled to milliseconds so it can
                // be combined with PENALTY_TIME and the to_time value in BattleEndTimeEstimate.
                Temp._penaltyTime = json["penalty_time"].AsDouble * 1000;
                Temp._penalty = !string.IsNullOrEmpty(penaltyStatus) && (penaltyStatus == "penalty");

                //無効試合の可能性がある時だけ対戦相手が返される(ペナルティと通常遷移の場合は返ってこない)
                var _opponentId = json["opponent_user_id"];
                if (_opponentId != null)
                {
                    // ulong.Parse throws on a non-numeric string, and that exception is raised
                    // inside the success callback.
                    Temp._opponentId = ulong.Parse((string)_opponentId);
                }
                // The battle number from penaltycheck overrides the one the user holds, and a
                // status check is run on the new number even when a penalty was reported, so the
                // penalty branch below is skipped in that case.
                if (BattleNo != penaltyBattleNo)
                {
                    Debug.Log(string.Format("[PvP] apiが返す最後のbattleNoとpenaltycheckが返すbattleNoが一致しない\napi:{0}\nuserManager:{1}", BattleNo, penaltyBattleNo));
                    //サーバ側のmatching_historyが誤っているので(LAS-3582)、一度status_checkをかけた後にこちらのbattleNoを更新する
                    BattleNo = penaltyBattleNo;
                    CheckPvPStatus();
                    return;
                }
                if (Temp._penalty)
                {
                    CallPenaltyBack();
                    return;
                }
                else
                {
                    CheckPvPStatus();
                }
            }, (sender, error) =>
            {
                if (error.Status == APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME)
                {
                    Debug.Log("[PvP] pvpbattle/penaltycheckは無効試合を返した");
                    CheckPvPStatus();
                    return;

                }
                else if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOPENALTY)
                {
                    Debug.Log("[PvP] pvpbattle/penaltycheckはペナルティなしを返した");
                    //スマホ版アプリをもう一度立ち上げて試合を行っていた場合はここに入る
                    CallNormalBack();
                    return;
                }
                //こちらのバトル結果が全て送り終わっておらずリトライをしなければいけない可能性が残っている場合
                //通信不良でタイムアウトした場合もここに入る
                Debug.LogError(error.Status);
                // Any other error, including a timeout, retries penaltycheck after PollingInterval
                // seconds with no limit on the number of attempts.
                UnityUtils.StartCoroutine(CheckAgainAfter(PollingInterval, CheckPenalty));
            });
            api.Send();
        }
        private void CheckPvPStatus()
        {
            var api = new PvPBattleCheckAPI(Session);
            api.RegisterCallback((sender, result) =>
            {
                Temp._pvpType = result.PvPType;
                Temp._battleStartTime = result.StartTime;
                // The check result can name this user on either side, so whichever id is not this
                // user's own is taken as the opponent.
                Temp._opponentId = (result.OpponentUserId != UserManager.Instance.User.UserId) ? result.OpponentUserId : result.OwnerUserId;
                Temp._isOpponentNPC = result.IsNPC;

                var res = result.Result;
                Debug.Log(string.Format("[PvP] PvPステータスチェック\n  battleNO:{0}\n  response:{1}\n  opponentId:{2}\n  isNPC:{3}\n  isWin:{4}",
                    result.BattleNo, res, Temp._opponentId, Temp._isOpponentNPC, res == "owner_win"));

                switch (res)
                {
                    case "noplayer_penalty":
                    {
                        ProcessAIBattle(true);
                        break;
                    }
                    case "noplayer_nopenalty":
                    {
                        ProcessAIBattle(false);
                        break;
                    }
                    case "unsettled":
                    {
                        UnsettledTask();
                        break;
                    }
                    case "noplayer_nogame":
                    {
                        CallPvPBack_NoGame();
                        break;
                    }
                    case "owner_win":
                    case "opponent_win":
                    case "draw":
                    {
                        //試合終了を迎えた場合(PVPタイムアウト終了の場合はregistしない)
                        //バトル結果＆ペナルティの決着済み
                        Debug.Log(string.Format("[PvP] 決着済み: {0}", result));
                        // Every finished result except a win is registered as LOSE, so a draw is
                        // reported as a loss here.
                        UnityUtils.StartCoroutine(Regist(result.IsWin ? BattleResult.WIN : BattleResult.LOSE, false));
                        break;
                    }
                    default:
                    {
                        Debug.LogError("unknown result:" + res);
                        CallNormalBack();
                        break;
                    }
                }

            }, (sender, error) =>
            {
                Debug.LogError(error.Status);
                UnityUtils.StartCoroutine(CheckAgainAfter(PollingInterval, CheckPvPStatus));
            });
            api.Send(BattleNo);
        }
        private void ProcessAIBattle(bool hasPenalty)
        {
            Action<Exception> aiFailUnsettled = (err) =>
            {
                Debug.Log(string.Format("[PvP] AI決着に失敗: {0}", err));
                // When the AI cannot settle the match, the end estimate falls back to battle start
                // plus PENALTY_TIME, and polling continues until the opponent registers or the
                // server voids the match.
                Temp._penaltyEndTime = Temp._battleStartTime + PENALTY_TIME;
                UnsettledTask();
            };
            var task = Routine2.FromEnumerator(Simulate((result) =>
            {
                if (result == BattleResult.UNKNOWN)
                {
                    aiFailUnsettled(new Exception("AI決着に失敗"));
                    return;
                }
                // A settled result is registered with hasPenalty taken from whether the server
                // answered noplayer_penalty or noplayer_nopenalty.
                UnityUtils.StartCoroutine(Regist(result, hasPenalty));
            }));
            task.ErrorHandler = aiFailUnsettled;
            UnityUtils.StartCoroutine(task);
        }
        private void UnsettledTask()
        {
            // Polling is scheduled before the callback fires, so the status check keeps repeating
            // every PollingInterval seconds while the caller sits in a restriction state.
            UnityUtils.StartCoroutine(CheckAgainAfter(PollingInterval, CheckPvPStatus));
            Debug.Log("[PvP] 未決着");
            CallUnsettledBack();
        }
        private IEnumerator Simulate(Action<BattleResult> callback)
        {
            Snapshoot = BattleRecovery.RecoveryPvP(false);
            if (Snapshoot == null)
            {
                Debug.Log("[PvP] スナップショットが存在しないのでこのユーザからのAI決着によるregistは諦め相手のレジストを待つ.10分間相手もレジストしない場合は無効試合となる");
                callback(BattleResult.UNKNOWN);
                yield break;
            }
            if (Snapshoot.GameMaster == null || Snapshoot.GameMaster.Battle == null)
            {
                Debug.Log("[PvP] questhistoryにGameMasterがないのでこのユーザからのAI決着によるregistは諦め相手のregistを待つ.10分間相手もレジストしない場合は無効試合となる");
                callback(BattleResult.UNKNOWN);
                yield break;
            }
            if (!MainBattleBridge.ValidatePvP(Snapshoot.GameMaster.Battle.BattleNO))
            {
                Debug.LogError("サーバに保存されている最後に開始したPvPのバトルナンバーがヒストリーのバトルナンバーと不一致");
                BattleSnapShoot.DeletePvPSnapShoot();
                Snapshoot = null;
                Debug.Log("[PvP] pvpbattlenoが不正なのでこのユーザからのAI決着によるregistは諦め相手のregistを待つ.10分間相手もレジストしない場合は無効試合となる");
                callback(BattleResult.UNKNOWN);
                yield break;
            }

            Debug.Log("[PvP] AIで決着");
            // The result is cleared before simulating so the stored snapshot's state does not mask
            // the simulated outcome.
            Snapshoot.GameMaster.Battle.SetResult(BattleResult.UNKNOWN);
            Snapshoot.GameMaster.SetPlayerRegion();
            var simulator = new BattleSimulator(Snapshoot.GameMaster);
            simulator.Simulate();
            // Each pass yields one frame until the simulator leaves WORKING, so the caller waits
            // without blocking the main thread.
            while (simulator.Status == SimulatorState.WORKING)
            {
                yield return null;
            }
            if (simulator.Status == SimulatorState.ERROR)
            {
                Debug.LogError("[PvP] AI決着中にエラー.このユーザからのAI決着によるregistは諦め相手のregistを待つ.10分間相手もレジストしない場合は無効試合となる");
                callback(BattleResult.UNKNOWN);
                yield break;
            }
            Debug.Log("[PvP] AIで決着した:" + simulator.Result);
            callback(simulator.Result);
        }
        private IEnumerator Regist(BattleResult result, bool hasPenalty)
        {
            if (result == BattleResult.NOGAME)
            {
                // A void match skips registration and builds the void-match snapshot instead.
                return Routine2.Func(CallPvPBack_NoGame);
            }

            //AI決着した場合はスナップショットをもらっていない.決着済み通知で受け取っていたらそちらを使う
            Snapshoot = Snapshoot ?? BattleRecovery.RecoveryPvP(false);

            //PvPレジストがpvptypeが必要なのでPvPのシングトンインスタンスにpvptypeを入れておく(通常ここではnull)
            if (Snapshoot.PvP == null)
            {
                var pvp = PvP.Instance;
                pvp.SetPvPType(Temp._pvpType);
                Snapshoot.PvP = pvp;
            }

            // The penalty flag is only passed through when the opponent is an NPC; against a human
            // the expression always yields false.
            var isOpponentNPC = (Snapshoot.PvP != null) ? Snapshoot.PvP.IsOpponentNPC : (Temp != null) ? Temp._isOpponentNPC : false;
            //ここでregistする
            var registTask = Routine2.FromEnumerator(MainBattleBridge.CallPvPRegistAPI(
                BattleNo,
                result,
                true,
                Snapshoot.GameMaster.PlayersDeck,
                Snapshoot.GameMaster.OpponentsDeck,
                null,
                new BattleKPIDTO(Snapshoot.GameMaster.BattleKPI),
                (isOpponentNPC) ? hasPenalty : isOpponentNPC,
                (error) =>
                {
                    Debug.LogError(string.Format("registでエラー:{0}", error));
                    CallNormalBack();
                }, 
                (campaing, penalty, res, isfriend, rewardRegistry) => {
                    Debug.Log(string.Format("[PvP] レジスト成功: {0}", res));
                    if (penalty == null)
                    {
                        //バトル終了後のリザルは PvPでのノーゲームの場合は除いてスナップショットからのreward_registryが対象だが
                        //サーバからのが最新なので　ここで上書き
                        Snapshoot.GameMaster.RewardRegistry.SetRewards(rewardRegistry);

                        PrepareRegisterdBattleResultDisplay(Snapshoot,res, campaing, isfriend);
                        return;
                    }
                    Temp._penalty = true;
                    // A penalty returned by the register call switches to penalty handling,
                    // waiting until _endTime before expiation.
                    Temp._penaltyEndTime = penalty._endTime;
                    CallPenaltyBack();
                },
                null));
            registTask.ErrorHandler = (ex) =>
            {
                Debug.LogError(string.Format("registでエラー:{0}", ex));
                CallNormalBack();
            };
            return Routine2.Lazy(() => registTask);
        }
        private void ExpinatePenalty()
        {
            Debug.Log(string.Format("[PvP] ペナルティ贖罪: {0}", DateTimeUtils.FromUnixTime(APIClock.Instance.Now)));
            var api = new PvPBattlePenaltyExpiateAPI(Session);
            api.RegisterCallback((sender, result, resultModel) =>
            {
                //ペナルティを食らったバトルに対応する最終バトルスナップショットから
                //PvPの対戦相手の基本情報を復元する
                var snapshoot = BattleRecovery.RecoveryPvP(false);

                Debug.Log(string.Format("[PvP] 贖罪成功!\nresult:{0}\nrewards:{1}", result, resultModel));
                MainBattleBridge.RegisterPvPRewards(resultModel, result == "win" ? BattleResult.WIN : BattleResult.LOSE, 
                    (campaing, penalty, res, isfriend, rewardRegistry) => {
                    snapshoot.GameMaster.RewardRegistry.SetRewards(rewardRegistry);
                    PrepareRegisterdBattleResultDisplay(snapshoot,res,campaing,isfriend);
                });
            }, (sender, error) =>
            {
                if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOTYETABSOLVE)
                {
                    Debug.Log(string.Format("[PvP] まだペナルティ時間内だったので{0}秒後にもう一度贖罪", PollingInterval));
                    // The penalty has not yet been cleared on the server, so expiation is retried
                    // after PollingInterval seconds.
                    UnityUtils.StartCoroutine(CheckAgainAfter(PollingInterval, ExpinatePenalty));
                    return;
                }
                else if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOPENALTY)
                {
                    Debug.Log("[PvP] ペナルティではなかった");
                    CheckPvPStatus();
                    return;
                }
                else if (error.Status == APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME)
                {
                    Debug.Log("[PvP] バージョン違いのクラスマッチ");
                    CallPvPBack_NoGame();
                    return;

                }
                // Any other error also retries expiation after PollingInterval seconds with no
                // limit.
                Debug.LogError(error);
                UnityUtils.StartCoroutine(CheckAgainAfter(PollingInterval, ExpinatePenalty));
            });
            api.Send();

        }
        private void PrepareRegisterdBattleResultDisplay(BattleSnapShoot snapshoot, BattleResult res, IEnumerator campaing, bool isfriend)
        {
            Debug.Log("[PvP] registが成功したのでバトル結果を表示するための準備をする");
            Debug.Log(string.Format("[PvP] 対戦相手は友達: {0}", isfriend));
            snapshoot.GameMaster.Battle.SetResult(res);
            Temp._pvpCampaingTask = campaing;
            CallPvPBack(snapshoot, isfriend);
        }
        private IEnumerator CheckAgainAfter(int sec, Action next)
        {
            var now = Time.time;
            var end = now + sec;
            // Time.time is scaled game time, so a change in time scale stretches or shortens the
            // wait. The loop waits at least sec seconds and at most one extra frame.
            while (now <= end)
            {
                now = Time.time;
                yield return null;
            }
            next();
        }
        /// <summary>
        /// 対戦相手の情報をスナップショットのヘルパーに設定してから次の処理へ進む
        /// </summary>
        /// <param name="snapshoot"></param>
        /// <param name="isOpponentFriend"></param>
        /// <param name="next"></param>
        private void CheckOpponentInfo(BattleSnapShoot snapshoot, bool isOpponentFriend, Action next)
        {
            Debug.Log(string.Format("[PvP] CheckOpponentInfo Temp._opponentId:{0}", Temp._opponentId));
            //ゲームモードや無効試合など対戦相手がいない場合
            if (Temp._opponentId == 0)
            {
                next();
                return;
            }
            if (snapshoot == null)
            {
                Debug.LogError("snapshoot is null");
                next();
                return;
            }

            var battleEnv = snapshoot.GameMaster.BattleEnv;

            if (battleEnv.HasHelper)
            {
                Debug.Log(string.Format("[PvP] スナップショットに対戦相手の情報があるので改めて取得の必要なし: {0}", snapshoot.PvPOpponent));
                // The flag is combined with OR so a friend flag already set on the helper is never
                // cleared.
                battleEnv.HelperModel.IsFriend |= isOpponentFriend;
                //自分のidがLastBattleUserModelに保存されていない時への対応
                MainBattleBridge.SetPvPOpponent(snapshoot.PvPOpponent);
                next();
            }
            else
            {
                UnityUtils.StartCoroutine(Routine2.Serial(
                    MainBattleBridge.GetOpponentInfo(Temp._opponentId, Temp._isOpponentNPC, (opponent) =>
                    {
                        // The helper is built from the fetched opponent before next runs, because
                        // Routine2.Serial runs the two steps in order.
                        battleEnv.Initialize(MainBattleBridge.CreateHelperAsOpponent(opponent));
                        battleEnv.HelperModel.IsFriend |= isOpponentFriend;
                    }),
                    Routine2.Func(next)));
            }

        }

    }
}
