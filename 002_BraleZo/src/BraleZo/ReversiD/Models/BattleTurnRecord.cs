/*
 * Collects everything recorded for one turn: the turn number, aura and continuous skill records,
 * the status snapshot, draw and lock info, the put set and its result. The constructor snapshots
 * the status and creates an empty set. The draw time, drawn card and non-locked card must be set
 * before SetPrePutSituation, which reads them. Skill calls are forwarded to the set, and either
 * SetPostPutSituation or SetPassSituation closes the turn.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
	public class BattleTurnRecord
	{
		[JsonProperty("tNo")]
		public int Turn;
		[JsonProperty("au")]
		public List<BattleSkillRecord> Aura = new List<BattleSkillRecord>();
		[JsonProperty("con")]
		public List<BattleSkillRecord> Continuous = new List<BattleSkillRecord>();
		[JsonProperty("sta")]
		public BattleStatusRecord Status;

		[JsonProperty("dr")]
		public BattleBackStageCardRecord Draw;
		private ICard drawnCard;
		private ICard nonLockedCard;
		/// <summary>
		/// -1 means there is no draw time, and SetPrePutSituation then leaves the draw record's
		/// time unset.
		/// </summary>
		private int drawTime = -1;

		[JsonProperty("set")]
		public BattleSetRecord Set;

		[JsonProperty("re")]
		public BattleResultRecord Result;

		public BattleTurnRecord(GameMaster gameMaster, BattleDeckRecord deck)
		{
			this.Turn = gameMaster.TurnCount;
			this.Status = new BattleStatusRecord(gameMaster, deck);
			this.Set = new BattleSetRecord();
		}

		public void SetDrawTime(int time)
		{
			this.drawTime = time;
		}

		public void SetDrawnCard(ICard card)
		{
			this.drawnCard = card;
		}

		public void SetNonLockedCard(ICard card)
		{
			this.nonLockedCard = card;
		}

		public void SetPrePutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deck)
		{
			// Whether the current region belongs to the local player decides which index map the
			// drawn card is looked up in.
			var isPlayersTurn = gameMaster.CurrentRegion == gameMaster.PlayersRegion;

			if (this.drawnCard != null)
			{
				// ドローしたカードを記録する
				this.Draw = new BattleBackStageCardRecord(this.drawnCard, deck, isPlayersTurn);
				if (this.drawTime != -1)
				{
					// ドロー時間が設定されている場合は記録する
					this.Draw.SetTime(this.drawTime);
				}
			}

			if (this.nonLockedCard != null)
			{
				// 非ロックカードが設定されている場合のみ設定する
				bool isHost = PvP.Instance.IsHost;
				// For example, on the player's turn a host gets true. On the opponent's turn a
				// guest gets true, because the opponent is then the host.
				bool isHostTurn = isPlayersTurn ? isHost : !isHost;
				// Uses the status snapshot taken in the constructor, so the locked cards reflect
				// the back stage at the time this record was built.
				string[] lockedCardIndices = deck.GetLockedCardIndices(this.nonLockedCard, this.drawnCard, this.Status, isHostTurn);

				if (this.Draw == null)
				{
					// ドローカード記録がない場合は作る
					this.Draw = new BattleBackStageCardRecord();
				}
				this.Draw.Lock = lockedCardIndices;
			}
		}

		public void AddSkillRecord(BattleSkillRecord skillRecord)
		{
			this.Set.AddSkillRecord(skillRecord);
		}

		public void AddOpponentContinuousOrAuraSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
		{
			this.Set.AddOpponentContinuousOrAuraSkillRecord(skill, skillRecord);
		}

		public void SetQuestionCellResult(ILocation location, Reason reason)
		{
			this.Set.SetQuestionCellResult(location, reason);
		}

		public bool ProcessSkillCandidate(BattleSkillRecord skillRecord)
		{
			return this.Set.ProcessSkillCandidate(skillRecord);
		}

		public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int col, int row, BattleDeckRecord deckRecord, int putTime)
		{
			this.Set.SetPostPutSituation(gameMaster, modelVisitor, col, row, deckRecord, putTime);
			// The result is built after the set is filled, because it receives both the set and
			// this turn record.
			this.Result = new BattleResultRecord(gameMaster, modelVisitor, this.Set, this);
		}

		public void SetPassSituation()
		{
			// Marking the set as passed hides it from the JSON through ShouldSerializeSet, and the
			// result is cleared.
			this.Set.Passed = true;
			this.Result = null;
		}

		public void SetCardSkillLocationInfo(GameMaster gameMaster, ICard card, bool isPlayerTurn, bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord)
		{
			// The draw record updates only when it holds the same card. After that, the status
			// updates its matching back-stage records.
			if (this.Draw != null)
			{
				this.Draw.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord);
			}
			this.Status.SetCardSkillLocationInfo(gameMaster, card, isPlayerTurn, isHostTurn, location, comboLocations, deckRecord);
		}

		public int GetContinuousHealSum()
		{
			// Aggregate throws on an empty sequence, so the empty case returns 0 first. The poison
			// sums below use the same guard.
			if (this.Continuous.Count > 0)
			{
				return this.Continuous.Select(skillRecord => skillRecord.SkillHeal).Aggregate((a, b) => a + b);
			}
			return 0;
		}

		public int GetAuraPoisonDamageSum()
		{
			if (this.Aura.Count > 0)
			{
				return this.Aura.Select(skillRecord => skillRecord.SkillPoison).Aggregate((a, b) => a + b);
			}
			return 0;
		}

		public int GetContinuousPoisonDamageSum()
		{
			if (this.Continuous.Count > 0)
			{
				return this.Continuous.Select(skillRecord => skillRecord.SkillPoison).Aggregate((a, b) => a + b);
			}
			return 0;
		}

		public bool DoesAlreadyHasSameContinousSkill(ISkill skill)
		{
			foreach (var c in this.Continuous) {
				if (c.IsSameSkill(skill)) {
					return true;
				}
			}
			return false;
		}

		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			if (this.Set == null)
			{
				return false;
			}
			return this.Set.FindAndSetSummonedSkillRecord(uqId, skillRecord);
		}

		public bool ShouldSerializeDraw()
		{
			return this.Draw != null;
		}

		public bool ShouldSerializeAura()
		{
			return this.Aura.Count > 0;
		}

		public bool ShouldSerializeContinuous()
		{
			return this.Continuous.Count > 0;
		}

		public bool ShouldSerializeSet()
		{
			return this.Set != null && !this.Set.Passed;
		}

		public bool ShouldSerializeResult()
		{
			return this.Result != null;
		}

		public void DebugDump()
		{
			string str = Newtonsoft.Json.JsonConvert.SerializeObject(this);
			Debug.Log(str);
		}
	}
}
