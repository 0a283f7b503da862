/*
 * Collects one turn's effects of a played card and its skills, then works out both sides' HP from
 * them. No deck is written here. The constructor takes a snapshot of the card's ATK and both
 * decks' current and total HP. Skill methods then add heals, damage, poison, drain, HP expansions
 * and enhancements into counters, and they also store each raw value in EffectToValue. Read-only
 * properties combine those counters with the flip, cell and buff multipliers and with protection
 * and counter values from the shared ProtectionCounterModel, always looking at the region opposite
 * TurnRegion. TryToAvoidDamage clears later-stage effects once a stage's HP reaches zero, so it
 * belongs after effects are added and before final HP is read.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
	public class ModelVisitor
	{
		/// <summary>
		/// IsGimmickTurn is true only when TurnCount equals exactly this value, not on later turns.
		/// </summary>
		public const int GimmickTurnCount = 99;
		/// <summary>
		/// Lines added through SetLog, kept in call order and joined with newlines by Log.
		/// </summary>
		private readonly List<string> _log = new List<string>();
		/// <summary>
		/// Only the full constructor assigns this, so the protection, counter and HP properties
		/// that read it need an instance built that way.
		/// </summary>
		private ProtectionCounterModel _pcmodel;

		public Region TurnRegion { get; private set; }

		public Region PlayersRegion { get; private set; }

		public Region OpponentsRegion { get; private set; }

		public ICard Card { get; private set; }

		/// <summary>
		/// Card's ATK taken once in the constructor; stays 0 when no card is given.
		/// </summary>
		public int ATK_Init { get; private set; }

		/// <summary>
		/// Own deck's current HP taken once in the constructor; every Self_CurrentHP variant starts
		/// from this value, so deck changes made later are not seen.
		/// </summary>
		public int Self_CurrentHP_BeforeATK { get; private set; }

		public int Opponent_CurrentHP_BeforeATK { get; private set; }

		public int Self_TotalHP_BeforeATK { get; private set; }

		public int Opponent_TotalHP_BeforeATK { get; private set; }

		public IBoard Board { get; private set; }

		public Battle Battle { get; private set; }

		public IFlipLines FLines { get; private set; }

		public IDeck Deck_self { get; private set; }

		public IDeck Deck_opponent { get; private set; }

		public int TurnCount { get; private set; }

		public bool IsPassTraverse { get; set; }

		/// <summary>
		/// While set, ATK returns 0 whatever the bonuses are.
		/// </summary>
		public bool IsClockBombTraverse { get; set; }

		public bool IsPlayersTurn
		{
			get { return this.TurnRegion == this.PlayersRegion; }
		}

		public bool IsGimmickTurn
		{
			get { return this.TurnCount == GimmickTurnCount; }
		}

		public IEnumerable<ICell> FilledCell_BeforePutPiece { get; set; }

		public TrapComboStatusManager TrapComboStatusManager { get; private set; }

		public PenetrateRegistory PenetrateRegistory { get; private set; }

		public ConfusionRegistry ConfusionRegistry { get; private set; }

		public ChargedValueRegistry ChargedValueRegistry { get; private set; }

		public ICurseExtractor CurseExtractor { get; private set; }

		public Region UndeadRegion { get; private set; }

		/// <summary>
		/// Bit test that every bit of TurnRegion is set in UndeadRegion; unlike IsUndeadTurn it
		/// ignores the opponent's HP, so AddHealByCellBonus can use it before any damage is known.
		/// </summary>
		public bool IsUndeadTurn_BeforeATK
		{
			get { return (this.UndeadRegion & this.TurnRegion) == this.TurnRegion; }
		}

		/// <summary>
		/// Also needs the opponent still above 0 after physical, skill and drain damage; once those
		/// would bring the opponent to 0, heals to self stay heals.
		/// </summary>
		public bool IsUndeadTurn
		{
			get { return Opponent_CurrentHP_AfterDrainDMG > 0 && (this.UndeadRegion & this.TurnRegion) == this.TurnRegion; }
		}

		/// <summary>
		/// Same test for the region opposite the turn side; PoisonToOpponent and HealToOpponent use
		/// it to swap poison and heal.
		/// </summary>
		public bool IsUndeadOpponent
		{
			get
			{
				Region opponetnsRegin = BattleUtils.InvertRegion(this.TurnRegion);
				return Opponent_CurrentHP_AfterDrainDMG > 0 && (this.UndeadRegion & opponetnsRegin) == opponetnsRegin;
			}
		}

		public string Path { get; set; }

		public int Cell_Heal { get; private set; }

		public int Cell_HealToPoison { get; private set; }

		public int Cell_DMG { get; private set; }

		public float Flip_Bonus { get; set; }

		public float Cell_Bonus { get; set; }

		public float Buff_Bonus
		{
			// Without a card the multiplier is 1, so ATK_Bonus then depends only on the flip and
			// cell bonuses.
			get { return this.Card != null ? BuffRegistry.GetBuffTotal(this.Card.UqId) : 1; }
		}

		public float KeepBuff_Bonus
		{
			get { return this.Card != null ? BuffRegistry.GetKeepSkillBuff(this.Card.UqId) : 1; }
		}

		public float Buff_Bonus_w_t_Keep
		{
			get { return this.Card != null ? BuffRegistry.GetBuff_WithoutKeepSkill(this.Card.UqId) : 1; }
		}

		/// <summary>
		/// Product of the three multipliers, e.g. flip 1.2, cell 1.5, buff 1 gives 1.8, so ATK_Init
		/// 100 yields ATK 180.
		/// </summary>
		public float ATK_Bonus
		{
			get { return this.Flip_Bonus * this.Cell_Bonus * this.Buff_Bonus; }
		}

		public float EnhancedATKInBackStage { get; private set; }

		/// <summary>
		/// Until FixPenetrateFlag runs, IsPenetrating asks the registry each time using the turn
		/// region and the card's tribe (UNKNOWN without a card); after that it returns the value
		/// captured in that call.
		/// </summary>
		private bool penetrateFixingFlag = false;
		private bool fixedPenetrating = false;
		public bool IsPenetrating
		{
			get { return this.penetrateFixingFlag ? this.fixedPenetrating : this.PenetrateRegistory.IsPenetrating(this.TurnRegion, this.Card != null ? this.Card.Tribe : Tribe.UNKNOWN); }
		}

		public bool IsSimulation { get; private set; }
		public int Sacrifice { get; set; }

		public int ATK_WithProtection
		{
			// Protected physical damage, e.g. ATK 180 with a protection value of 0.5 rounds to 90.
			get { return Mathf.RoundToInt(ATK * ProtectionValue_Physical); }
		}

		public int ATK
		{
			get { return this.IsClockBombTraverse ? 0 : Mathf.RoundToInt(ATK_Init * ATK_Bonus); }
		}

		public int SkillDMG_WithProtection
		{
			get { return Mathf.RoundToInt((float)this.SkillDMG_ToOpponent * this._pcmodel.GetTotalSkillProtectionValue(BattleUtils.InvertRegion(TurnRegion), IsSimulation)); }
		}

		public int SkillDMG_ToOpponent { get; private set; }

		public float ProtectionValue_Physical
		{
			// A penetrating attack skips the opponent's protection by using a factor of 1.
			get { return this.IsPenetrating ? 1 : this._pcmodel.GetProtectionValue(BattleUtils.InvertRegion(this.TurnRegion), ProtectionType.ATK, IsSimulation); }
		}

		public float PhysicalCounterValue_ToSelf
		{
			// A penetrating attack triggers no physical counter, so the factor is 0.
			get { return this.IsPenetrating ? 0 : this._pcmodel.GetTotalPhysicalCounterValue(BattleUtils.InvertRegion(this.TurnRegion), IsSimulation); }
		}

		public int SkillDMG_ToSelf
		{
			// Total counter damage comes from the model, based on the protected ATK and protected
			// skill damage.
			get { return this._pcmodel.GetTotalCounterDamage(BattleUtils.InvertRegion(this.TurnRegion), ATK_WithProtection, SkillDMG_WithProtection, IsPenetrating, IsSimulation); }
		}

		public int SkillDMG_ToSelf_Drawing
		{
			// Drawing variant: only the skill counter factor is applied to protected skill damage;
			// the physical counter part is left out.
			get { return Mathf.RoundToInt(SkillDMG_WithProtection * _pcmodel.GetTotalSkillCounterValue(BattleUtils.InvertRegion(TurnRegion), IsSimulation)); }
		}

		public float GetProtectionOrCounterValue(ISkill skill)
		{
			return _pcmodel.GetProtectionOrCounterValue(skill);
		}

		public void UpdateProtectionCounterValue()
		{
			this._pcmodel.UpdateProtectionCounterValue(this.IsSimulation);
		}

		public void RegisterAsLazyRemoving(ISkill skill)
		{
			this._pcmodel.RegistAsLazyRemoving(skill, this.IsSimulation);
		}

		public bool HasActiveCounter(ISkill skill)
		{
			return this._pcmodel.HasActiveCounter(skill);
		}

		public int DrainValue { get; private set; }

		public int DrainHeal_ToSelf { get; private set; }

		public int DrainHealToPoison_ToSelf { get; private set; }

		public int PoisonDMG_ToOpponent { get; private set; }

		public int PoisonToHeal_ToOpponent { get; private set; }

		public int Heal_ToSelf { get; private set; }

		public int HealToPoison_ToSelf { get; private set; }

		public CurseRegistry Curse { get; private set; }

		public int TotalDMG_ToOpponent_WithProtection
		{
			// Drain and poison are not reduced by protection; poison turned into heal is
			// subtracted, e.g. 90 + 40 + 10 + 5 − 0 = 145.
			get { return Mathf.RoundToInt(ATK_WithProtection + SkillDMG_WithProtection + DrainValue + PoisonDMG_ToOpponent - PoisonToHeal_ToOpponent); }
		}

		public int TotalDMG_ToOpponent
		{
			get { return ATK + SkillDMG_ToOpponent + DrainValue + PoisonDMG_ToOpponent - PoisonToHeal_ToOpponent; }
		}

		public int Protection_ToOpponent
		{
			// Amount absorbed by protection: unprotected total minus protected total.
			get { return this.TotalDMG_ToOpponent - this.TotalDMG_ToOpponent_WithProtection; }
		}

		public int ExHeal_ToOpponent { get; private set; }

		/// <summary>
		/// Static, so it is shared by every instance; only SetCurrentHP_AtTurnStart writes these
		/// turn-start values.
		/// </summary>
		public static int Self_CurrentHP_At_TurnStart { get; private set; }

		public static int Self_TotalHP_At_TurnStart { get; private set; }

		/// <summary>
		/// One rounded entry per SetHpExpand call; the totals add up all entries.
		/// </summary>
		List<int> Self_ExpandHpList;
		public int Self_TotalHP
		{
			get { return this.Self_TotalHP_BeforeATK + Self_ExpandHpList.Sum(); }
		}

		public int Self_CurrentHP
		{
			// Cell heal and cell damage apply first and are capped at the pre-attack max; the
			// other effects follow and the result is capped at the expanded max. Example: 80 + 30
			// cell heal caps to 100; −10 counter +20 heal gives 110; with a 10 expansion the cap
			// is 110, so 110.
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.SkillDMG_ToSelf - this.Sacrifice - this.Curse.GetTotalCurseDmg() + this.DrainHeal_ToSelf - this.DrainHealToPoison_ToSelf + this.Heal_ToSelf - this.HealToPoison_ToSelf); }
		}

		public int Self_CurrentHP_Drawing
		{
			// Same as Self_CurrentHP, but uses the skill-counter-only damage of the drawing path.
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.SkillDMG_ToSelf_Drawing - this.Sacrifice - this.Curse.GetTotalCurseDmg() + this.DrainHeal_ToSelf - this.DrainHealToPoison_ToSelf + this.Heal_ToSelf - this.HealToPoison_ToSelf); }
		}

		public int Self_CurrentHP_BeforePhysicalCounterDMG
		{
			// The next four properties stop at successive stages (before counter, after physical
			// counter, after skill counter, after drain); TryToAvoidDamage checks them in this
			// order.
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.Sacrifice - this.Curse.GetTotalCurseDmg()); }
		}

		public int Self_CurrentHP_AfterPhysicalCounterDMG
		{
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.Sacrifice - this.Curse.GetTotalCurseDmg() - Mathf.RoundToInt(this.PhysicalCounterValue_ToSelf * this.ATK_WithProtection)); }
		}

		public int Self_CurrentHP_AfterSkillCounterDMG
		{
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.SkillDMG_ToSelf - this.Sacrifice - this.Curse.GetTotalCurseDmg()); }
		}

		public int Self_CurrentHP_AfterDrain
		{
			get { return Mathf.Min(this.Self_TotalHP, Mathf.Min(this.Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + this.Cell_Heal - this.Cell_HealToPoison - this.Cell_DMG) - this.SkillDMG_ToSelf - this.Sacrifice - this.Curse.GetTotalCurseDmg() + this.DrainHeal_ToSelf - this.DrainHealToPoison_ToSelf); }
		}

		public static int Opponent_CurrentHP_At_TurnStart { get; private set; }

		public static int Opponent_TotalHP_At_TurnStart { get; private set; }

		List<int> Opponent_ExpandHpList;
		public int Opponent_TotalHP
		{
			get { return Opponent_TotalHP_BeforeATK + Opponent_ExpandHpList.Sum(); }
		}

		public int Opponent_CurrentHP
		{
			// Clamped to 0..Opponent_TotalHP before ExHeal is added, so ExHeal can lift the result
			// above 0 or above the max, e.g. 100 − 145 clamps to 0, and +20 ExHeal gives 20.
			get { return Mathf.RoundToInt(Mathf.Clamp(this.Opponent_CurrentHP_BeforeATK - this.TotalDMG_ToOpponent_WithProtection, 0, this.Opponent_TotalHP)) + ExHeal_ToOpponent; }
		}

		public int Opponent_CurrentHP_AfterPhysicalDMG
		{
			get { return Mathf.RoundToInt(Mathf.Clamp(this.Opponent_CurrentHP_BeforeATK - this.ATK_WithProtection, 0, this.Opponent_TotalHP)) + ExHeal_ToOpponent; }
		}

		public int Opponent_CurrentHP_AfterSkillDMG
		{
			get { return Mathf.RoundToInt(Mathf.Clamp(this.Opponent_CurrentHP_BeforeATK - Mathf.RoundToInt(this.ATK_WithProtection + this.SkillDMG_WithProtection), 0, this.Opponent_TotalHP)) + ExHeal_ToOpponent; }
		}

		public int Opponent_CurrentHP_AfterDrainDMG
		{
			get { return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - Mathf.RoundToInt(ATK_WithProtection + SkillDMG_WithProtection + DrainValue), 0, Opponent_TotalHP)) + ExHeal_ToOpponent; }
		}

		public int Opponent_CurrentHP_Drawing
		{
			// Drawing variant leaves physical ATK out and subtracts only skill, drain and net
			// poison damage.
			get { return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - (SkillDMG_WithProtection + DrainValue + PoisonDMG_ToOpponent - PoisonToHeal_ToOpponent), 0, Opponent_TotalHP)) + ExHeal_ToOpponent; }
		}

		public ISkill PlacedSkill { get; set; }

		public List<ILocation> InvokedComboLoc { get; set; }

		public List<ISkill> InvokedAvoidSkills { get; set; }

		public Dictionary<string, float> EffectToValue { get; private set; }

		public EnhanceValueModel EnhanceValues { get; private set; }

		public string ForceEntrieUqID { get; set; }

		public CellModifyRegistroy CellModifyRegistroy { get; private set; }

		public List<SummonInfo> SummonInfos { get; set; }

		public List<ISkill> InvokedCompositeChildSkill { get; private set; }

		public BattleKPI BattleKPI { get; private set; }
		public BattleRecords BattleRecords { get; private set; }
		public bool IsRecording
		{
			get { return BattleRecords != null; }
		}

		public RandomSeed GetRandomSeed(string skillUqID, bool isSkillPrimary)
		{
			// Seed inputs are the battle number, skill id, primary flag and turn count; Battle
			// must be set.
			var seed = new RandomSeed(this.Battle.BattleNO, skillUqID, isSkillPrimary, this.TurnCount);
			return seed;
		}

		public RandomSeed GetRandomSeedForQuestionCell()
		{
			// Question-cell seed uses a null skill id and false instead of the skill's values.
			var seed = new RandomSeed(this.Battle.BattleNO, null, false, this.TurnCount);
			return seed;
		}

		public string Debug { get; set; }

		/// <summary>
		/// Buff totals per back stage entry id, filled by UpdateBackStageBuffInfo and read by
		/// GetBackStageBuffTotal.
		/// </summary>
		Dictionary<string, float> BackStageBuffTotal;

		public ModelVisitor()
		{
			// Only Curse is created here; lists, dictionaries, registries and the protection model
			// stay null.
			Curse = new CurseRegistry();
		}

		/// <summary>
		/// A null card or deck leaves the matching ATK or HP snapshot at 0; a missing tcsm is
		/// replaced by a new manager.
		/// </summary>
		public ModelVisitor(Region turnRegion, ICard card, IDeck deck_self, IDeck deck_opponent, IBoard board, Battle battle, Region playersRegion, Region opponentsRegion, IFlipLines fLines, int turnCount, PenetrateRegistory penetrateRegistory, ConfusionRegistry confusion, ChargedValueRegistry chargedValueRegistry, ProtectionCounterModel pcmodel, BattleKPI battleKPI = null, BattleRecords battleRecords = null, TrapComboStatusManager tcsm = null, ICurseExtractor curseExtractor = null)
		{
			this.TurnRegion = turnRegion;
			this.TurnCount = turnCount;
			this.TrapComboStatusManager = tcsm ?? new TrapComboStatusManager();
			this.PenetrateRegistory = penetrateRegistory;
			this.ConfusionRegistry = confusion;
			this.ChargedValueRegistry = chargedValueRegistry;
			this.Curse = new CurseRegistry();
			this._pcmodel = pcmodel;

			if (card != null)
			{
				this.Card = card;
				this.ATK_Init = card.ATK;
			}

			if (deck_self != null)
			{
				this.Deck_self = deck_self;
				this.Self_CurrentHP_BeforeATK = deck_self.CurrentHP;
				this.Self_TotalHP_BeforeATK = deck_self.TotalHP;
			}

			if (deck_opponent != null)
			{
				this.Deck_opponent = deck_opponent;
				this.Opponent_CurrentHP_BeforeATK = deck_opponent.CurrentHP;
				this.Opponent_TotalHP_BeforeATK = deck_opponent.TotalHP;
			}

			this.Board = board;
			this.Battle = battle;
			this.FilledCell_BeforePutPiece = new List<ICell>();
			this.PlayersRegion = playersRegion;
			this.OpponentsRegion = opponentsRegion;
			this.FLines = fLines;
			this.UndeadRegion = Region.UNKNOWN;
			this.Path = string.Empty;

			this.SkillDMG_ToOpponent = 0;

			this.DrainValue = 0;
			this.DrainHeal_ToSelf = 0;
			this.DrainHealToPoison_ToSelf = 0;
			this.PoisonDMG_ToOpponent = 0;
			this.PoisonToHeal_ToOpponent = 0;
			this.Heal_ToSelf = 0;
			this.HealToPoison_ToSelf = 0;
			this.ExHeal_ToOpponent = 0;

			// Each flip after the first multiplies by FLIP_BONUS: 3 flips give FLIP_BONUS squared,
			// while 0 or 1 flips give 1.
			this.Flip_Bonus = (fLines == null || fLines.Flips == null) ? 1.0f : Mathf.Pow(Battle.FLIP_BONUS, Mathf.Max(0, fLines.Flips.Count - 1));
			this.Cell_Bonus = 1;

			this.EffectToValue = new Dictionary<string, float>();
			InvokedComboLoc = new List<ILocation>();
			Self_ExpandHpList = new List<int>();
			Opponent_ExpandHpList = new List<int>();

			this.EnhanceValues = new EnhanceValueModel();

			BackStageBuffTotal = new Dictionary<string, float>();

			this.CellModifyRegistroy = new CellModifyRegistroy();

			BattleKPI = battleKPI;
			BattleRecords = battleRecords;
			CurseExtractor = curseExtractor;

			Debug = string.Empty;
		}

		public void SetSkillDMG_ToOpponent(int dmg)
		{
			SkillDMG_ToOpponent = dmg;
		}

		private string FormatDMG(int i)
		{
			// Adds a plus sign only to positive values: 5 becomes "+5", 0 becomes "0", −3 becomes
			// "-3".
			return string.Format("{0}{1}", i <= 0 ? string.Empty : "+", i);
		}

		/// <summary>
		/// Checks own HP by stage in order; the first stage at or below 0 cancels every effect that
		/// comes after it. Then, if the opponent falls to 0, it strips the opponent's protections
		/// or counters and drops poison-to-heal.
		/// </summary>
		public void TryToAvoidDamage()
		{
			if (this.Self_CurrentHP_AfterPhysicalCounterDMG <= 0) // 退場
			{
				// カウンターダメージで退場
				this.SkillDMG_ToOpponent = 0;
				this.DrainValue = 0;
				this.DrainHeal_ToSelf = 0;
				this.DrainHealToPoison_ToSelf = 0;
				this.PoisonDMG_ToOpponent = 0;
				this.PoisonToHeal_ToOpponent = 0;
				this.Heal_ToSelf = 0;
				this.HealToPoison_ToSelf = 0;
			}
			else if (this.Self_CurrentHP_AfterSkillCounterDMG <= 0)
			{
				this.DrainValue = 0;
				this.DrainHeal_ToSelf = 0;
				this.DrainHealToPoison_ToSelf = 0;
				this.PoisonDMG_ToOpponent = 0;
				this.PoisonToHeal_ToOpponent = 0;
				this.Heal_ToSelf = 0;
				this.HealToPoison_ToSelf = 0;
			}
			else if (this.Self_CurrentHP_AfterDrain <= 0)
			{
				this.PoisonDMG_ToOpponent = 0;
				this.PoisonToHeal_ToOpponent = 0;
				this.Heal_ToSelf = 0;
				this.HealToPoison_ToSelf = 0;
			}
			else if (this.Self_CurrentHP <= 0)
			{
				this.PoisonDMG_ToOpponent = 0;
				this.PoisonToHeal_ToOpponent = 0;
			}

			if (this.Opponent_CurrentHP_AfterPhysicalDMG <= 0) // 自分の攻撃で相手が退場
			{
				// 相手の守護・カウンター無効化
				this._pcmodel.ResetAll(BattleUtils.InvertRegion(this.TurnRegion), this.IsSimulation);
				this.PoisonToHeal_ToOpponent = 0;
			}
			else if (this.Opponent_CurrentHP_AfterSkillDMG <= 0)
			{
				this._pcmodel.ResetSkillCounter(BattleUtils.InvertRegion(this.TurnRegion), this.IsSimulation);
				this.PoisonToHeal_ToOpponent = 0;
			}
		}

		public void AddCounterDMGToSelf(ISkill skill, float counterValue)
		{
			this._pcmodel.AddCounterDMGToSelf(skill, counterValue, this.IsSimulation);
		}

		public void HealToSelf(ISkill skill, float heal)
		{
			// On an undead turn a heal counts against own HP as poison. Each call adds its own
			// rounded value, and EffectToValue keeps only the last value per skill key.
			if (this.IsUndeadTurn)
			{
				this.HealToPoison_ToSelf += Mathf.RoundToInt(heal);
			}
			else
			{
				this.Heal_ToSelf += Mathf.RoundToInt(heal);
			}

			// The key is UqId joined to "True" or "False", so a skill's primary and secondary
			// effects are kept separately.
			this.EffectToValue[skill.UqId + skill.IsPrimary] = heal;
		}

		/// <summary>
		/// Damage a skill deals to its own side counts with the sacrifice in the side's HP.
		/// </summary>
		public void AddDMGToSelf(ISkill skill, float dmg)
		{
			// Mathf.RoundToInt rounds halves to even, so 0.5 adds 0 and 1.5 adds 2.
			this.Sacrifice += Mathf.RoundToInt(dmg);
			this.EffectToValue[skill.UqId + skill.IsPrimary] = dmg;
		}

		public void AddDMGToOpponent(ISkill skill, float dmg)
		{
			// Raw skill damage; protection is applied later by SkillDMG_WithProtection.
			this.SkillDMG_ToOpponent += Mathf.RoundToInt(dmg);
			this.EffectToValue[skill.UqId + skill.IsPrimary] = dmg;
		}

		public void PoisonToOpponent(ISkill skill, float poison)
		{
			// Poison against an undead opponent is booked as heal and subtracted from the damage
			// totals.
			if (this.IsUndeadOpponent)
			{
				this.PoisonToHeal_ToOpponent += Mathf.RoundToInt(poison);
			}
			else
			{
				this.PoisonDMG_ToOpponent += Mathf.RoundToInt(poison);
			}

			this.EffectToValue[skill.UqId + skill.IsPrimary] = poison;
		}

		public void DrainToOpponent(ISkill skill, float drain)
		{
			// The same rounded amount is added both to damage dealt and to own heal.
			this.DrainValue += Mathf.RoundToInt(drain);
			this.DrainHeal_ToSelf += Mathf.RoundToInt(drain);
			this.EffectToValue[skill.UqId + skill.IsPrimary] = drain;
		}

		public void UpdateDrainHealToPoison()
		{
			// Moves the whole accumulated drain heal into poison against own HP on an undead turn.
			if (IsUndeadTurn)
			{
				this.DrainHealToPoison_ToSelf = DrainHeal_ToSelf;
				DrainHeal_ToSelf = 0;
			}
		}

		public void HealToOpponent(ISkill skill, float heal)
		{
			// The HL_A case replaces ExHeal and does not add to it; Opponent_CurrentHP adds it
			// after clamping. Against an undead opponent a heal counts as damage; otherwise it
			// lowers skill damage.
			if (SkillUtils.SkillVerification(skill, SkillVerificationType.HL_A))
			{
				ExHeal_ToOpponent = Mathf.RoundToInt(heal);
			}
			else if (IsUndeadOpponent)
			{
				this.SkillDMG_ToOpponent += Mathf.RoundToInt(heal);
			}
			else
			{
				this.SkillDMG_ToOpponent -= Mathf.RoundToInt(heal);
			}
			this.EffectToValue[skill.UqId + skill.IsPrimary] = heal;
		}

		public void AvoidExHeal()
		{
			// Subtracts the current ExHeal from skill damage, then clears it.
			this.SkillDMG_ToOpponent -= ExHeal_ToOpponent;
			ExHeal_ToOpponent = 0;
		}

		public void AddProtectionToOpponent(ISkill skill)
		{
			this._pcmodel.AddProtectionToOpponent(skill, this.IsSimulation);
		}

		public void SetHpExpand(ISkill skill, float increaseHp)
		{
			this.Self_ExpandHpList.Add(Mathf.RoundToInt(increaseHp));
			// Stores the new expanded total, not the increase: 100 plus 20 stores 120.
			this.EffectToValue[skill.UqId + skill.IsPrimary] = Self_TotalHP;
		}

		public void SetEnhance(ISkill skill, float value)
		{
			this.EnhanceValues.Add(skill, value);
		}

		public void AddBonusByCharaBuffCell()
		{
			// Multiplies, so repeated calls compound the cell bonus.
			this.Cell_Bonus *= Battle.CHARA_BUFF_CELL_BONUS;
		}

		public void AddBonusByTribeCell()
		{
			this.Cell_Bonus *= Battle.TRIBE_CELL_BONUS;
		}

		public void AddHealByCellBonus()
		{
			// 10% of the pre-attack max, rounded, e.g. 95 gives 9.5, which rounds to 10; this sets
			// the value rather than adding to it, and it becomes poison on an undead turn.
			int hp = Mathf.RoundToInt(this.Self_TotalHP_BeforeATK * 0.1f);
			if (IsUndeadTurn_BeforeATK)
			{
				Cell_HealToPoison = hp;
			}
			else
			{
				this.Cell_Heal = hp;
			}
		}

		public void AddDMGByCellDMG_A()
		{
			// 10% of the current HP, never below 1: 35 gives 4, and 4 gives 0.4, which rounds to 0
			// and is then raised to 1.
			this.Cell_DMG = Mathf.Clamp(Mathf.RoundToInt(this.Self_CurrentHP * 0.1f), 1, int.MaxValue);
		}

		public void AddDMGByCellDMG_B()
		{
			// Like variant A, but based on the expanded max HP.
			this.Cell_DMG = Mathf.Clamp(Mathf.RoundToInt(this.Self_TotalHP * 0.1f), 1, int.MaxValue);
		}

		public void ResetUndeadRegion()
		{
			UndeadRegion = Region.UNKNOWN;
		}

		public void SetUndeadRegion(ISkill skill, SkillTarget skillTarget)
		{
			// ORs regions together; only ResetUndeadRegion clears them.
			this.UndeadRegion |= skill.Region.GetUndeadRegion(skillTarget);
		}

		public float GetEnhanceTotal(ISkill skill)
		{
			return EnhanceValues.GetEnhanceTotal(skill);
		}

		public void UpdateBackStageBuffInfo()
		{
			// Needs Deck_self; the 1f placeholder is overwritten right away with the registry
			// total.
			this.Deck_self.BackStage.AllEntries.ForEach(c => {
				if (!BackStageBuffTotal.ContainsKey(c.UqId))
				{
					BackStageBuffTotal.Add(c.UqId, 1f);
				}

				BackStageBuffTotal[c.UqId] = BuffRegistry.GetBuffTotal(c.UqId);
			});
		}

		public float GetBackStageBuffTotal(string uqid)
		{
			// Ids with no stored entry count as multiplier 1.
			return BackStageBuffTotal.ContainsKey(uqid) ? BackStageBuffTotal[uqid] : 1f;
		}

		public void UpdateEnhancedATKInBackStage()
		{
			// Kept as a float without rounding, e.g. 100 × 1.5 = 150.
			this.EnhancedATKInBackStage = ATK_Init * KeepBuff_Bonus;
		}

		public static void SetCurrentHP_AtTurnStart(IDeck deck_self, IDeck deck_enemy)
		{
			// Writes the static turn-start HP of both sides for all instances.
			Self_CurrentHP_At_TurnStart = deck_self.CurrentHP;
			Self_TotalHP_At_TurnStart = deck_self.TotalHP;
			Opponent_CurrentHP_At_TurnStart = deck_enemy.CurrentHP;
			Opponent_TotalHP_At_TurnStart = deck_enemy.TotalHP;
		}

		public string Log
		{
			// Path, a separator, the logged lines, another separator, then ToString.
			get { return this.Path + "\n------------------------------------------\n" + (_log.Count == 0 ? string.Empty : string.Join("\n", _log.ToArray())) + "\n------------------------------------------\n" + this.ToString(); }
		}

		public void SetLog(string log)
		{
			_log.Add(log);
		}

		public void AddKPILog(ISkill skill, float damage = 0)
		{
			// Skipped during simulation or when no KPI collector was given; without a card the
			// source id is empty.
			if (IsSimulation)
			{
				return;
			}
			if (this.BattleKPI == null)
			{
				return;
			}

			var uqid = this.Card != null ? this.Card.UqId : string.Empty;

			// 発生源がこのスキルの攻撃が呼ばれたので、それをログに登録する。
			this.BattleKPI.AddSkillDamage(uqid, skill, damage);
		}

		public void FixPenetrateFlag()
		{
			// Reads IsPenetrating before setting the flag, so the captured value comes from the
			// registry.
			this.fixedPenetrating = this.IsPenetrating;
			this.penetrateFixingFlag = true;
		}

		public void SetIsSimulation(bool flag)
		{
			this.IsSimulation = flag;
		}

		public void AddInvokedCompositeChildSkill(ISkill skill)
		{
			// The list is created on first use; the query below treats a missing list as no match.
			if (InvokedCompositeChildSkill == null)
			{
				InvokedCompositeChildSkill = new List<ISkill>();
			}
			InvokedCompositeChildSkill.Add(skill);
		}

		public bool IsInvokedCompositeChild(ISkill skill)
		{
			if (InvokedCompositeChildSkill == null) return false;
			return InvokedCompositeChildSkill.Contains(skill);
		}
	}
}
