/*
 * Builds a battle log that ToJson serializes with Newtonsoft.Json. The log holds start info, the
 * deck, one record per turn, the winner's user id and chat stamps. Initialize must run first, then
 * SetStartTime, because every elapsed time is measured from it. Each turn starts with
 * SetPreDrawSituation or SetPrePassSituation, which appends a new BattleTurnRecord and makes it
 * currentTurnRecord; every later setter writes into that record. Skill events become
 * BattleSkillRecords built against Deck, and AddSkillRecord sorts them into continuous, aura or
 * ordinary lists, using occuredSkillUqIds to spot skills that have already occurred.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// 対戦記録クラス
    /// </summary>

    public class BattleRecords
    {
        /// <summary>
        /// The JSON keys are short fixed names, so renaming one changes the serialized log format.
        /// </summary>
        [JsonProperty("start")]
        public BattleStartRecord Start;

        [JsonProperty("deck")]
        public BattleDeckRecord Deck;

        /// <summary>
        /// ゲーム開始から終了までのターン記録はここに集約されます。
        /// </summary>
        [JsonProperty("battle")]
        public List<BattleTurnRecord> Battle;

        [JsonProperty("winUid")]
        public string WinUserId;

        [JsonProperty("bs")]
        public List<BattleChatRecord> BattleStamps;

        /// <summary>
        /// Holds the turn record most recently appended to Battle. It stays null until
        /// SetPreDrawSituation or SetPrePassSituation runs, so turn-level setters called before
        /// then would throw a NullReferenceException.
        /// </summary>
        private BattleTurnRecord currentTurnRecord;
        /// <summary>
        /// Holds at most one pending persistent skill. A second candidate set before
        /// SetPostPutSituation replaces the first one.
        /// </summary>
        private BattleSkillRecord skillCandidate;
        private BraleZo.ReversiD.Common.Region playersRegion;
        /// <summary>
        /// Serves as the base time for every elapsed-millisecond value: draw, put and chat times.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Holds the UqIds of skills that have already been recorded. CheckSkillContinued and
        /// committed candidates add to it, and a later hit on an id here routes that skill to
        /// Continuous.
        /// </summary>
        private HashSet<string> occuredSkillUqIds = new HashSet<string>();

        /// <summary>
        /// 「Battle」クラス作成時に初期化する
        /// </summary>
        public void Initialize(GameMaster gameMaster)
        {
            Start = new BattleStartRecord(gameMaster);
            Deck = new BattleDeckRecord(gameMaster);
            Battle = new List<BattleTurnRecord>();
            BattleStamps = new List<BattleChatRecord>();

            // Cached so that SetSkillSummon can tell the player's skills from the opponent's
            // without needing a GameMaster.
            playersRegion = gameMaster.PlayersRegion;
        }

        public void SetStartTime()
        {
            startTime = DateTime.Now;
        }

        /// <summary>
        /// ドロー直前のゲーム状況設定を行なう
        /// </summary>
        /// <param name="gameMaster">ゲーム上場</param>
        public void SetPreDrawSituation(GameMaster gameMaster)
        {
            // A fresh record is created for each draw and added to Battle at once, so a turn
            // appears in the log even if its later steps never run.
            currentTurnRecord = new BattleTurnRecord(gameMaster, Deck);
            Battle.Add(currentTurnRecord);
        }

        public void SetDrawnCard(ICard card)
        {
            currentTurnRecord.SetDrawnCard(card);
            // Milliseconds since SetStartTime, truncated to int; for example, 2.5 seconds after
            // the start gives 2500.
            int elapsedTime = (int)(DateTime.Now - startTime).TotalMilliseconds;
            currentTurnRecord.SetDrawTime(elapsedTime);
        }

        /// <summary>
        /// ドロー後からカードを置く前までの状況設定を行なう
        /// </summary>
        /// <param name="gameMaster">ゲーム上場</param>
        public void SetPrePutSituation(GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            currentTurnRecord.SetPrePutSituation(gameMaster, modelVisitor, Deck);
        }

        /// <summary>
        /// カードを置いた結果を記録する
        /// </summary>
        /// <param name="gameMaster">ゲーム上場</param>
        /// <param name="col">置いた場所の左上起点の列番号</param>
        /// <param name="row">置いた場所の左上起点の行番号</param>
        public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int col, int row)
        {
            int elapsedTime = (int)(DateTime.Now - startTime).TotalMilliseconds;
            currentTurnRecord.SetPostPutSituation(gameMaster, modelVisitor, col, row, Deck, elapsedTime);

            // バフ・デバフスキルの処理
            ProcessBuffAndDebuffSkills(modelVisitor.Card, gameMaster.CurrentRegion);

            // ProcessSkillCandidate returns true only when it keeps the record. Only then is the
            // UqId remembered, so CheckSkillContinued treats later occurrences of that skill as
            // continuous.
            if (skillCandidate != null)
            {
                // オーラ化したスキルは記録しない (意味の無いデータを防止する)
                if (currentTurnRecord.ProcessSkillCandidate(skillCandidate))
                    occuredSkillUqIds.Add(skillCandidate.UqId);

                // Cleared here so that a candidate never carries over into the next turn's record.
                skillCandidate = null;
            }

            // Debugging is static, so turning it on affects every BattleRecords instance.
            if (Debugging)
                currentTurnRecord.DebugDump();
        }

        public void SetPlayerChat(string id)
        {
            // A chat from the local player counts as host chat exactly when the local side is the
            // host. SetOpponentChat uses the inverse.
            bool isHostChat = PvP.Instance.IsHost;
            SetChat(id, isHostChat);
        }

        public void SetOpponentChat(string id)
        {
            bool isHostChat = !PvP.Instance.IsHost;
            SetChat(id, isHostChat);
        }

        private void SetChat(string id, bool isHostChat)
        {
            int elapsedTime = (int)(DateTime.Now - startTime).TotalMilliseconds;
            var battleStampRecord = new BattleChatRecord(isHostChat, id, elapsedTime);
            this.BattleStamps.Add(battleStampRecord);
        }

        public void SetGameResult(GameMaster gameMaster)
        {
            // The winner is derived from the local result and side. For example, a guest with LOSE
            // yields HostUserId. Any result other than WIN or LOSE leaves WinUserId unchanged,
            // which is null unless it was set earlier.
            var myBattleResult = gameMaster.Battle.Result;
            bool isHost = PvP.Instance.IsHost;

            if (myBattleResult == BattleResult.WIN)
            {
                if (isHost)
                    this.WinUserId = Start.HostUserId;
                else
                    this.WinUserId = Start.GuestUserId;
            }
            else if (myBattleResult == BattleResult.LOSE)
            {
                if (isHost)
                    this.WinUserId = Start.GuestUserId;
                else
                    this.WinUserId = Start.HostUserId;
            }

            if (Debugging)
            {
                string dump = ToJson();
                Debug.Log(dump);
            }
        }

        /// <summary>
        /// カードが持つバフ・デバフスキルを特別視する
        /// （バフ・デバフスキルはスキル発動時に記録できないため、こちらで記録する)
        /// </summary>
        /// <param name="card">カードデータ（Uqid使用）</param>
        /// <param name="currentRegion">現在のリージョン（自分から見た）</param>
        private void ProcessBuffAndDebuffSkills(ICard card, Common.Region currentRegion)
        {
            // A null dictionary means the card has no buffs or debuffs, so nothing is recorded.
            var buffDic = BuffRegistry.GetBuffDic(card.UqId);
            if (buffDic == null)
                return;

            foreach (var pair in buffDic)
            {
                ISkill skill = pair.Key;
                float value = pair.Value;

                BattleSkillRecord skillRecord
                    = new BattleSkillRecord(skill, Deck);
                skillRecord.Buff = value;

                // Skills owned by the current region go through the normal routing in
                // AddSkillRecord. All others are filed as the opponent's continuous or aura skills
                // in the turn record.
                if (skill.Region == currentRegion)
                    AddSkillRecord(skill, skillRecord);
                else
                    currentTurnRecord.AddOpponentContinuousOrAuraSkillRecord(skill, skillRecord);
            }

        }

        /// <summary>
        /// パス直前のゲーム状況設定を行なう
        /// </summary>
        public void SetPrePassSituation(GameMaster gameMaster)
        {
            // A pass opens its own turn record just as a draw does, then marks that record as a
            // pass.
            currentTurnRecord = new BattleTurnRecord(gameMaster, Deck);
            Battle.Add(currentTurnRecord);
            currentTurnRecord.SetPrePassSituation();
        }

        /// <summary>
        /// パス直後のゲーム状況設定を行なう
        /// </summary>
        public void SetPostPassSituation(GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            currentTurnRecord.SetPostPassSituation(gameMaster, modelVisitor, Deck);
        }

        public void SetQuestionCellResult(ILocation location, Reason reason)
        {
            currentTurnRecord.SetQuestionCellResult(location, reason);
        }

        public void SetInvokedSkill(ISkill skill)
        {
            string effect = skill.SkillDef.Effect;

            // The ClockBombDef check comes first, so a clock bomb is handled here even if its
            // Effect string matches a later branch. The first two branches record immediately with
            // an empty effect. Keep skills with the three listed effects are deferred. Any other
            // skill is not recorded by this method.
            if (skill.SkillDef is ClockBombDef)
            {
                if (Debugging)
                    Debug.Log(">>> 時限スキル登録: " + skill.SkillDef.Effect);

                BattleSkillRecord skillRecord = new BattleSkillRecord(skill, Deck);
                skillRecord.IsEffectEmpty = true;
                currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else if (effect == "DeBuff"
                    || effect == "Protection"
                    || effect == "Counter"
                    || effect == "LockEntry"
                    || effect == "Confusion"
                    || effect == "Curse")
            {
                if (Debugging)
                    Debug.Log(">>> 相手ターン/次自分ターン発動スキルの登録: " + skill.SkillDef.Effect);

                // 相手ターンに発動して持続するスキルをここに登録する
                BattleSkillRecord skillRecord = new BattleSkillRecord(skill, Deck);
                skillRecord.IsEffectEmpty = true;
                currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else if (skill.SkillDef.Keep)
            {
                // 持続するスキルのうち、識別不能なもの（カード召喚があるものなど）は候補に登録し、
                // カード配置終了直前に正式登録する
                if (effect == "SkillParamChanger" || effect == "Buff" || effect == "Penetrate")
                {
                    BattleSkillRecord record = new BattleSkillRecord(skill, Deck);
                    record.IsEffectEmpty = true;

                    // The candidate is committed or dropped in SetPostPutSituation.
                    skillCandidate = record;
                }
            }
        }

        public void SetInvokedClockBombProtectionSkill(ISkill skill)
        {
            BattleSkillRecord skillRecord = new BattleSkillRecord(skill, Deck);
            skillRecord.IsEffectEmpty = true;
            // Protection against a clock bomb is attached to the clock bomb's record rather than
            // to the ordinary skill lists.
            currentTurnRecord.AddSkillRecordToClockBomb(skillRecord);
        }

        public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, BraleZo.ReversiD.Common.Region region, string path, ILocation location, List<ILocation> comboLocations)
        {
            // シンプルロケーションのみ記録対象
            bool needRecord = path.Contains("4C");

            if (needRecord)
            {
                bool isPlayer = region == gameMaster.PlayersRegion;
                bool isHost = PvP.Instance.IsHost;
                // isSelf is true exactly when the region's owner is the host. For example, a
                // guest's own region gives isPlayer true and isHost false, so isSelf is false.
                bool isSelf = isPlayer ? isHost : !isHost;

                currentTurnRecord.SetCardSkillLocationInfo(gameMaster, card, isPlayer, isSelf, location, comboLocations, Deck);
            }
        }

        /// <summary>
        /// スキルに継続の気配があるかどうかを判定する（永続スキルのみ対象とし、サモンやトラップは除く）
        /// </summary>
        private bool CheckSkillContinued(ISkill skill)
        {
            // This check also records the id. The first call for a UqId returns false and every
            // later call returns true.
            string uqId = skill.UqId;
            if (occuredSkillUqIds.Contains(uqId))
                return true;

            occuredSkillUqIds.Add(uqId);
            return false;
        }

        /// <summary>
        /// 棋譜に新たに記録する種類やIsKeep等から判断する
        /// </summary>
        private void AddSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
        {
            // Skills on summoned cards are checked first. A primary one is merged into an existing
            // summoned record if one is found, otherwise it goes to Continuous. After that, aura
            // skills go to Aura. Keep skills go to the ordinary list the first time and to
            // Continuous on repeats. Everything else goes to the ordinary list.
            bool isSummoned = Deck.CheckIsSummonedUqId(skill.UqId);
            if (isSummoned)
            {
                if (skill.IsPrimary)
                {
                    // A true result means FindAndSetSummonedSkillRecord has already placed the
                    // record, so nothing more is done.
                    if (currentTurnRecord.FindAndSetSummonedSkillRecord(skill.UqId, skillRecord))
                    {

                    }
                    else
                    {
                        currentTurnRecord.Continuous.Add(skillRecord);
                    }
                }
                else
                    currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else if (skill.IsAura)
                currentTurnRecord.Aura.Add(skillRecord);
            else if (skill.IsKeep)
            {
                if (CheckSkillContinued(skill))
                    currentTurnRecord.Continuous.Add(skillRecord);
                else
                    currentTurnRecord.AddSkillRecord(skillRecord);
            }
            else
                currentTurnRecord.AddSkillRecord(skillRecord);
        }

        /// <summary>
        /// Each of these value setters builds one record, fills only its own field and sends it
        /// through the same routing in AddSkillRecord.
        /// </summary>
        public void SetSkillHealValue(ISkill skill, int healValue)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillHeal = healValue;
            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillHealToPoisonValue(ISkill skill, int healToPoisonValue)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillHealToPoison = healToPoisonValue;
            AddSkillRecord(skill, skillRecord);
        }

        /// <summary>
        /// A drain stores both the damage dealt and the amount healed in a single record.
        /// </summary>
        public void SetSkillDrainDamage(ISkill skill, int damageValue, int healValue)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillHeal = healValue;
            skillRecord.SkillDamage = damageValue;
            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillDamage(ISkill skill, int damage)
        {
            BattleSkillRecord skillRecord 
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillDamage = damage;
            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillPoisonDamage(ISkill skill, int damage)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillPoison = damage;
            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillPoisonToHealValue(ISkill skill, int poisonToHealValue)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SkillPoisonToHeal = poisonToHealValue;
            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectAvoid(ISkill skill, List<string> targetUqIds)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);

            BattleAltEffectRecord altEffect = new BattleAltEffectRecord();
            // Converts each avoided card's UqId into its deck index, keeping the input order.
            altEffect.Avoid = targetUqIds
                .Select((uqid) =>
                {
                    return Deck.GetCardIndex(uqid);
                })
                .ToArray();

            skillRecord.AltEffect = altEffect;

            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectRate(ISkill skill, float effectRate)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);

            BattleAltEffectRecord altEffect = new BattleAltEffectRecord();
            altEffect.Effect = effectRate;
            skillRecord.AltEffect = altEffect;

            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillAltEffectCellChange(ISkill skill, List<ModificationInfo> modificationInfos)
        {
            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);

            BattleAltEffectRecord altEffect = new BattleAltEffectRecord();
            altEffect.CellChange = modificationInfos
                .Select((ModificationInfo info) =>
                {
                    // Each cell change is recorded relative to the skill's region.
                    return new BattleCellChangeRecord(info, skill.Region);
                })
                .ToArray();
            skillRecord.AltEffect = altEffect;

            // Cell changes skip AddSkillRecord and always go straight into the turn's Set records.
            currentTurnRecord.Set.AddSkillRecord(skillRecord);
        }

        public void SetSkillUndead(ISkill skill, SkillTarget target)
        {
            // Prevents a duplicate record when the same continuous skill is already present in
            // this turn.
            if (currentTurnRecord.DoesAlreadyHasSameContinousSkill(skill))
                return;

            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);

            BattleAltEffectRecord altEffect = new BattleAltEffectRecord();
            // Any SkillTarget other than SELF, ENEMY or BOTH is logged as "unknown".
            string strTarget = "unknown";
            if (target == SkillTarget.SELF)
                strTarget = "self";
            else if (target == SkillTarget.ENEMY)
                strTarget = "enemy";
            else if (target == SkillTarget.BOTH)
                strTarget = "both";
            altEffect.Target = strTarget;
            skillRecord.AltEffect = altEffect;

            AddSkillRecord(skill, skillRecord);
        }

        public void SetSkillSummon(ISkill skill, List<SummonInfo> summonInfos)
        {
            // Relies on the playersRegion value cached by Initialize.
            bool isPlayer = skill.Region == playersRegion;
            foreach (SummonInfo summonInfo in summonInfos)
            {
                // サモン出来たid、UqidをDeck情報に記録（スキル記録に依存するので前段で記録処理する）
                Deck.AddSummonCardIndex(summonInfo.Summoned.Id, summonInfo.Summoned.UqId, isPlayer);
            }

            // Built after the Deck registration above, so that each summon record can resolve the
            // newly added cards.
            BattleSummonRecord[] summonRecords =
                summonInfos.Select((SummonInfo summonInfo) => new BattleSummonRecord(summonInfo, Deck)).ToArray();

            BattleSkillRecord skillRecord
                = new BattleSkillRecord(skill, Deck);
            skillRecord.SummonSet = summonRecords;
            AddSkillRecord(skill, skillRecord);
        }

        public void ConvertDrainSkillByUndead()
        {
            this.currentTurnRecord.Set.ConvertDrainSkillByUndead();
        }

        /// <summary>
        /// ターン終了時の迎撃(ブロック)スキル記録
        /// </summary>
        public void SetOpponentSkillProtectValue(ISkill skill, float protectRate)
        {
            // Opponent reactions are added directly to the Defence, Counter or Trap lists of the
            // turn's Set, without going through AddSkillRecord.
            BattleOpponentsSkillRecord skillRecord
                = new BattleOpponentsSkillRecord(skill, Deck);
            skillRecord.Value = protectRate;
            this.currentTurnRecord.Set.Defence.Add(skillRecord);
        }

        public void SetOpponentSkillCounterDamage(ISkill skill, int damage)
        {
            BattleOpponentsSkillRecord skillRecord
                = new BattleOpponentsSkillRecord(skill, Deck);
            skillRecord.SkillDamage = damage;
            this.currentTurnRecord.Set.Counter.Add(skillRecord);
        }

        public void SetOpponentSkillTrapDamage(ISkill skill, int damage)
        {
            BattleOpponentsSkillRecord skillRecord
                = new BattleOpponentsSkillRecord(skill, Deck);
            skillRecord.SkillDamage = damage;
            this.currentTurnRecord.Set.Trap.Add(skillRecord);
        }

        public void SetOpponentSkillLock(ISkill skill, ICard card)
        {
            // Only the card is passed to the turn record.
            currentTurnRecord.SetNonLockedCard(card);
        }

        public string ToJson()
        {
            // Newtonsoft serializes the public fields under their JsonProperty names. The private
            // tracking fields and the static Debugging flag are not included.
            string json = JsonConvert.SerializeObject(this);
            return json;
        }

        /// <summary>
        /// Shared by all instances. It turns on the per-put dump and the JSON log written at game
        /// end.
        /// </summary>
        public static bool Debugging = false;
    }

    /// <summary>
    /// Stores a cell's coordinates together with the Reason attached to that cell's result.
    /// </summary>
    public class BattleQuestionCellResult
    {
        public int X;
        public int Y;
        public Reason Reason;

        public BattleQuestionCellResult(int x, int y, Reason reason)
        {
            X = x;
            Y = y;
            Reason = reason;
        }
    }
}
