/*
 * Records one piece placement in a battle: the time, which card was placed, where it went, the
 * kind of cell it landed on, the pieces it flipped and the skill records it set off. Callers fill
 * it in steps. SetQuestionCellResult must run before SetPostPutSituation for a question cell to
 * report its revealed kind. Skill records arrive through ProcessSkillCandidate, AddSkillRecord and
 * the opponent-skill lists. BattleResultRecord reads the sum methods, and each list is written to
 * JSON only when it is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleSetRecord
	{
		[JsonProperty("ms")]
		public int Time;
		
		[JsonProperty("ci")]
		public string Chara;
		
		[JsonProperty("x")]
		public int X;
		
		[JsonProperty("y")]
		public int Y;
		
		[JsonProperty("by")]
		public string BoxType;

		[JsonProperty("bv")]
		public float BoxValue;
		/// <summary>
		/// bv is written only after SetBoxValue runs, so a cell with no value omits it even though
		/// the float defaults to 0.
		/// </summary>
		private bool hasBoxValue = false;
		
		[JsonProperty("t")]
		public List<BattleTurnOverRecord> TurnOver;

		/// <summary>
		/// Not serialized. SetPostPutSituation resets it to false.
		/// </summary>
		[JsonIgnore]
		public bool Passed;

		[JsonProperty("s")]
		public BattleSkillRecord Skill;
		
		[JsonProperty("c")]
		public List<BattleSkillRecord> Combo = new List<BattleSkillRecord>();
		
		[JsonProperty("tr")]
		public List<BattleOpponentsSkillRecord> Trap = new List<BattleOpponentsSkillRecord>();
		
		[JsonProperty("co")]
		public List<BattleOpponentsSkillRecord> Counter = new List<BattleOpponentsSkillRecord>();
		
		[JsonProperty("de")]
		public List<BattleOpponentsSkillRecord> Defence = new List<BattleOpponentsSkillRecord>();
		
		[JsonProperty("con")]
		public List<BattleSkillRecord> Continous = new List<BattleSkillRecord>();
		
		[JsonProperty("au")]
		public List<BattleSkillRecord> Aura = new List<BattleSkillRecord>();

		/// <summary>
		/// Set by SetQuestionCellResult and compared with the put coordinates in
		/// SetPostPutSituation.
		/// </summary>
		private BattleQuestionCellResult questionCellResult = null;

		public void SetQuestionCellResult(ILocation location, Reason reason)
		{
			questionCellResult = new BattleQuestionCellResult(location.Col, location.Row, reason);
		}

		/// <summary>
		/// Keeps only the first candidate. It stores the record and returns true when Skill is
		/// empty, and otherwise returns false without replacing it.
		/// </summary>
		public bool ProcessSkillCandidate(BattleSkillRecord skillRecord)
		{
			if (Skill == null)
			{
				Skill = skillRecord;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills the placement fields after a piece is put. The card index is looked up using whose
		/// turn it is, and x, y index the board as gameMaster.Board[x, y].
		/// </summary>
		public void SetPostPutSituation(
			GameMaster gameMaster, ModelVisitor modelVisitor,
			int x, int y,
			BattleDeckRecord deck,
			int putTime)
		{	
			Passed = false;
			
			var card = modelVisitor.Card;
			Chara = deck.GetCardIndex(card.UqId, modelVisitor.IsPlayersTurn);
			X = x;
			Y = y;
			Time = putTime;
		
			var cellModel = gameMaster.Board[x, y];
			
			if (cellModel.SpecialCellType == SpecialCellType.QUESTION)
			{
				// The revealed kind is used only when the stored result is for this same cell.
				// Otherwise the tag stays plain question.
				if (questionCellResult != null && x == questionCellResult.X && y == questionCellResult.Y)
				{
					switch (questionCellResult.Reason)
					{
					case Reason.HAS_CELL_CHARA_BUFF:
						BoxType = "q2charabuff";
						break;
					case Reason.HAS_CELL_HEAL:
						BoxType = "q2heal";
						SetBoxValue(modelVisitor.Cell_Heal);
						break;
					case Reason.HAS_CELL_DMG_A:
						BoxType = "q2dmgA";
						SetBoxValue(modelVisitor.Cell_DMG);
						break;
					case Reason.HAS_CELL_DMG_B:
						BoxType = "q2dmgB";
						SetBoxValue(modelVisitor.Cell_DMG);
						break;
					default:
						BoxType = "question";
						break;
					}
				}
				else
				{
					BoxType = "question";
				}
			}
			else
			{
				// isOwner is true for a shared cell or one owned by the side whose turn it is.
				// Only then do heal and damage cells record their value.
				bool isOwner = cellModel.SpecialCellOwner == Region.BOTH || cellModel.SpecialCellOwner == modelVisitor.TurnRegion;
				
				if (cellModel.IsBuffCell)
				{
					switch (cellModel.TribeBonus)
					{
						case Tribe.GOD: BoxType = "god"; break;
						case Tribe.DEMON: BoxType = "demon"; break;
						case Tribe.DRAGON: BoxType = "dragon"; break;
						case Tribe.ALL: BoxType = "charabuff"; break;
						default: BoxType = String.Empty; break;
					}
				}
				else if (cellModel.SpecialCellType != SpecialCellType.NONE)
				{
					switch (cellModel.SpecialCellType)
					{
						case SpecialCellType.HEAL:  BoxType = "heal"; if (isOwner) SetBoxValue(modelVisitor.Cell_Heal); break;
						case SpecialCellType.DMG_A: BoxType = "dmgA"; if (isOwner) SetBoxValue(modelVisitor.Cell_DMG); break;
						case SpecialCellType.DMG_B: BoxType = "dmgB"; if (isOwner) SetBoxValue(modelVisitor.Cell_DMG); break;
						default: BoxType = String.Empty; break;
					}
				}
				
				// Only WHITE or BLACK owners add a suffix, relative to the turn region. For
				// example, a DMG_A cell owned by the other side becomes dmgA_enemy with no bv.
				if (cellModel.SpecialCellOwner == Region.WHITE || cellModel.SpecialCellOwner == Region.BLACK)
				{
					if (cellModel.SpecialCellOwner == modelVisitor.TurnRegion)
	        		{
						BoxType += "_self";
					}
					else
					{
						BoxType += "_enemy";						
					}
				}
			}
			
			var flipLines = modelVisitor.FLines;
			// One turn-over record is made per flipped cell, in the order FLines.Flips gives them.
			TurnOver = flipLines.Flips.Select(c => new BattleTurnOverRecord(c, modelVisitor, deck)).ToList();
			
			// Sacrifice is copied only onto a main skill that already exists, so that skill must
			// be recorded before this call to carry the compensation damage.
			if (modelVisitor.Sacrifice != 0 && Skill != null)
			{
				Skill.CompensationDamage = modelVisitor.Sacrifice;
			}
		}
		
		//
		// Helper
		//
		private void SetBoxValue(float value)
		{
			BoxValue = value;
			hasBoxValue = true;
		}
		
		/// <summary>
		/// A combo record is appended, and any other record replaces Skill. This differs from
		/// ProcessSkillCandidate, which keeps the first.
		/// </summary>
		public void AddSkillRecord(BattleSkillRecord skillRecord)
		{
			if (skillRecord.IsCombo)
			{
				Combo.Add(skillRecord);
			}
			else
			{
				Skill = skillRecord;
			}
		}
		
		/// <summary>
		/// Aura skills go to Aura and all others go to Continous.
		/// </summary>
		public void AddOpponentContinuousOrAuraSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
		{
			if (skill.IsAura)
			{
				Aura.Add(skillRecord);
			}
			else
			{
				Continous.Add(skillRecord);
			}
		}
		
		/// <summary>
		/// Adds the main skill's heal to the combo heals. Aggregate without a seed throws on an
		/// empty sequence, which is why the Count guard is needed.
		/// </summary>
		public int GetHealSum()
		{
			int sum = 0;
			if (Skill != null)
			{
				sum += Skill.SkillHeal;
			}
			if (Combo.Count > 0)
			{
				sum += Combo.Select((skillRecord) => skillRecord.SkillHeal).Aggregate((a, b) => a + b);
			}
			return sum;
		}
		
		/// <summary>
		/// Trap and counter sums use the same guard and return 0 for an empty list.
		/// </summary>
		public int GetOpponentTrapDamageSum()
		{
			if (Trap.Count > 0)
			{
				return Trap.Select((skillRecord) => skillRecord.SkillDamage).Aggregate((a, b) => a + b);
			}
			return 0;
		}
		
		public int GetOpponentCounterDamageSum()
		{
			if (Counter.Count > 0)
			{
				return Counter.Select((skillRecord) => skillRecord.SkillDamage).Aggregate((a, b) => a + b);
			}
			return 0;
		}
		
		/// <summary>
		/// Applies the undead conversion to the main skill and to each combo record. Other lists
		/// are not changed.
		/// </summary>
		public void ConvertDrainSkillByUndead()
		{
			if (Skill != null)
			{
				Skill.ConvertDrainSkillByUndead();
			}
			Combo.ForEach((skill) => skill.ConvertDrainSkillByUndead());
		}
		
		/// <summary>
		/// Only the main skill's summon set is searched, not the combo records.
		/// </summary>
		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			return Skill != null && Skill.FindAndSetSummonedSkillRecord(uqId, skillRecord);
		}

		//
		// Json
		//
		public bool ShouldSerializeBoxType() { return BoxType != null; }
		public bool ShouldSerializeBoxValue() { return hasBoxValue; }
		public bool ShouldSerializeTurnOver() { return TurnOver != null; }
		public bool ShouldSerializeSkill() { return Skill != null; }
		public bool ShouldSerializeCombo() { return Combo.Count > 0; }
		public bool ShouldSerializeTrap() { return Trap.Count > 0; }
		public bool ShouldSerializeCounter() { return Counter.Count > 0; }
		public bool ShouldSerializeDefence() { return Defence.Count > 0; }
		public bool ShouldSerializeContinous() { return Continous.Count > 0; }
		public bool ShouldSerializeAura() { return Aura.Count > 0; }
	}
}
