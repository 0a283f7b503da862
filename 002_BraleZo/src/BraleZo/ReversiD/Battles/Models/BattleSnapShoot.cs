/*
 * Saves a battle's progress to a per-user file during quest and PvP play, and reads it back so the
 * battle can be resumed. Recording has two steps. First it captures the current battle state, the
 * GameMaster, the deck registry and, in PvP, the PvP session and opponent. Then it hands the whole
 * object to a SerializeWorker, which turns it into JSON and writes it to the quest or PvP file
 * chosen by GameMode. In the asynchronous path the JSON is built on the calling thread and only
 * the file write moves to a pool thread. Loading reads the raw text for a mode, and
 * DeserializeSnapshoot rebuilds the object; both return null on any failure.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;

using Newtonsoft.Json;
using UniLinq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class BattleSnapShoot
    {
        /// <summary>
        /// Every new snapshot starts as NO_NEED_RECOVERY with an empty arrangement map. The mode
        /// fixed here decides which file Path points to.
        /// </summary>
        public BattleSnapShoot (GameMode gameMode)
        {
            GameMode = gameMode;
            RecoveryState = RecoveryState.NO_NEED_RECOVERY;
            DoneSetupBoardArrangement = new System.Collections.Generic.Dictionary<int, bool> ();
        }

        #region properties

        public string AppVersion { get; set; }

        /// <summary>
        /// The battle state to resume from. IsRecoveryStartAt compares callers' states against it.
        /// </summary>
        public State StartAt { get; set; }

        public RecoveryState RecoveryState {get;set;}

        public GameMode GameMode {get;set;}

        public GameMaster GameMaster {get;set;}

        public DeckRegistry Decks {get;set;}

        public PvP PvP { get; set; }

        public ImmutablePvPBattleOpponentModel PvPOpponent { get; set; }

        /// <summary>
        /// Keyed by battle id. IsDoneToSetupBoardArrangement reads it, and a missing key counts as
        /// not done.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, bool> DoneSetupBoardArrangement { get; set; }

        /// <summary>
        /// Mode is never written to the file, so a deserialized snapshot has the enum's default
        /// value until a caller sets it.
        /// </summary>
        [JsonIgnore]
        public SnapShootMode Mode { get; set; }

        public override string ToString ()
        {
            return string.Format ("BattleSnapShoot:\n  state:{0}\n  gameMode: {1}\n  start at: {2}\n  gameMaster:{3}\n  ", RecoveryState, GameMode, StartAt, GameMaster != null ? GameMaster.ToString () : string.Empty);
        }

        #endregion

        #region RefrenceFixer


        /// <summary>
        /// Stops with a log when there is no GameMaster or no TStateMachine. Otherwise, for a quest
        /// battle with a helper card, it looks up the card with the same UqId in the player's deck
        /// and stores that instance on the helper model. If the deck has no such card, it stores
        /// null.
        /// </summary>
        internal void FixReference ()
        {
            if (null == GameMaster) {
                UnityEngine.Debug.LogWarning ("gamemMaster is null");
                return;
            }

            if (null == GameMaster.TStateMachine) {
                UnityEngine.Debug.LogError ("TStateMachine is null");
                return;
            } 	                

            var battleEnv = GameMaster.BattleEnv;
            if (null != battleEnv.HelperCard && GameMode == GameMode.QUEST) {
                battleEnv.HelperModel.HelperCard = GameMaster.PlayersDeck.AllCards.FirstOrDefault (card => card.UqId == battleEnv.HelperCard.UqId) as BraleZo.ReversiD.Models.ImmutableCardModel;
            }
        }

        #endregion

        #region state

        [JsonIgnore]
        public bool IsRecovering {
            get { return Mode == SnapShootMode.RECOVERY; }
        }

        [JsonIgnore]
        public bool IsRetryWithComsumedStartDust {
            get {
                return this.RecoveryState == RecoveryState.RETRY_RECOVERING;
            }
        }

        [JsonIgnore]
        public bool IsStartupOnMultipleBattleStage {
            get {
                return this.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING;
            }
        }

        public bool IsRecoveryStartAt (State battleState)
        {
            return StartAt == battleState;
        }

        /// <summary>
        /// For example, with the map {1: true, 2: false}, battle 1 gives true, and battles 2 and 3
        /// both give false.
        /// </summary>
        public bool IsDoneToSetupBoardArrangement (int battleId)
        {
            return DoneSetupBoardArrangement.ContainsKey (battleId) && DoneSetupBoardArrangement [battleId];
        }

        #endregion


        /// <summary>
        /// 内容はなにもさわらず、BattleSnapShootの状態を確定して記録する.
        /// SnapshootRecorderのマネージャーが使用する想定.
        /// </summary>
        /// <param name="recoveryState">Retry or Next Battle.</param>
        public void RecordSnapshoot (RecoveryState recoveryState)
        {
            // The gate is the application-wide mode from ApplicationSettings, not this snapshot's
            // GameMode.
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP) {
                return;
            }

            // Only the recovery state changes here; everything else is serialized as it already
            // stands.
            RecoveryState = recoveryState;
            // Writes to the file that matches GameMode, synchronously, and keeps the history
            // already held.
            Record (Path, false, true);
        }

        /// <summary>
        /// Captures state, then writes. With alsoSave false, the JSON is built but no file is
        /// written.
        /// </summary>
        public void RecordSnapshoot (State battleState
                                   , GameMaster gameMaster
                                   , RecoveryState recoveryState
                                   , bool alsoSave = true
                                   , bool isAsync = true)
        {
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP) {
                return;
            }

            // 対局進行に必要な情報を保存する.
            UpdateHistory (battleState, gameMaster, recoveryState);

            // pvp 
            if (GameMode == GameMode.PVP) {
                // PvP state is captured only in PvP mode. Quest snapshots leave these properties
                // as they were.
                this.PvP = PvP.Instance;
                this.PvPOpponent = MainBattleBridge.PvPOpponent;
            }

            // As in the one-argument overload, the file here follows GameMode.
            Record (Path, isAsync, alsoSave);
        }

        private void UpdateHistory (State battleState
            , GameMaster gameMaster
            , RecoveryState recoveryState)
        {
            // When gameMaster is null nothing is updated, but RecordSnapshoot still goes on to
            // serialize the previous content.
            if (null == gameMaster) {
                UnityEngine.Debug.LogError ("GameMasterがnullなのでHistoryは記録できません.");
                return;
            }
            RecoveryState = recoveryState;
            this.StartAt = battleState;
            this.GameMaster = gameMaster;

            // Snapshootのために保存が必要な項目を追加する.
            // ライブラリ上で不要な情報として削除されてしまう場合の保険.
            Decks = DeckRegistry.Instance;

            // Runs after GameMaster is assigned, so the helper card is resolved against the new
            // deck.
            FixReference ();
        }

        private void Record (string path, bool isAsync, bool alsoSave)
        {
            if (isAsync) {
                SerializeAsync (path, alsoSave);
            } else {
                Serialize (path, alsoSave);
            }
        }

        public void Serialize (string path, bool alsoSave)
        {
            // Stamped just before serializing so the version is part of the JSON.
            AppVersion = "2.3.1";

            // Serializes and, if asked, writes on the caller's thread. DoWork logs failures
            // instead of throwing them.
            var worker = new SerializeWorker (this, path, alsoSave);
            worker.DoWork ();
        }

        public void SerializeAsync (string path, bool alsoSave)
        {
            AppVersion = "2.3.1";

            // The worker is given false so that DoWork only serializes. The write is done
            // separately on the pool thread below.
            var worker = new SerializeWorker (this, path, false);

            // Serialization runs on the main thread, so the JSON matches the state at the call;
            // only the file write runs on a pool thread while the main thread keeps playing.
            worker.DoWork ();
            // The callback skips the write when serialization failed, because DoWork then leaves
            // Serialized null or empty. Exceptions from the write are logged here rather than
            // escaping the pool thread.
            ThreadPool.QueueUserWorkItem (obj => {
                try {
                    if (alsoSave && !string.IsNullOrEmpty (worker.Serialized)) {
                        worker.WriteToFite (path, worker.Serialized);
                    }
                } catch (Exception e) {
                    UnityEngine.Debug.LogError (string.Format ("[Recovery] History Failed to Save:\n\t{0}", e));
                }
            });

            UnityUtils.StartCoroutine (WaitWorker (worker));
        }

        private IEnumerator WaitWorker (SerializeWorker worker)
        {
            // Yields one frame at a time until the finally block of DoWork sets IsComp.
            while (!worker.IsComp) {
                yield return null;
            }

            // 解析に失敗してたらなにもしない
            if (string.IsNullOrEmpty (worker.Serialized)) {
                yield break;
            } 
        }

        /// <summary>
        /// Only QUEST maps to the quest file. Every other mode, PvP included, maps to the pvp file.
        /// </summary>
        private string Path {
            get {
                return GameMode == GameMode.QUEST ? Path_Quest : Path_PvP;
            }
        }

        public static string Path_Quest {
            // Resolves to PersistentDataPath/UserId/questhistory, so each user id has its own
            // file.
            get { return string.Format ("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, UserPrefs.UserId, "questhistory"); }
        }

        static string Path_PvP { 
            get { return string.Format ("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, UserPrefs.UserId, "pvphistory"); }
        }

        /// <summary>
        /// Load_Snapshoot checks these before opening a file, so a missing file gives null rather
        /// than an exception.
        /// </summary>
        public static bool IsExistsQuestSnapshoot {
            get {
                return new FileInfo (Path_Quest).Exists;
            }
        }

        public static bool IsExistsPvPSnapshoot {
            get {
                return new FileInfo (Path_PvP).Exists;
            }
        }

        /// <summary>
        /// Errors are logged, not rethrown. File.Delete does not treat a missing file as an error.
        /// </summary>
        public static void DeletePvPSnapShoot () {
            UnityEngine.Debug.Log ("[Recovery] DeletePvPSnapShoot");
            try {
                File.Delete (Path_PvP);
            } catch (Exception e) {
                UnityEngine.Debug.LogError(e);
            }
        }

        public static void DeleteQuestSnapShoot () {
            UnityEngine.Debug.Log ("[Recovery] DeleteQuestSnapShoot");
            try {
                File.Delete (Path_Quest);
            } catch (Exception e) {
                UnityEngine.Debug.LogError(e);
            }
        }

        /// <summary>
        /// Returns the file's raw text or null. It does not deserialize; pass the result to
        /// DeserializeSnapshoot.
        /// </summary>
        public static string Load_Snapshoot (GameMode gameMode)
        {

            if (gameMode == GameMode.QUEST && !IsExistsQuestSnapshoot) {
                return null;
            }

            if (gameMode == GameMode.PVP && !IsExistsPvPSnapshoot) {
                return null;
            }

            var snapshoot = new BattleSnapShoot (gameMode);
            var path = snapshoot.Path;
            if (string.IsNullOrEmpty (path)) {
                return null;
            }

            // Only ReadToEnd is inside the try. Opening the stream sits outside it.
            using (var sr = new StreamReader (path)) {
                try {
                    return sr.ReadToEnd ();
                } catch (System.Exception e) {
                    UnityEngine.Debug.LogError (string.Format ("[Recovery] reading questhistory failed:{0}", e));
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null both for empty input and for any deserialization exception, so callers only
        /// need to check for null.
        /// </summary>
        public static BattleSnapShoot DeserializeSnapshoot (string serializedStr)
        {
            if (null == serializedStr || string.IsNullOrEmpty (serializedStr)) {
                return null;
            }

            BattleSnapShoot s = null;
            try {
                s = ReversidUtils.DeSerialize<BattleSnapShoot> (serializedStr);
            } catch (System.Exception e) {
                UnityEngine.Debug.LogError (string.Format ("[Recovery] deserialize failed because...\n{0}", e));
                return null;
            }

            return s;
        }
    }

    /// <summary>
    /// Does one serialization and an optional write. IsComp and Serialized are volatile so that a
    /// pool thread or coroutine reading them sees the latest values.
    /// </summary>
    public class SerializeWorker
    {
        public volatile bool IsComp;
        public volatile string Serialized;
        readonly object _history;
        string _path;
        bool _alsoSave;

        public SerializeWorker (object history, string path, bool alsoSave)
        {
            _history = history;
            _path = path;
            _alsoSave = alsoSave;
        }

        /// <summary>
        /// IsComp is set in finally, so it becomes true after failures as well. When serialization
        /// throws, Serialized stays null.
        /// </summary>
        public void DoWork ()
        {
            try {
                Serialized = ReversidUtils.Serialize (_history);
                if (null == Serialized) {
                    return;
                }
                if (string.IsNullOrEmpty (Serialized)) {
                    return;
                }

                if (_alsoSave) {
                    WriteToFite (_path, Serialized);
                }
            } catch (System.Exception e) {
                UnityEngine.Debug.LogError(string.Format("[Recovery] Serialize failed:\n\t{0}", e));
            } finally {
                IsComp = true;
            }
        }

        /// <summary>
        /// Errors from Delete or OpenWrite go to the caller. In the async path the pool-thread try
        /// catches them.
        /// </summary>
        public void WriteToFite(string filePath, string content)
        {
            // OpenWrite does not truncate an existing file, so deleting first keeps a shorter JSON
            // from leaving stale bytes of the old one at the end.
            File.Delete (filePath);
            using( FileStream stream = File.OpenWrite(filePath) ) {
                using( StreamWriter writer = new StreamWriter(stream) ) {
                    try {
                        writer.Write (content);
                    } catch (Exception e) {
                        UnityEngine.Debug.LogError(string.Format("[Recovery] History Failed to Save:\n\t{0}\n{1}", e, content));
                        // Removes a half-written file so a later load does not read broken JSON.
                        File.Delete (filePath);
                    }
                }
            }
        }
    }
}
