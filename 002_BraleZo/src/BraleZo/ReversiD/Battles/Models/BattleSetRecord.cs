/*
 * Records one piece placement for the battle log: which card was put where and when, the special
 * cell it landed on, the pieces it flipped and the skills that fired. Skill records are collected
 * through ProcessSkillCandidate, AddSkillRecord and the opponent-skill lists.
 * SetQuestionCellResult has to run before SetPostPutSituation for a question cell to log its
 * resolved outcome. SetPostPutSituation then fills position, box type and flips, and puts any
 * sacrifice into the primary skill already stored. The sum helpers read heal and damage totals
 * back from the collected records. BattleTurnOverRecord logs each flipped cell with the card that
 * stood there before the move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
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

		[JsonProperty("t")]
		public List<BattleTurnOverRecord> TurnOver;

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
		/// Kept out of the JSON; SetPostPutSituation resets it to false.
		/// </summary>
		[JsonIgnore]
		public bool Passed;

		/// <summary>
		/// Set only through SetBoxValue, so an assigned BoxValue of 0 is still written, while a
		/// value never assigned is omitted.
		/// </summary>
		private bool hasBoxValue;

		/// <summary>
		/// Read only by SetPostPutSituation, and used there only when its coordinates equal the
		/// placed cell.
		/// </summary>
		private BattleQuestionCellResult questionCellResult;

		public BattleSetRecord()
		{
		}

		public void SetQuestionCellResult(ILocation location, Reason reason)
		{
			this.questionCellResult = new BattleQuestionCellResult(location.Col, location.Row, reason);
		}

		/// <summary>
		/// The first candidate wins: a later call returns false and leaves the stored skill alone,
		/// whereas AddSkillRecord overwrites a non-combo skill.
		/// </summary>
		public bool ProcessSkillCandidate(BattleSkillRecord skillRecord)
		{
			if (this.Skill == null)
			{
				this.Skill = skillRecord;
				return true;
			}
			return false;
		}

		public void SetPostPutSituation(GameMaster gameMaster, ModelVisitor modelVisitor, int x, int y, BattleDeckRecord deck, int putTime)
		{
			this.Passed = false;
			ICard card = modelVisitor.Card;
			this.Chara = deck.GetCardIndex(card.UqId, modelVisitor.IsPlayersTurn);
			this.X = x;
			this.Y = y;
			this.Time = putTime;
			GameBoardCellModel cell = gameMaster.Board[x, y];
			if (cell.SpecialCellType == SpecialCellType.QUESTION)
			{
				// Falls back to plain "question" when no result was recorded or it was recorded
				// for another cell.
				if (this.questionCellResult == null || x != this.questionCellResult.X || y != this.questionCellResult.Y)
				{
					this.BoxType = "question";
				}
				else
				{
					switch (this.questionCellResult.Reason)
					{
					case Reason.HAS_CELL_CHARA_BUFF:
						this.BoxType = "q2charabuff";
						break;
					case Reason.HAS_CELL_HEAL:
						this.BoxType = "q2heal";
						this.SetBoxValue(modelVisitor.Cell_Heal);
						break;
					case Reason.HAS_CELL_DMG_A:
						this.BoxType = "q2dmgA";
						this.SetBoxValue(modelVisitor.Cell_DMG);
						break;
					case Reason.HAS_CELL_DMG_B:
						this.BoxType = "q2dmgB";
						this.SetBoxValue(modelVisitor.Cell_DMG);
						break;
					default:
						this.BoxType = "question";
						break;
					}
				}
			}
			else
			{
				// Heal and damage amounts of plain special cells are logged only when the cell
				// belongs to both sides or to the side moving; resolved question-cell outcomes
				// always log their amount.
				bool onOwnBoard = cell.SpecialCellOwner == Region.BOTH || cell.SpecialCellOwner == modelVisitor.TurnRegion;
				if (cell.IsBuffCell)
				{
					switch (cell.TribeBonus)
					{
					case Tribe.GOD:
						this.BoxType = "god";
						break;
					case Tribe.DEMON:
						this.BoxType = "demon";
						break;
					case Tribe.DRAGON:
						this.BoxType = "dragon";
						break;
					case Tribe.ALL:
						this.BoxType = "charabuff";
						break;
					default:
						this.BoxType = string.Empty;
						break;
					}
				}
				else
				{
					// A cell that is neither a buff cell nor a known special type leaves BoxType
					// as it was, which is null on a fresh record.
					if (cell.SpecialCellType != SpecialCellType.UNKNOWN)
					{
						switch (cell.SpecialCellType)
						{
						case SpecialCellType.HEAL:
							this.BoxType = "heal";
							if (onOwnBoard)
							{
								this.SetBoxValue(modelVisitor.Cell_Heal);
							}
							break;
						case SpecialCellType.DMG_A:
							this.BoxType = "dmgA";
							if (onOwnBoard)
							{
								this.SetBoxValue(modelVisitor.Cell_DMG);
							}
							break;
						case SpecialCellType.DMG_B:
							this.BoxType = "dmgB";
							if (onOwnBoard)
							{
								this.SetBoxValue(modelVisitor.Cell_DMG);
							}
							break;
						case SpecialCellType.SAVOID:
							this.BoxType = "savoid"; break;
						default:
							this.BoxType = string.Empty; break;
						}
					}
				}
				// Only cells owned by one colour get a side suffix. For example, a heal cell owned
				// by the moving side becomes "heal_self".
				if (cell.SpecialCellOwner == Region.WHITE || cell.SpecialCellOwner == Region.BLACK)
				{
					if (cell.SpecialCellOwner == modelVisitor.TurnRegion)
					{
						this.BoxType += "_self";
					}
					else
					{
						this.BoxType += "_enemy";
					}
				}
			}
			IFlipLines flipLines = modelVisitor.FLines;
			// Each flipped cell becomes one record that looks up the card it held before the piece
			// was put.
			this.TurnOver = (from c in flipLines.Flips
				select new BattleTurnOverRecord(c, modelVisitor, deck)).ToList<BattleTurnOverRecord>();
			// The sacrifice is stored only when a primary skill was recorded before this call;
			// otherwise it is not logged.
			if (modelVisitor.Sacrifice != 0 && this.Skill != null)
			{
				this.Skill.CompensationDamage = modelVisitor.Sacrifice;
			}
		}

		private void SetBoxValue(float value)
		{
			this.BoxValue = value;
			this.hasBoxValue = true;
		}

		public void AddSkillRecord(BattleSkillRecord skillRecord)
		{
			if (skillRecord.IsCombo)
			{
				this.Combo.Add(skillRecord);
			}
			else
			{
				this.Skill = skillRecord;
			}
		}

		public void AddOpponentContinuousOrAuraSkillRecord(ISkill skill, BattleSkillRecord skillRecord)
		{
			if (skill.IsAura)
			{
				this.Aura.Add(skillRecord);
			}
			else
			{
				this.Continous.Add(skillRecord);
			}
		}

		public int GetHealSum()
		{
			int sum = 0;
			if (this.Skill != null)
			{
				sum += this.Skill.SkillHeal;
			}
			if (this.Combo.Count > 0)
			{
				// Aggregate without a seed throws on an empty sequence, which is why each sum
				// checks Count first.
				sum += this.Combo.Select((BattleSkillRecord skillRecord) => skillRecord.SkillHeal).Aggregate((int a, int b) => a + b);
			}
			return sum;
		}

		public int GetOpponentTrapDamageSum()
		{
			if (this.Trap.Count > 0)
			{
				return this.Trap.Select((BattleOpponentsSkillRecord skillRecord) => skillRecord.SkillDamage).Aggregate((int a, int b) => a + b);
			}
			return 0;
		}

		public int GetOpponentCounterDamageSum()
		{
			if (this.Counter.Count > 0)
			{
				return this.Counter.Select((BattleOpponentsSkillRecord skillRecord) => skillRecord.SkillDamage).Aggregate((int a, int b) => a + b);
			}
			return 0;
		}

		public void ConvertDrainSkillByUndead()
		{
			if (this.Skill != null)
			{
				this.Skill.ConvertDrainSkillByUndead();
			}
			// Combo records get the same conversion as the primary skill.
			this.Combo.ForEach(delegate(BattleSkillRecord skill)
			{
				skill.ConvertDrainSkillByUndead();
			});
		}

		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			// Only summons made by the primary skill are searched; combo skills are not.
			return this.Skill != null && this.Skill.FindAndSetSummonedSkillRecord(uqId, skillRecord);
		}

		public bool ShouldSerializeBoxType()
		{
			return this.BoxType != null;
		}

		public bool ShouldSerializeBoxValue()
		{
			return this.hasBoxValue;
		}

		public bool ShouldSerializeTurnOver()
		{
			return this.TurnOver != null;
		}

		public bool ShouldSerializeSkill()
		{
			return this.Skill != null;
		}

		public bool ShouldSerializeCombo()
		{
			// Empty lists are omitted from the JSON, just like null members.
			return this.Combo.Count > 0;
		}

		public bool ShouldSerializeTrap()
		{
			return this.Trap.Count > 0;
		}

		public bool ShouldSerializeCounter()
		{
			return this.Counter.Count > 0;
		}

		public bool ShouldSerializeDefence()
		{
			return this.Defence.Count > 0;
		}

		public bool ShouldSerializeContinous()
		{
			return this.Continous.Count > 0;
		}

		public bool ShouldSerializeAura()
		{
			return this.Aura.Count > 0;
		}
	}

	public class BattleTurnOverRecord
	{

		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("x")]
		public int X;

		[JsonProperty("y")]
		public int Y;

		public BattleTurnOverRecord(ICell cell, ModelVisitor modelVisitor, BattleDeckRecord deck)
		{
			ICard card = null;
			// Matches on location against the board as it was before the piece was put, because
			// the flip has already changed the cell's card.
			ICell oldCell = modelVisitor.FilledCell_BeforePutPiece.FirstOrDefault((ICell c) => c.Location.Equals(cell.Location));
			if (oldCell != null)
			{
				card = oldCell.Card;
			}
			if (card != null)
			{
				// The flipped card belonged to the side not moving, hence the negated turn flag.
				this.Chara = deck.GetCardIndex(card.UqId, !modelVisitor.IsPlayersTurn);
			}
			else
			{
				// A cell with no earlier card gets a null Chara and is written without it.
				this.Chara = null;
			}
			this.X = cell.Location.Col;
			this.Y = cell.Location.Row;
		}

		public bool ShouldSerializeChara()
		{
			return this.Chara != null;
		}
	}
}
