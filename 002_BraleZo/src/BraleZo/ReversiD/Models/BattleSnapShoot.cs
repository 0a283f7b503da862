/*
 * Saves a battle in progress to a per-user file and reads it back so a quest or PvP battle can be
 * resumed. RecordSnapshoot copies the game master, deck registry, active particles and, in PvP,
 * the PvP state into this object. Record then serializes the whole object with SerializeWorker
 * and, when asked, writes the JSON to the quest or PvP path chosen by GameMode. Serialization runs
 * on the calling thread in both paths; the async path moves only the file write to a thread-pool
 * thread. Load_Snapshoot reads the file text and DeserializeSnapshoot turns it back into a
 * BattleSnapShoot, returning null for empty input or a failed parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using UnityEngine;

using Newtonsoft.Json;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;

namespace BraleZo.ReversiD.Models
{
    /// <summary>戦闘途中経過保存ジョブ </summary>
    public class SerializeWorker {

        /// <summary>
        /// These are volatile so a flag or result written on one thread is seen by code polling it
        /// from another, such as WaitWorker.
        /// </summary>
        public volatile bool IsComp;
        public volatile string Serialized;

        private readonly object _history;
        private string _path;
        private bool _alsoSave;

        public SerializeWorker(object history, string path, bool alsoSave) 
        {
            _history = history;
            _path = path;
            _alsoSave = alsoSave;
        }

        public void DoWork() 
        {
            try {

                // serializing is heavy using process so it take a long time. 
                Serialized = ReversidUtils.Serialize(this._history);
                // Null or empty output skips the write; IsComp is still set in finally.
                if (Serialized == null) return;
                if (string.IsNullOrEmpty(Serialized)) return;

                // save serialized-string on filepath
                if (_alsoSave) {
                    // Only reached when alsoSave was passed; SerializeAsync passes false and
                    // writes the file itself.
                    WriteToFite(_path, Serialized);
                }
            }
            catch (Exception e) {
                // Serialization and write errors are logged, not rethrown; Serialized may then be
                // null, or hold text that was not saved.
                Debug.LogError(string.Format("[Recovery] Serialize failed:\n\t{0}", e));
            }
            finally {
                // Set on every exit path, including the early returns and exceptions, so anything
                // waiting on IsComp stops waiting.
                IsComp = true;
            }
        }
        
        /// <summary>
        /// The old file is deleted before writing, so a failed write leaves no file rather than an
        /// old one. Exceptions from Delete or OpenWrite are not caught in this method.
        /// </summary>
        public void WriteToFite(string filePath, string content) 
        {
            // Destroy old history file 
            File.Delete(filePath);
            
            using(var fs = File.OpenWrite(filePath)) 
            {
                // Write new history file
                using(var sw = new StreamWriter(fs)) 
                {
                    try {
                        sw.Write(content);
                    }
                    catch(Exception e) {
                        // Write new Failed...
                        Debug.LogError(string.Format("[Recovery] History Failed to Save:\n\t{0}\n{1}", e, content));
                        File.Delete(filePath);
                    }
                }
            }
        }
    }

    /// <summary>戦闘途中保存ステート </summary>
    public class BattleSnapShoot 
    {
        ///<summary> ゲームのバージョン </summary>
        public string        AppVersion         { get; set; }

        /// <summary>開始ステート</summary>
        public State         StartAt            { get; set; }

        /// <summary>リカバリーステート</summary>
        public RecoveryState RecoveryState      { get; set; }

        /// <summary>ゲームモード</summary>
        public GameMode      GameMode           { get; set; }

        /// <summary>ゲームマスター</summary>
        public GameMaster    GameMaster         { get; set; }

        /// <summary>デック登録機</summary>
        public DeckRegistry  Decks              { get; set; }

        /// <summary>PvPシンボル</summary>
        public PvP PvP { get; set; }

        /// <summary>PvP対象</summary>
        public Main.Models.ImmutablePvPBattleOpponentModel PvPOpponent { get; set; }

        /// <summary>パーティクルエフェクトマップ</summary>
        public Dictionary<string, ParticleInfo> Particles { get; set; }
        
        /// <summary>ボード設定を完了したかどうか</summary>
        public Dictionary<int, bool> DoneSetupBoardArrangement { get; set; }
        
        /// <summary>スナップショットモード</summary>
        [JsonIgnore]
        public SnapShootMode Mode { get; set; }

        /// <summary>
        /// A new snapshot starts with no recovery needed and an empty board-arrangement map; the
        /// rest is filled by RecordSnapshoot or by deserialization.
        /// </summary>
        public BattleSnapShoot(GameMode gameMode)
        {
            GameMode              = gameMode;
            RecoveryState         = RecoveryState.NO_NEED_RECOVERY;
            DoneSetupBoardArrangement = new Dictionary<int, bool>();
        }

        public override string ToString()
        {
            return string.Format("BattleSnapShoot:\n  state:{0}\n  gameMode: {1}\n  start at: {2}\n  gameMaster:{3}\n  ", 
                                 RecoveryState, GameMode, StartAt, GameMaster != null ? GameMaster.ToString() : string.Empty);
        }
        
        /// <summary>参照修正 </summary>
        internal void FixReference()
        {
            // Logs and returns when GameMaster or its TStateMachine is missing, leaving references
            // as they are.
            if (this.GameMaster == null)
            {
                Debug.LogWarning("gamemMaster is null");
                return;
            }

            if (this.GameMaster.TStateMachine == null)
            {
                Debug.LogError("TStateMachine is null");
                return;
            }

            var battleEnv = this.GameMaster.BattleEnv;

            // リーダーヘルプを探す
            if (battleEnv.HelperCard != null && GameMode == GameMode.QUEST)
            {
                // In quest mode, points the helper model's LeaderCard at the deck's own card with
                // the same UqId, so both refer to one object. It becomes null if no card matches
                // or the match is not an ImmutableCardModel.
                battleEnv.HelperModel.LeaderCard = this.GameMaster.PlayersDeck.AllCards.FirstOrDefault(card =>
                        card.UqId == battleEnv.HelperCard.UqId) as Models.ImmutableCardModel;
            }
        }
        
        /// <summary>現在の遂行状態を取得する </summary>
        [JsonIgnore]
        public bool IsRecovering
        {
            get 
            {
                return Mode == SnapShootMode.RECOVERY;
            }
        }

        /// <summary>スタミナを消費してリトライ中かどうか </summary>
        [JsonIgnore]
        public bool IsRetryWithComsumedStartDust 
        {
            get 
            {
                return RecoveryState == RecoveryState.RETRY_RECOVERING;
            } 
        }

        /// <summary>同じMissionの次バトルから </summary>
        [JsonIgnore]
        public bool IsStartupOnMultipleBattleStage
        {
            get 
            {
                return RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING;
            } 
        }
        
        /// <summary>指定されたBattleStateから開始されているか </summary>
        public bool IsRecoveryStartAt(State battleState)
        {
            return StartAt == battleState;
        }

        /// <summary>ボードアレンジメントを設定して完了したら true </summary>
        public bool IsDoneToSetupBoardArrangement(int battleId)
        {
            // A battle id that was never recorded counts as not done.
            return DoneSetupBoardArrangement.ContainsKey(battleId) && DoneSetupBoardArrangement[battleId] == true;
        }
        
        /// <summary>戦闘途中経過の記録 (Recoverystateの更新)</summary>
        public void RecordSnapshoot(RecoveryState recoveryState)
        {
            // Recording is limited to quest and PvP modes; any other mode leaves both state and
            // file untouched.
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP) return;

            RecoveryState = recoveryState;
            // Always writes synchronously, to the file for the current game mode.
            Record(this.Path, false, true, GameMaster);
        }

        /// <summary>戦闘途中経過の記録 </summary>
        public void RecordSnapshoot(State battleState, GameMaster gameMaster, RecoveryState recoveryState, 
                                    bool alsoSave = true, bool isAsync = true)
        {
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP) return;

            // UpdateHistory logs and skips the update when gameMaster is null, but Record still
            // runs and saves the object's existing state.
            UpdateHistory(battleState, gameMaster, recoveryState);
                
            // PvP state is captured from the current singleton and bridge each time, so it matches
            // the moment of saving.
            if (this.GameMode == GameMode.PVP) 
            {
                this.PvP = PvPs.PvP.Instance;
                this.PvPOpponent =  MainBattleBridge.PvPOpponent;
            }

            Record(this.Path, isAsync, alsoSave, gameMaster);
        }
        
        /// <summary>経過を保存するための情報更新</summary>
        private void UpdateHistory(State battleState, GameMaster gameMaster, RecoveryState recoveryState)
        {
            if (gameMaster == null)
            {
                Debug.LogError("GameMasterがnullなのでHistoryは記録できません.");
                return;
            }
            
            this.RecoveryState = recoveryState;
            this.StartAt       = battleState;
            this.GameMaster    = gameMaster;
            this.Decks         = DeckRegistry.Instance;

            // パーティクルは対象盤面のみ必要
            this.Particles     = ParticleManager.Instance.ActiveBoardParticles;

            // FixReference runs after GameMaster is assigned, because it reads that property.
            FixReference();
        }

        /// <summary>途中経過を保存</summary>
        private void Record(string path, bool isAsync, bool alsoSave, GameMaster gameMaster)
        {
            // A null gameMaster yields defaults: turn 1, an empty battle number and battle id 0.
            var turnCount = gameMaster == null  ? 1 : gameMaster.TurnCount;
            var battle    = gameMaster == null  ? null : gameMaster.Battle;
            var battleNo  = battle == null      ? string.Empty : battle.BattleNO;
            var battleId  = battle == null      ? 0 : battle.BattleID;

            if (isAsync)
            {
                // Both paths give the same OnSerialized callback the battle number, id and turn
                // captured above.
                SerializeAsync(path, alsoSave, (string serialized) => OnSerialized(battleNo, battleId, turnCount, alsoSave, serialized));
            }
            else
            {
                Serialize(path, alsoSave, (string serialized) => OnSerialized(battleNo, battleId, turnCount, alsoSave, serialized));
            }
        }
        
        public void Serialize(string path, bool alsoSave, System.Action<string> callback)
        {
            AppVersion = "1.12.1";

            // alsoSave goes to the worker, so serialization and the file write both finish on this
            // thread before the callback runs.
            var saver = new SerializeWorker(this, path, alsoSave);
            saver.DoWork();
            callback(saver.Serialized);
        }

        public void SerializeAsync(string path, bool alsoSave, System.Action<string> callback)
        {
            AppVersion = "1.12.1";

            // alsoSave is withheld from the worker so DoWork only serializes; the write is queued
            // below.
            var saver = new SerializeWorker(this, path, false);
            // Serialization runs on the main thread, so the JSON matches the state at the call;
            // only the file write runs on a pool thread while the main thread keeps playing.
            saver.DoWork();
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                try
                {
                    // Skips the write when serialization produced nothing; write errors are logged
                    // on the pool thread.
                    if (alsoSave && !string.IsNullOrEmpty(saver.Serialized)) saver.WriteToFite(path, saver.Serialized);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[Recovery] History Failed to Save:\n\t{0}", e));
                }
            });

            // Completion is handed to a coroutine so that the callback runs on the main thread.
            UnityUtils.StartCoroutine(WaitWorker(saver, callback));
        }

        private IEnumerator WaitWorker(SerializeWorker worker, System.Action<string> callback)
        {
            // If IsComp is already set when the coroutine starts, it ends without calling back.
            // Otherwise it polls each frame until IsComp, then calls back only with a non-empty
            // result.
            if (worker.IsComp) yield break;
            while(!worker.IsComp) yield return null;

            if (string.IsNullOrEmpty(worker.Serialized)) yield break;

            if (callback == null) yield break;
            callback(worker.Serialized);
        }

        private void OnSerialized(string battleNo, int battleId, int turnCount, bool alsoSave, string serialized)
        {
            if (turnCount < 0)
            {
                return;
            }

            if (!alsoSave)
            {
                return;
            }
        }

        private string Path
        {
            get
            {
                // Every mode other than QUEST, including PvP, maps to the PvP file.
                return this.GameMode == GameMode.QUEST ? Path_Quest : Path_PvP;
            }
        }

        /// <summary>クエストの保存先</summary>
        public static string Path_Quest
        {
            get 
            {
                // Files live under a folder named by the user id, so each user has a separate
                // quest and PvP snapshot.
                return string.Format("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, 
                                                    UserPrefs.UserId,
                                                    "questhistory");
            }
        }

        /// <summary>PvPの保存先 </summary>
        private static string Path_PvP
        {
            get 
            {
                return string.Format("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, 
                                                    UserPrefs.UserId,
                                                    "pvphistory");
            }
        }

        /// <summary>クエストのスナップショットが存在しているか</summary>
        public static bool IsExistsQuestSnapshoot
        {
            get 
            {
                // FileInfo.Exists is false both for a missing file and for a directory at that
                // path.
                return new FileInfo(Path_Quest).Exists;
            }
        }

        /// <summary>PvPのスナップショットが存在しているか </summary>
        public static bool IsExistsPvPSnapshoot
        {
            get 
            {
                return new FileInfo(Path_PvP).Exists; 
            }
        }

        static public void DeletePvPSnapShoot()
        {
            Debug.Log("[Recovery] DeletePvPSnapShoot");
            
            try
            {
                // File.Delete does nothing when the file is absent; other failures, such as a
                // missing user folder, are logged rather than thrown.
                File.Delete(Path_PvP);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        static public void DeleteQuestSnapShoot()
        {
            Debug.Log("[Recovery] DeleteQuestSnapShoot");
            
            try
            {
                File.Delete(Path_Quest);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
		/// スナップショットの読み込み
		/// </summary>
		/// <param name="gameMode">ゲームモード</param>
		/// <returns>ファイルの内容</returns>
        public static string Load_Snapshoot(GameMode gameMode)
        {
            // スナップショット指定のゲームモードの保存ファイルが無ければ nullを返却
            if (gameMode == GameMode.QUEST && !IsExistsQuestSnapshoot) return null;
            // For other modes these existence checks are skipped and the read goes to whatever
            // path Path chooses.
            if (gameMode == GameMode.PVP   && !IsExistsPvPSnapshoot)   return null;

            // A temporary snapshot is built only to reach the private Path for this mode.
            var history = new BattleSnapShoot(gameMode); // ゲームモード
            var path    = history.Path;
            
            if (string.IsNullOrEmpty(path)) return null;

            using(var read = new StreamReader(path)) 
            {
                try 
                {
                    // Returns the raw text; parsing is left to DeserializeSnapshoot.
                    return read.ReadToEnd();
                }
                catch (Exception e) 
                {
                    Debug.LogError(string.Format("[Recovery] reading questhistory failed:{0}", e));
                    return null;
                }
            }
        }

        /// <summary>
		/// 戦闘途中経過をデシリアライズを試みる
		/// </summary>
		/// <param name="serializedStr">シリアライズ済みの文字列</param>
        /// <returns>戦闘途中保存ステート</returns>
        public static BattleSnapShoot DeserializeSnapshoot(string serializedStr)
        {
            if (string.IsNullOrEmpty(serializedStr))
            {
                return null;
            }

            BattleSnapShoot bss = null;
            try
            {
                // Parse errors are logged and mapped to null, so callers see null for both empty
                // input and unreadable data.
                bss = ReversidUtils.DeSerialize<BattleSnapShoot>(serializedStr);
            }
            catch (Exception e)
            {
                Debug.LogError("[Recovery] deserialize failed because...\n" + e);
                return null;
            }
        
            return bss;
        }

    }
}
