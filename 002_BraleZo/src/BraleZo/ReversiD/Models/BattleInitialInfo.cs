/*
 * Holds the setup of a battle: area and stage identity, wave counts, an optional helper player,
 * boss lines, per-battle board and BGM data, bonuses and stamps. There are two ways to fill it.
 * From server data, the Initialize overloads run first, then the Register methods parse SimpleJSON
 * nodes. When restored from a saved snapshot, the Newtonsoft JsonConstructor routes through the
 * same Initialize and then sets the remaining fields directly. AllBoardInfo, keyed by battle id
 * starting at 1, drives GetEnv, GetSpecificBGM, GetMapTYpe, BGMNames and the stamp checks. The
 * helper accessors fall back to empty or zero values when there is no helper.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Bridge;

using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// ヘルパー情報
    /// </summary>
    public class Helper
    {
        public Helper ()
        {
        }

        public string Token { get; set; }

        public string Name { get; set; }

        public ulong ID { get; set; }

        public int WonCount { get; set; }

        public int Rank { get; set; }

        /// <summary>
        /// In quest snapshots, BattleSnapShoot.FixReference replaces this with the matching card
        /// instance from the player's deck.
        /// </summary>
        public ImmutableCardModel HelperCard { get; set; }

        public bool IsFriend { get; set; }

        public override string ToString ()
        {
            return string.Format ("Helper\n    Token: {0}\n    Name: {1}\n    ID: {2}\n    Won: {3}\n    Rank: {4}\n    HelperCard: {5}\n    IsFriend: {6}\n"
                                     , this.Token
                                     , this.Name
                                     , this.ID
                                     , this.WonCount
                                     , this.Rank
                                     , this.HelperCard
                                     , this.IsFriend);
        }
    }

    public class BattleInitialInfo
    {
        #region constructors

        /// <summary>
        /// Creates an empty BossSerif and board map so RegisterBossSerif and the string
        /// RegisterBoardInfo can be called without null checks. All other fields keep their
        /// defaults.
        /// </summary>
        public BattleInitialInfo ()
        {
            BossSerif = new BossSerif ();
            AllBoardInfo = new System.Collections.Generic.Dictionary<int, StageAndBoardInfo> ();
        }

        /// <summary>
        /// Jsonデシリアライズ時に使用されるコンストラクタ.
        /// </summary>
        [JsonConstructor]
        public BattleInitialInfo (Helper helperModel,
                                 int areaID, Env areaEnv, string areaName,
                                 string stageID, string stageName, int waves, int wavesWithExtra, ExtraBattleNotification extraBattle,
                                 BossSerif bossSerif,
                                 System.Collections.Generic.Dictionary<int, StageAndBoardInfo> allBoardInfo,
                                 bool isExtremeBattle,
                                 System.Collections.Generic.List<int> specBossIndex,
                                 List<IBonus> bonusList,
                                 StampProxy stampProxy,
                                 string battleBGM,string winBGM,string loseBGM,string stageSelectClick,
                                  Tribe areaBossTribe
                                 )
        {
            // Newtonsoft binds the JSON properties to these parameters by name, so renaming a
            // property or a parameter alone stops it from being restored. Shared fields go through
            // Initialize; the rest are assigned below and replace the objects the default
            // constructor would create.
            Initialize (helperModel,
                       areaID, areaEnv, areaBossTribe, areaName,
                       stageID, stageName, waves, wavesWithExtra,
                       bonusList,
                       battleBGM, winBGM, loseBGM, stageSelectClick
                       );
            BossSerif = bossSerif;
            AllBoardInfo = allBoardInfo;
            IsExtremeBattle = isExtremeBattle;
            SpecBossIndex = specBossIndex;
            StampProxy = stampProxy;
            // Takes the serialized value whole, SE included.
            ExtraBattle = extraBattle;
        }

        #endregion

        /// <summary>
        /// The first draw picks the prefix: above 0.5 gives "hell", otherwise "hvn". The second is
        /// scaled to 6 and rounded up. For example, draws of 0.7 and 0.42 give 2.52, which rounds
        /// up to 3, producing "hell3". A draw of exactly 0 gives 0.
        /// </summary>
        public static string RandomStageAssetId ()
        {
            var key = UnityEngine.Random.value > 0.5f ? "hell" : "hvn";
            var prof = UnityEngine.Mathf.CeilToInt (UnityEngine.Random.value * 6f);
            return key + prof;
        }

        #region accessors

        /// <summary>
        /// Set only through Initialize or JSON. Null means the battle has no helper, and the
        /// accessors below then return empty or zero.
        /// </summary>
        public Helper HelperModel { get; private set; }

        [JsonIgnore]
        public bool HasHelper {
            get { return null != HelperModel; }
        }

        [JsonIgnore]
        public string HelperToken {
            get { return HasHelper ? HelperModel.Token : string.Empty; }
        }

        [JsonIgnore]
        public string HelperName {
            get { return HasHelper ? HelperModel.Name : string.Empty; }
        }

        [JsonIgnore]
        public ulong HelperID {
            get { return HasHelper ? HelperModel.ID : 0; }
        }

        [JsonIgnore]
        public int HelperWonCount {
            get { return HasHelper ? HelperModel.WonCount : 0; }
        }

        [JsonIgnore]
        public int HelperRank {
            get { return HasHelper ? HelperModel.Rank : 0; }
        }

        [JsonIgnore]
        public ImmutableCardModel HelperCard {
            get { return HasHelper ? HelperModel.HelperCard : null; }
        }

        [JsonIgnore]
        public bool IsHelperFriend {
            get { return HasHelper && HelperModel.IsFriend; }
        }

        /// <summary>
        /// True when the stage id contains an 'e' or a 't' anywhere. For example, "e12" and "t3"
        /// are events and "102" is not; a null or empty id is not.
        /// </summary>
        [JsonIgnore]
        public bool IsEvent {
            get {
                return !string.IsNullOrEmpty (StageID) && (StageID.Contains ("e") || StageID.Contains ("t"));
            }
        }

        public virtual int AreaID { get; private set; }

        public virtual Env AreaEnv { get; private set; }

        public virtual string AreaName { get; private set; }

        public virtual string StageID { get; private set; }

        public virtual string StageName { get; private set; }

        /// <summary>
        /// StartExtraBattle copies WavesWithExtra into Waves, so Waves grows only once the extra
        /// battle begins.
        /// </summary>
        public virtual int Waves { get; private set; }

        public virtual int WavesWithExtra { get; private set; }

        public virtual ExtraBattleNotification ExtraBattle { get; private set; }

        public virtual BossSerif BossSerif { get; private set; }

        public virtual bool IsExtremeBattle { get; private set; }

        public virtual List<int> SpecBossIndex { get; private set; }

        public virtual List<IBonus> BonusList { get; private set; }

        public virtual StampProxy StampProxy { get; private set; }

        public string BattleBgm { get; protected set; }

        public string WinBgm { get; protected set; }

        public string LoseBgm { get; protected set; }

        public string StageSelectClick { get; protected set; }

        [JsonIgnore]
        public string[] BGMNames {
            get {
                var names = new List<string> ();
                names.Add (this.BattleBgm);
                names.Add (this.WinBgm);
                names.Add (this.LoseBgm);
                names.Add (this.StageSelectClick);
                foreach (var kvp in this.AllBoardInfo) {
                    names.Add (kvp.Value.BattleBGM);
                }
                return names.Where (x => !string.IsNullOrEmpty (x)).ToArray ();
            }
        }

        [JsonIgnore]
        public JSONNode OpponentStampList { get; protected set; }

        [JsonIgnore]
        public bool HasSpecificSound {
            get {
                return this.BGMNames.Count () > 0;
            }
        }

        public virtual Tribe AreaBossTribe { get; private set; }

        /// <summary>
        /// GetEnv throws for an unregistered battle id; that case is logged here and returns null.
        /// </summary>
        public string GetSpecificBGM (int battleId)
        {
            try {
                return this.GetEnv (battleId).BattleBGM;
            } catch (Exception e) {
                UnityEngine.Debug.LogError (e);
                return null;
            }
        }

        [JsonIgnore]
        public bool HasOpponentSerif {
            // True when at least one registered board has an enemy stamp.
            get { return this.AllBoardInfo.ToList ().Any(child => child.Value.EnemyStampList.Count > 0 ); }
        }

        public Dictionary<int, StageAndBoardInfo> AllBoardInfo { get; private set; }

        #endregion

        #region Override

        /// <summary>
        /// The clone gets a new dictionary, but its values and every other reference field (helper,
        /// boss lines, extra battle, boss index list) are shared with the source. Bonus list, stamp
        /// proxy, boss tribe and BGM names are not copied and keep the defaults of the
        /// parameterless constructor. If the source map is null, the clone keeps its own empty map.
        /// </summary>
        public BattleInitialInfo Clone ()
        {
            var clonedInstance = new BattleInitialInfo ();
            clonedInstance.AreaID = this.AreaID;
            clonedInstance.AreaEnv = this.AreaEnv;
            clonedInstance.AreaName = this.AreaName;
            clonedInstance.StageID = this.StageID;
            clonedInstance.StageName = this.StageName;
            clonedInstance.Waves = this.Waves;
            clonedInstance.WavesWithExtra = this.WavesWithExtra;
            clonedInstance.ExtraBattle = this.ExtraBattle;
            clonedInstance.BossSerif = this.BossSerif;
            clonedInstance.HelperModel = this.HelperModel;

            clonedInstance.IsExtremeBattle = this.IsExtremeBattle;
            clonedInstance.SpecBossIndex = this.SpecBossIndex;

            if (this.AllBoardInfo != null) {
                clonedInstance.AllBoardInfo = this.AllBoardInfo.ToDictionary (kvp => kvp.Key, kvp => kvp.Value);
            }

            return clonedInstance;
        }

        /// <summary>
        /// Takes the new notification but carries the current SE across, so a jingle set by
        /// RegisterExtraInfo survives the update.
        /// </summary>
        public void SetExtraBattle (ExtraBattleNotification extraBattle)
        {
            this.ExtraBattle = extraBattle.SetSE (this.ExtraBattle.SE);
        }

        internal void StartExtraBattle ()
        {
            Waves = WavesWithExtra;
        }

        /// <summary>
        /// Does not touch BossSerif, AllBoardInfo, StampProxy, IsExtremeBattle or SpecBossIndex.
        /// Those come from the Register methods or the JSON constructor.
        /// </summary>
        public void Initialize (Helper helperModel,
                                int areaID, Env areaEnv, Tribe areaBossTribe, string areaName,
                                string stageID, string stageName, int waves, int wavesWithExtra,
                                List<IBonus> bonusList,
                                string battleBGM = null, string winBGM = null, string loseBGM =null, string stageSelectClick = null
                               )
        {
            HelperModel = helperModel;

            AreaID = areaID;
            AreaEnv = areaEnv;
            AreaBossTribe = areaBossTribe;
            AreaName = areaName;

            StageID = stageID;
            StageName = stageName;

            Waves = waves;
            WavesWithExtra = wavesWithExtra;

            BonusList = bonusList;
            BattleBgm = battleBGM;
            WinBgm = winBGM;
            LoseBgm = loseBGM;
            StageSelectClick = stageSelectClick;
        }

        public void Initialize (Helper helperModel, string pvpEventName)
        {
            Initialize (helperModel);
            StageName = pvpEventName;
        }
            
        /// <summary>
        /// Single-battle setup: one wave, with no extra wave to add. Area and stage fields keep
        /// their previous values.
        /// </summary>
        public void Initialize (Helper helperModel)
        {
            HelperModel = helperModel;
            Waves = 1;
            WavesWithExtra = 1;
        }

        public void InitializeStampProxy ()
        {
            StampProxy = new StampProxy ();
        }

        public void RegisterBossSerif (JSONArray before, JSONArray after, JSONArray extra_after)
        {
            BossSerif.Initialize (before, after, extra_after);
        }

        /// <summary>
        /// Replaces the whole map. The key counter advances inside the key selector, so three deck
        /// nodes become battles 1, 2 and 3 in node order. map_type_id becomes the stage asset id
        /// and board_type_id the board id. The extra node supplies BGM and enemy stamps.
        /// </summary>
        public void RegisterBoardInfo (JSONNode enemyDecks)
        {
            int key = 1;
            this.AllBoardInfo = enemyDecks.Childs.ToDictionary(json => key++, json => new StageAndBoardInfo(json["map_type_id"].Value, json["board_type_id"].Value, json["extra"]));
        }

        /// <summary>
        /// Any existing key 1 triggers a full clear, so afterwards battle 1 holds only this board.
        /// AreaEnv follows the asset id: "hvn3" gives HEAVEN and anything else gives HELL.
        /// </summary>
        public void RegisterBoardInfo (string stageAssetID, string boardID)
        {
            if (this.AllBoardInfo.ContainsKey (1)) {
                this.AllBoardInfo.Clear ();
            }
            this.AllBoardInfo.Add (1,new StageAndBoardInfo (stageAssetID, boardID));
            UnityEngine.Debug.LogFormat ("[Battle] RegisterBoardInfo\nstageAssetId: {0}\nboardId: {1}", stageAssetID, boardID);
            this.AreaEnv = stageAssetID.Contains ("hvn") ? Env.HEAVEN : Env.HELL;
        }

        /// <summary>
        /// Throws rather than returning null, so callers must catch the exception or only ask for
        /// registered ids.
        /// </summary>
        public virtual StageAndBoardInfo GetEnv (int battleId)
        {
            if (!this.AllBoardInfo.ContainsKey (battleId)) {
                throw new Exception (string.Format ("battleID <<{0}>> has no env", battleId));
            }
            return this.AllBoardInfo [battleId];
        }

        /// <summary>
        /// "hvn" is checked before "hell". For example, "hvn2" gives HEAVEN, "hell5" gives HELL,
        /// and any other id gives UNKNOWN.
        /// </summary>
        public Env GetMapTYpe (int battleId)
        {
            var assetId = GetEnv (battleId).StageAssetId;
            return assetId.Contains ("hvn") ? Env.HEAVEN : assetId.Contains ("hell") ? Env.HELL : Env.UNKNOWN;
        }

        public void RegisterExtraInfo (JSONNode extraInfo)
        {
            // A missing "extreme" key reads as false under SimpleJSON's AsBool.
            IsExtremeBattle = extraInfo ["extreme"].AsBool;
            if (extraInfo ["bossImgIndex"] != null) {
                // Each entry is read as a float and cast to int, which truncates: 2.0 becomes 2
                // and 2.9 also becomes 2.
                SpecBossIndex = extraInfo ["bossImgIndex"].AsArray.Childs.Select (node => (int)node.AsFloat).ToList ();
            }
            if (extraInfo ["extra_battle_enter_jingle"] != null) {
                ExtraBattle = ExtraBattle.SetSE (extraInfo ["extra_battle_enter_jingle"].Value);
            }
        }

        /// <summary>
        /// Battle ids are 1-based and the list is 0-based. With SpecBossIndex [4, 7], battle 2
        /// reads index 1 and gives 7, while battle 3 is past the end and gives 0. Battle 0 and a
        /// missing list also give 0.
        /// </summary>
        public int GetBossImageIndex (int battleId)
        {
            if (SpecBossIndex == null) {
                return 0;
            }
            if (battleId == 0) {
                return 0;
            }
            battleId--;
            return SpecBossIndex.Count > battleId ? SpecBossIndex [battleId] : 0;
        }

        /// <summary>
        /// Creates the proxy on first use, so stamps can be injected before InitializeStampProxy
        /// has run.
        /// </summary>
        public void SetAvailableStamp (JSONNode json, bool owner = true)
        {
            if (StampProxy == null) {
                StampProxy = new StampProxy ();
            }
            StampProxy.InjectStampTo (json, owner);
        }

        public void SetBattleBGM (string battleBgm, string winBgm, string loseBgm, string stageSelectClick)
        {
            this.BattleBgm = battleBgm;
            this.WinBgm = winBgm;
            this.LoseBgm = loseBgm;
            this.StageSelectClick = stageSelectClick;
        }

        #endregion

    }

    public class StageAndBoardInfo
    {
        /// <summary>
        /// Built from server JSON. EnemyStampList always starts as an empty list, so
        /// HasOpponentSerif can read its Count. It is replaced only when extra has an enemy_stamp
        /// node, and BattleBGM is read only when extra is given.
        /// </summary>
        public StageAndBoardInfo (string stageAssetId, string boardId, JSONNode extra = null)
        {
            this.StageAssetId = stageAssetId;
            this.BoardId = boardId;
            this.EnemyStampList = new List<Chat.EnemyStampVO> ();
            if ( extra != null) {
                this.BattleBGM = (string)extra["battle_bgm"];
            }
            if ( extra != null && extra ["enemy_stamp"] != null) {
                this.EnemyStampList = extra["enemy_stamp"].Childs.Select( stmp => new Chat.EnemyStampVO(stmp)).ToList();
            }
        }

        /// <summary>
        /// Used when restoring from a snapshot. Parameter names must match the saved property
        /// names, and the stamp list is stored exactly as read.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public StageAndBoardInfo (string stageAssetId, string boardId, string battleBGM,List<Chat.EnemyStampVO> enemyStampList)
        {
            this.StageAssetId = stageAssetId;
            this.BoardId = boardId;
            this.BattleBGM = battleBGM;
            this.EnemyStampList = enemyStampList;
        }

        public string StageAssetId { get; private set; }

        public string BoardId { get; private set; }

        public string BattleBGM { get; private set; }

        public List<Chat.EnemyStampVO> EnemyStampList { get; private set; }

        public override string ToString ()
        {
            return string.Format ("[StageAndBoardInfo: StageAssetId={0}, BoardId={1}, BattleBGM={2}, EnemyStampList={3}]", StageAssetId, BoardId, BattleBGM, EnemyStampList);
        }
    }
}
