/*
 * Accumulates the effects of skills during one attack and turns them into resulting damage and HP
 * for both sides. The constructor takes HP snapshots of both decks. Skills then call the
 * Add/Heal/Poison/Drain/Protection methods, which add into private counters and record each raw
 * value in EffectToValue. Computed properties combine those counters with the snapshots to give
 * ATK, damage with protection, and staged HP values. TryToAvoidDamage uses the staged values to
 * cancel later effects once an earlier stage leaves a side at zero HP. FixPenetrateFlag freezes
 * the penetration result that the protection properties read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
	public class ModelVisitor
	{
		/// <summary>
		/// Entries are added by SetLog and joined with newlines by the Log property, between Path
		/// and ToString().
		/// </summary>
		readonly List<string> _log = new List<string> ();
		/// <summary>
		/// Per-card cache keyed by UqId. It is filled by UpdateBackStageBuffInfo and read by
		/// GetBackStageBuffTotal, which falls back to 1 for unknown ids.
		/// </summary>
		Dictionary<string, float> BackStageBuffTotal;

		/// <summary>
		/// Leaves every field at its default, so members such as Self_TotalHP, which sum lists that
		/// only the other constructor creates, need the full constructor.
		/// </summary>
		public ModelVisitor ()
		{
		}

		public ModelVisitor (Common.Region turnRegion, ICard card,
		    IDeck deck_self, IDeck deck_opponent, IBoard board, Battle battle,
		    Common.Region playersRegion, Common.Region opponentsRegion,
		    IFlipLines fLines, int turnCount, PenetrateRegistory penetrateRegistory, BattleKPI battleKPI = null, BattleRecords battleRecords = null, TrapComboStatusManager tcsm = null)
		{
			TurnRegion = turnRegion;
			
			TurnCount = turnCount;
			
			// When no manager is passed, a new one is created, so TrapComboStatusManager is never
			// null after this constructor.
			TrapComboStatusManager = tcsm == null ? new TrapComboStatusManager () : tcsm;
			
			PenetrateRegistory = penetrateRegistory;

			// With no card, Card stays null and ATK_Init stays 0. ATK is then 0, the buff bonuses
			// fall back to 1, and IsPenetrating is checked with Tribe.NONE.
			if (card != null) {
				Card = card;
				ATK_Init = card.ATK;
			}

			// The HP snapshots are taken before any skill runs, and every HP property is computed
			// relative to them. A null deck leaves both snapshot values at 0.
			if (deck_self != null) {
				Deck_self = deck_self;
				Self_CurrentHP_BeforeATK = deck_self.CurrentHP;
				Self_TotalHP_BeforeATK = deck_self.TotalHP;
			}

			if (deck_opponent != null) {
				Deck_opponent = deck_opponent;
				Opponent_CurrentHP_BeforeATK = deck_opponent.CurrentHP;
				Opponent_TotalHP_BeforeATK = deck_opponent.TotalHP;
			}

			Board = board;
			this.Battle = battle;
			FilledCell_BeforePutPiece = new List<ICell> ();
			PlayersRegion = playersRegion;
			OpponentsRegion = opponentsRegion;
			FLines = fLines;
			// Starts at UNKNOWN, the same value ResetUndeadRegion restores. SetUndeadRegion ORs
			// regions onto it, and IsUndeadTurn and IsUndeadOpponent test it as a bit mask.
			UndeadRegion = Common.Region.UNKNOWN;
			Path = string.Empty;

			SkillDMG_ToOpponent = 0;
			_PhysicalCounterValue_ToSelf = 0f;
			_SkillCounterValue_ToSelf = 0f;
			_BaseSkillDMG_ToSelf = 0;
			DrainValue = 0;
			DrainHeal_ToSelf = 0;
			DrainHealToPoison_ToSelf = 0;
			PoisonDMG_ToOpponent = 0;
			PoisonToHeal_ToOpponent = 0;
			Heal_ToSelf = 0;
			HealToPoison_ToSelf = 0;
			ExHeal_ToOpponent = 0;

            // Bonus grows with each flip line after the first: 3 entries in Flips give FLIP_BONUS
            // squared, while 0 or 1 entries give 1.
            Flip_Bonus = fLines == null || fLines.Flips == null ? 1f : Mathf.Pow (Models.Battle.FLIP_BONUS, Mathf.Max (0, fLines.Flips.Count - 1));
			Cell_Bonus = 1f;
            EffectToValue = new Dictionary<string, float> ();
            InvokedComboLoc = new List<ILocation>();
			Self_ExpandHpList = new List<int>();
			Opponent_ExpandHpList = new List<int>();
			
			EnhanceValues = new EnhanceValueModel();
			
			BackStageBuffTotal = new Dictionary<string, float>();
			
			CellModifyRegistroy = new CellModifyRegistroy();
			
			// 1 means no reduction. AddProtectionToOpponent multiplies values clamped to [0,1]
			// into these fields, so two 0.5 protections leave 0.25.
			_ProtectionValue_Both = 1f;
			_ProtectionValue_Skill = 1f;
			_ProtectionValue_Physical = 1f;

			BattleKPI = battleKPI;
			BattleRecords = battleRecords;

			Debug = string.Empty;
		}

		/// <summary>
		/// このスキルが呼ばれているプレイヤーのエリア
		/// </summary>
		/// <value>The turn region.</value>
		public Common.Region TurnRegion { get; private set; }
		public Common.Region PlayersRegion { get; private set; }
		public Common.Region OpponentsRegion { get; private set; }

		/// <summary>
		/// Gets the card.
		/// ATKの計算中のとき設定されている
		/// </summary>
		/// <value>The card.</value>
		public ICard Card { get; private set; }

		/// <summary>
		/// ATKの計算中のとき初期値が入ってくる
		/// </summary>
		/// <value>The ATK init.</value>
		public int ATK_Init { get; private set; }

		/// <summary>
		/// Skill発動前の自分のHP
		/// </summary>
		/// <value>The self current HP before ATK.</value>
		public int Self_CurrentHP_BeforeATK { get; private set; }

		/// <summary>
		/// Skill発動前の自分の相手
		/// </summary>
		/// <value>The opponent current HP before ATK.</value>
		public int Opponent_CurrentHP_BeforeATK { get; private set; }


		/// <summary>
		/// Skill発動前の自分の最大HP
		/// </summary>
		/// <value>The total HP before ATK.</value>
		public int Self_TotalHP_BeforeATK { get; private set; }


		/// <summary>
		/// Skill発動前の敵の最大HP
		/// </summary>
		/// <value>The opponent total HP before ATK.</value>
		public int Opponent_TotalHP_BeforeATK { get; private set; }

		public IBoard Board { get; private set; }

		public Battle Battle { get; private set; }

		public IFlipLines FLines { get; private set; }

		public IDeck Deck_self { get; private set; }

		public IDeck Deck_opponent { get; private set; }

		public int TurnCount { get; private set; }

		public bool IsPassTraverse { get; set; }

		/// <summary>
		/// True when the region whose skills are running is the player's own region.
		/// </summary>
		public bool IsPlayersTurn {
			get {
				return TurnRegion == PlayersRegion;
			}
		}

		public System.Collections.Generic.IEnumerable<ICell> FilledCell_BeforePutPiece { get; set; }

		public TrapComboStatusManager TrapComboStatusManager { get; private set; }

		


		//ボーナス
		public Skills.PenetrateRegistory PenetrateRegistory { get; private set; }
		
		public Common.Region UndeadRegion { get; private set; }
		/// <summary>
		/// Both undead checks read Opponent_CurrentHP_AfterDrainDMG, so the answer depends on the
		/// damage accumulated so far. They return false once the opponent would already be at 0 HP.
		/// </summary>
		public bool IsUndeadTurn { get { return Opponent_CurrentHP_AfterDrainDMG > 0 && (UndeadRegion & TurnRegion) == TurnRegion; } }
		public bool IsUndeadOpponent { get { var region = BattleUtils.InvertRegion(TurnRegion); return Opponent_CurrentHP_AfterDrainDMG > 0 && (UndeadRegion & region) == region; } }
		
		//デバック
		public string Path { get; set; }


		/// <summary>
		/// Set by AddHealByCellBonus and the AddDMGByCellDMG methods, and applied before skill
		/// damage in every Self HP property.
		/// </summary>
		public int Cell_Heal { get; private set; }
		public int Cell_HealToPoison { get; private set; }
		public int Cell_DMG { get; private set; }
		/// <summary>
		/// Gets the flip bonus.
		/// 各スキルの実行などに影響を与えない形で装飾する。
		/// </summary>
		/// <value>The flip bonus.</value>
		public float Flip_Bonus { get; set; }

		public float Cell_Bonus { get; set; }
		
		
		
		/// <summary>
		/// Gets the buff bonus.
		/// </summary>
		/// <value>The buff bonus.</value>
		public float Buff_Bonus {
			get {
				// Outside an ATK calculation, when there is no card, this and the two buff
				// properties below fall back to a neutral 1.
				return Card != null ?  BuffRegistry.GetBuffTotal(Card.UqId) : 1f;
			}
		}
		public float KeepBuff_Bonus {
			get {
				return Card != null ? BuffRegistry.GetKeepSkillBuff(Card.UqId) : 1f;
			}
		}
		
		public float Buff_Bonus_w_t_Keep {
			get {
				return Card != null ? BuffRegistry.GetBuff_WithoutKeepSkill(Card.UqId) : 1f;
			}
		}

		/// <summary>
		/// Gets the atk with bonus.
		/// Flipの効果が入るたのATK
		/// 先に攻撃の計算を行い、自分が死亡するかどうかの確認に使う
		/// </summary>
		/// <value>The atk with bonus.</value>
		public float ATK_Bonus {
			get {
				// Multiplies the three bonuses. For example, Flip 1.2, Cell 1 and Buff 1 give 1.2,
				// which ATK applies to ATK_Init.
				return Flip_Bonus * Cell_Bonus * Buff_Bonus;
			}
		}

		public float EnhancedATKInBackStage { get; private set; }
		
		
		
		
		float _ProtectionValue_Both;
		float _ProtectionValue_Skill;
		float _ProtectionValue_Physical;

		/// <summary>
		/// Together these let FixPenetrateFlag replace the live registry query with a stored
		/// result.
		/// </summary>
		bool penetrateFixingFlag = false;
		bool fixedPenetrating;

        /// <summary>
        /// While penetrating, the physical and BOTH protections are ignored.
        /// SkillDMG_WithProtection reads the raw fields, so penetration only changes the protection
        /// applied to ATK.
        /// </summary>
        public float ProtectionValue_Physical {
            get {
                return !IsPenetrating ? _ProtectionValue_Physical : 1f;
            }
        }

        public float ProtectionValue__Physical_Both {
            get {
                return !IsPenetrating ? _ProtectionValue_Both : 1f;
            }
        }

        public bool IsPenetrating {
            get {
                // Queries PenetrateRegistory on every read until FixPenetrateFlag runs; after that
                // it returns the stored value.
                return !penetrateFixingFlag ? PenetrateRegistory.IsPenetrating (TurnRegion, Card == null ? Common.Tribe.NONE :Card.Tribe) :fixedPenetrating;
            }
        }
        
        
        
        
        
        /// <summary>
        /// リーダースキルのSACRIFICEで受けるダメージを表す。
        /// </summary>
        /// <value>The sacrifice.</value>
        public int Sacrifice { get; set; }
        
        public int ATK_WithProtection {
			get {
                // For example, ATK 120 with physical protection 0.5 and BOTH protection 1 gives
                // 60.
                return Mathf.RoundToInt (ATK * ProtectionValue_Physical * ProtectionValue__Physical_Both);
			}
		}
		/// <summary>
		/// Gets the atk.
		/// 切り捨てで算出される自分のATK。保護されておらず、殺しても倒せないを見越して、計算されている。
		/// </summary>
		/// <value>The atk.</value>
		public int ATK {
			get {
                // Rounds to the nearest integer rather than truncating: ATK_Init 100 with
                // ATK_Bonus 1.25 gives 125.
                return Mathf.RoundToInt (ATK_Init * ATK_Bonus);
			}
		}
		public int SkillDMG_WithProtection {
			get {
                // Applies both the skill and BOTH protections, ignoring penetration.
                return Mathf.RoundToInt(SkillDMG_ToOpponent * _ProtectionValue_Skill * _ProtectionValue_Both);
			}
		}
		/// <summary>
		/// 切り捨てで算出される相手にいれるスキル攻撃のDMGの値(保護値を含まない)
		/// </summary>
		/// <value>The skill DMG to opponent.</value>
		public int SkillDMG_ToOpponent { get; private set; }


        public float PhysicalCounterValue_ToSelf {
            get {
                // Counter damage from physical attacks is dropped while penetrating, just like
                // physical protection.
                return !IsPenetrating ? _PhysicalCounterValue_ToSelf : 0f;
            }
        }

        float _PhysicalCounterValue_ToSelf;
		float _SkillCounterValue_ToSelf;
		/// <summary>
		/// 切り捨てで算出される物理避けスキルが相手にバックするスキルダメージ。すでに避けているかどうは判定する
		/// </summary>
		/// <value>The skill DMG to opponent.</value>
		public int SkillDMG_ToSelf {
			get {
                // Sum of three parts. For example, base 10, physical counter 0.5 times
                // ATK_WithProtection 60 gives 30, and a skill counter of 0 adds nothing, for a
                // total of 40. Each product is rounded separately.
                return _BaseSkillDMG_ToSelf + Mathf.RoundToInt (PhysicalCounterValue_ToSelf * ATK_WithProtection) + Mathf.RoundToInt (_SkillCounterValue_ToSelf * SkillDMG_WithProtection);
			}
		}

        int _BaseSkillDMG_ToSelf;

		/// <summary>
		/// 切り捨てで算出される自分にドレインスキルにより返されるダメージ値
		/// </summary>
		/// <value>The skill DMG to opponent.</value>
		public int DrainValue { get; private set; }

		public int DrainHeal_ToSelf { get; private set; }
		public int DrainHealToPoison_ToSelf { get; private set; }
		public int PoisonDMG_ToOpponent { get; private set; }
		public int PoisonToHeal_ToOpponent { get; private set; }
		
		public int Heal_ToSelf { get; private set; }
		public int HealToPoison_ToSelf { get; private set; }
		
		
		
		/// <summary>
		/// 切り捨てで算出される相手にいれるスキル攻撃のダメージの値(保護値を含んだもの)
		/// </summary>
		/// <value>The skill DMG to opponent.</value>
		public int TotalDMG_ToOpponent_WithProtection {
			get {
				// PoisonToHeal_ToOpponent is subtracted because poison on an undead opponent heals
				// it instead. The sum is already an int, so the rounding changes nothing.
				return Mathf.RoundToInt(ATK_WithProtection + SkillDMG_WithProtection + DrainValue + PoisonDMG_ToOpponent - PoisonToHeal_ToOpponent);
			}
		}
		/// <summary>
		/// 切り捨てで算出される相手にいれるスキル攻撃のダメージの値
		/// </summary>
		/// <value>The skill DMG to opponent.</value>
		public int TotalDMG_ToOpponent {
			get {
				return ATK + SkillDMG_ToOpponent + DrainValue + PoisonDMG_ToOpponent - PoisonToHeal_ToOpponent;
			}
		}
		/// <summary>
		/// Gets the protection_ skill.
		/// 切り捨てで算出される保護した攻撃のDMGの値(合計DMG-ダメージの値(保護値を含んだもの)
		/// </summary>
		/// <value>The protection_ skill.</value>
		public int Protection_ToOpponent {
			get {
				// The damage removed by protection. With ATK 120 against ATK_WithProtection 60 and
				// skill damage unchanged, this gives 60.
				return TotalDMG_ToOpponent - TotalDMG_ToOpponent_WithProtection;
			}
		}

		public int ExHeal_ToOpponent { get; private set; }
		
		
		
		/// <summary>
		/// HP拡張で増えなHP値
		/// </summary>
		/// <value>The self HP expand.</value>
		List <int> Self_ExpandHpList;

		/// <summary>
		/// 合計HPはHP拡張で増えた分も含む
		/// </summary>
		/// <value>The self total H.</value>
		public int Self_TotalHP { 
			get { 
				// HP expansion adds to the snapshot maximum; each entry is one rounded SetHpExpand
				// amount.
				return Self_TotalHP_BeforeATK + Self_ExpandHpList.Sum();
			}
		}

		public int Self_CurrentHP {
			get {
				// The cell-adjusted HP is first capped at the pre-attack maximum. Then self damage
				// and Sacrifice are subtracted, drains and heals are added, and the result is
				// capped at the expanded total. For example, current 80, max 100 and Cell_Heal 10
				// give 90; SkillDMG_ToSelf 40 gives 50; Heal 70 gives 120, which is capped to 100.
				// There is no lower bound, so the value can go negative.
				return Mathf.Min(Self_TotalHP, Mathf.Min(Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + Cell_Heal - Cell_HealToPoison - Cell_DMG) - SkillDMG_ToSelf - Sacrifice + DrainHeal_ToSelf - DrainHealToPoison_ToSelf + Heal_ToSelf - HealToPoison_ToSelf);
			}
		}

		/// <summary>
		/// This and the following staged properties stop the same formula at successive steps, so
		/// TryToAvoidDamage can find the first step that drops HP to 0 or below.
		/// </summary>
		public int Self_CurrentHP_BeforePhysicalCounterDMG {
			get {
				return Mathf.Min(Self_TotalHP, Mathf.Min(Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + Cell_Heal - Cell_HealToPoison - Cell_DMG));
			}
		}

		public int Self_CurrentHP_AfterPhysicalCounterDMG {
			get {
				return Mathf.Min(Self_TotalHP, Mathf.Min(Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + Cell_Heal - Cell_HealToPoison - Cell_DMG) - (_BaseSkillDMG_ToSelf + Mathf.RoundToInt(PhysicalCounterValue_ToSelf * ATK_WithProtection)));
			}
		}

		public int Self_CurrentHP_AfterSkillCounterDMG {
			get {
				return Mathf.Min(Self_TotalHP, Mathf.Min(Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + Cell_Heal - Cell_HealToPoison - Cell_DMG) - SkillDMG_ToSelf);
			}
		}


		
		
		public int Self_CurrentHP_AfterDrain {
			get {
				return Mathf.Min(Self_TotalHP, Mathf.Min(Self_TotalHP_BeforeATK, Self_CurrentHP_BeforeATK + Cell_Heal - Cell_HealToPoison - Cell_DMG) - SkillDMG_ToSelf + DrainHeal_ToSelf - DrainHealToPoison_ToSelf);
			}
		}
		
		/// <summary>
		/// HP拡張で増えなHP値
		/// </summary>
		/// <value>The self HP expand.</value>
		List <int> Opponent_ExpandHpList;
		
		/// <summary>
		/// 合計HPはHP拡張で増えた分も含む
		/// </summary>
		/// <value>The self total H.</value>
		public int Opponent_TotalHP { 
			get { 
				return Opponent_TotalHP_BeforeATK + Opponent_ExpandHpList.Sum();
			}
		}
		
		public int Opponent_CurrentHP {
			get {
				// Damage is clamped to [0, Opponent_TotalHP] before ExHeal is added, so the result
				// can exceed the maximum. For example, 50 HP against 70 total damage gives 0 plus
				// ExHeal.
				return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - TotalDMG_ToOpponent_WithProtection, 0, Opponent_TotalHP)) + ExHeal_ToOpponent;
			}
		}

		/// <summary>
		/// The staged opponent values below apply only physical damage, then physical plus skill,
		/// then those plus drain, for the checks in TryToAvoidDamage and the undead properties.
		/// </summary>
		public int Opponent_CurrentHP_AfterPhysicalDMG {
			get {
				return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - ATK_WithProtection, 0, Opponent_TotalHP)) + ExHeal_ToOpponent;
			}
		}

		public int Opponent_CurrentHP_AfterSkillDMG {
			get {
				return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - Mathf.RoundToInt(ATK_WithProtection + SkillDMG_WithProtection), 0, Opponent_TotalHP)) + ExHeal_ToOpponent;
			}
		}

		public int Opponent_CurrentHP_AfterDrainDMG {
			get {
				return Mathf.RoundToInt(Mathf.Clamp(Opponent_CurrentHP_BeforeATK - Mathf.RoundToInt(ATK_WithProtection + SkillDMG_WithProtection + DrainValue), 0, Opponent_TotalHP)) + ExHeal_ToOpponent;
			}
		}



		/// <summary>
		/// Gets or sets the placed CIELL.
		/// 現在スキル効果を発動させてctrl.Deckに格納されているカードの
		/// 置かれたセルなのかをすみやかに引き、スキルを呼び出したセル定義を
		/// 作り上げるための箇所（例：steamswordman）
		/// </summary>
		/// <value>The placed CIE.</value>
		public ISkill PlacedSkill { get; set; }

		/// <summary>
		/// Gets or sets the invoked combo location value.
		/// 過去のコンボ向けに、すでに発動された場所を登録しておく
		/// </summary>
		/// <value>The placed CIE.</value>
		public List<ILocation> InvokedComboLoc { get; set; }

        /// <summary>
        /// Gets or sets the invoked combo location value.
        /// 短期連鎖向けに、すでに発動された場所を登録しておく
        /// </summary>
        /// <value>The placed CIE.</value>
		public List<ISkill> InvokedAvoidSkills { get; set; }

        /// <summary>
        /// Gets combination skill id and value 
        /// スキル効果コンボ用に
        /// {
        ///   {uqidSkilleffect""+isPrimary, value}
        /// }
        /// </summary>
        /// <value>The value of the effect.</value>
        public Dictionary<string, float> EffectToValue { get; private set; }

        /// <summary>
        /// リーダースキルのエンハンスの値
        ///  ModelをPassしておく
        /// </summary>
        /// <value>The value of the effect.</value>
		public EnhanceValueModel EnhanceValues { get; private set; }
	

		
		/// <summary>
		/// 新事象を制御するために使われるカードのUQIDを返す強制的に新事象が発働するフラグ
		/// </summary>
		/// <value>The skill U qid.</value>
		public string ForceEntrieUqID { get; set; }
		
        public CellModifyRegistroy CellModifyRegistroy { get; private set; }
		
		public List<Skills.SummonInfo> SummonInfos { get; set; }
		
		public BattleKPI BattleKPI { get; private set; }
		
		public BattleRecords BattleRecords { get; private set; }
		public bool IsRecording { get { return BattleRecords != null; } }
		/// <summary>
		/// Builds a seed from the battle number, the skill id and the turn count.
		/// </summary>
		public Common.RandomSeed GetRandomSeed (string skillUqID)
		{
			var seed = new Common.RandomSeed (Battle.BattleNO, skillUqID,TurnCount);

			return seed;
		}
		public Common.RandomSeed GetRandomSeedForQuestionCell ()
		{
			// The question-cell seed passes null where a skill id would go.
			var seed = new Common.RandomSeed (Battle.BattleNO, null,TurnCount);
			
			return seed;
		}

		#region loggin
		public string Debug { get; set; }

		/// <summary>
		/// Replaces the accumulated skill damage, unlike AddDMGToOpponent, which adds to it.
		/// </summary>
		public void SetSkillDMG_ToOpponent(int dmg)
		{
			SkillDMG_ToOpponent = dmg;
		}

		string FormatDMG(int i)
		{
			return string.Format ("{0}{1}",i <= 0 ? string.Empty : "+", i);
		}
		#endregion

		#region View and Utils
		/// <summary>
		/// Cancels effects in order of resolution. If physical counter damage already drops own HP
		/// to 0 or below, skill damage, drains, poison and heals are all cleared. Later stages
		/// clear progressively fewer effects. The own-side checks run first, using the counter
		/// values that the opponent checks below may then zero.
		/// </summary>
		public void TryToAvoidDamage()
		{
			if(Self_CurrentHP_AfterPhysicalCounterDMG <= 0)
			{
				SkillDMG_ToOpponent = 0;
				DrainValue = 0;
				DrainHeal_ToSelf = 0;
				DrainHealToPoison_ToSelf = 0;
				PoisonDMG_ToOpponent = 0;
				PoisonToHeal_ToOpponent = 0;
				Heal_ToSelf = 0;
				HealToPoison_ToSelf = 0;

			}
			else if(Self_CurrentHP_AfterSkillCounterDMG <= 0)
			{
				DrainValue = 0;
				DrainHeal_ToSelf = 0;
				DrainHealToPoison_ToSelf = 0;
				PoisonDMG_ToOpponent = 0;
				PoisonToHeal_ToOpponent = 0;
				Heal_ToSelf = 0;
				HealToPoison_ToSelf = 0;
			}
			else if(Self_CurrentHP_AfterDrain <= 0)
			{
				PoisonDMG_ToOpponent = 0;
				PoisonToHeal_ToOpponent = 0;
				Heal_ToSelf = 0;
				HealToPoison_ToSelf = 0;
			}
			else if(Self_CurrentHP <= 0)
			{
				PoisonDMG_ToOpponent = 0;
				PoisonToHeal_ToOpponent = 0;
			}
			
			
			// If the opponent falls to physical damage, it cannot counter and poison can no longer
			// heal it. If it falls to physical plus skill damage, only the skill counter and the
			// poison heal are cleared.
			if(Opponent_CurrentHP_AfterPhysicalDMG <= 0)
			{
				_PhysicalCounterValue_ToSelf = 0f;
				_SkillCounterValue_ToSelf = 0f;
				PoisonToHeal_ToOpponent = 0;
			}
			else if(Opponent_CurrentHP_AfterSkillDMG <= 0)
			{
				_SkillCounterValue_ToSelf = 0f;
				PoisonToHeal_ToOpponent = 0;
			}
		}

		/// <summary>
		/// Each call is rounded before it is added, so 0.4 twice adds 0. The key concatenates UqId
		/// with the bool, such as UqId followed by "True", and a repeat call for the same key
		/// overwrites the earlier value.
		/// </summary>
		public void AddDMGToSelf(ISkill skill, float dmg)
		{
			_BaseSkillDMG_ToSelf += Mathf.RoundToInt (dmg);
            EffectToValue[skill.UqId + skill.IsPrimary] = dmg;
		}

		/// <summary>
		/// BOTH feeds both counter rates. A type not listed here only records the value.
		/// </summary>
		public void AddCounterDMGToSelf(ISkill skill,Common.ProtectionType type, float counterValue)
		{
			switch (type) {
			case Common.ProtectionType.BOTH:
				_PhysicalCounterValue_ToSelf += counterValue;
				_SkillCounterValue_ToSelf += counterValue;
				break;
			case Common.ProtectionType.SKILL:
				_SkillCounterValue_ToSelf += counterValue;
				break;
			case Common.ProtectionType.ATK:
				_PhysicalCounterValue_ToSelf += counterValue;
				break;
			}
            EffectToValue[skill.UqId + skill.IsPrimary] = counterValue;	
		}

		/// <summary>
		/// 毒属性を考慮して、自分を回復する効果を適応させます
		/// </summary>
		/// <param name="heal">Heal.</param>
		public void HealToSelf(ISkill skill, float heal)
		{
			// On an undead turn, healing is booked as poison and is subtracted from own HP instead
			// of added.
			if(IsUndeadTurn)
			{
				HealToPoison_ToSelf += Mathf.RoundToInt (heal);
			}
			else
			{
				Heal_ToSelf += Mathf.RoundToInt (heal);
			}
            EffectToValue[skill.UqId + skill.IsPrimary] = heal;	
		}

		/// <summary>
		/// Adds to the unprotected skill damage; protection is applied later by
		/// SkillDMG_WithProtection.
		/// </summary>
		public void AddDMGToOpponent(ISkill skill, float dmg)
		{
			SkillDMG_ToOpponent += Mathf.RoundToInt (dmg);
            EffectToValue[skill.UqId + skill.IsPrimary] = dmg;	
		}

        /// <param name="skill">Skill.</param>
        /// <param name="poison">Poison.</param>
        public void PoisonToOpponent(ISkill skill, float poison)
        {
			// Poison on an undead opponent is booked as healing, which TotalDMG_ToOpponent
			// subtracts.
			if(IsUndeadOpponent)
			{
				PoisonToHeal_ToOpponent += Mathf.RoundToInt (poison);
			}
			else
			{
				PoisonDMG_ToOpponent += Mathf.RoundToInt (poison);
			}
			EffectToValue[skill.UqId + skill.IsPrimary] = poison;	
		}


		/// <summary>
		/// The same rounded amount is counted both as damage to the opponent and as healing to
		/// self.
		/// </summary>
		public void DrainToOpponent(ISkill skill, float drain)
		{
			DrainValue += Mathf.RoundToInt (drain);
			DrainHeal_ToSelf  += Mathf.RoundToInt (drain);
            EffectToValue [skill.UqId + skill.IsPrimary] = drain;	
		}

		/// <summary>
		/// Moves the drain heal collected so far into poison on an undead turn, so it is called
		/// after the drains are added.
		/// </summary>
		public void UpdateDrainHealToPoison()
		{
			if(IsUndeadTurn)
			{
				DrainHealToPoison_ToSelf = DrainHeal_ToSelf;
				DrainHeal_ToSelf = 0;
			}
		}
	

		/// <summary>
		/// HL_A heals set ExHeal, replacing any earlier value. An undead opponent takes the heal as
		/// damage. Otherwise the heal reduces skill damage: a heal of 20 against SkillDMG 50 leaves
		/// 30.
		/// </summary>
		public void HealToOpponent(ISkill skill, float heal)
		{
			if(SkillUtils.SkillVerification(skill, Common.SkillVerificationType.HL_A))
			{
				ExHeal_ToOpponent = Mathf.RoundToInt (heal);
			}
			else if(IsUndeadOpponent)
			{
				SkillDMG_ToOpponent += Mathf.RoundToInt (heal);
			}
			else
			{
				SkillDMG_ToOpponent -= Mathf.RoundToInt (heal);
			}

			EffectToValue[skill.UqId + skill.IsPrimary] = heal;	
		}

        /// <summary>
        /// HLAの保護で相手の全般回復を保護したらExHealの値を0にする
        /// </summary>
        public void AvoidExHeal()
        {
        	// Lowers skill damage by the ExHeal amount and clears ExHeal, so the Opponent HP
        	// properties no longer add it.
        	SkillDMG_ToOpponent -= ExHeal_ToOpponent;
        	ExHeal_ToOpponent = 0;
        }

        /// <param name="skill">Skill.</param>
        /// <param name="type">Type.</param>
        public void AddProtectionToOpponent(ISkill skill,Common.ProtectionType type)
        {
            // Stays 1 when the skill's Method does not match the type. In that case an error is
            // logged, the stored multipliers are left untouched, and 1 is recorded.
            float value = 1f;
            switch (type) {
                case Common.ProtectionType.BOTH:
                    var bt = skill.Method as ByTotalDamaged;
                    if (bt == null) {
                        UnityEngine.Debug.LogError ("ProtectionType is BOTH but the method isn't ByTotalDamaged");
                    } else {
                        value = Mathf.Clamp01 (bt.Value ());
                        _ProtectionValue_Both *= value;
                    }
                    break;
                case Common.ProtectionType.SKILL:
                    var bs = skill.Method as BySkillDamaged;
                    if (bs == null) {
                        UnityEngine.Debug.LogError ("ProtectionType is SKILL but the method isn't BySkillDamaged");
                    } else {
                        value = Mathf.Clamp01 (bs.Value ());
                        _ProtectionValue_Skill *= value;
                    }
                    break;
                case Common.ProtectionType.ATK:
                    var bp = skill.Method as ByPhysicalDamaged;
                    if (bp == null) {
                        UnityEngine.Debug.LogError ("ProtectionType is ATK but the method isn't ByPhysicalDamaged");
                    } else {
                        value = Mathf.Clamp01 (bp.Value ());
                        _ProtectionValue_Physical *= value;
                    }
                    break;

            }

			EffectToValue[skill.UqId + skill.IsPrimary] = value;
        }

        /// <summary>
        /// Sets the hp expand.
        /// </summary>
        /// <param name="increaseHp">Increase hp.</param>
        public void SetHpExpand(ISkill skill,float increaseHp)
        {
			
	        // Records the new total HP after expansion, not the increase itself.
	        Self_ExpandHpList.Add(Mathf.RoundToInt(increaseHp));
	        EffectToValue[skill.UqId + skill.IsPrimary] = Self_TotalHP;	

        }
        

        /// <summary>
        /// 強化値セット
        /// </summary>
        /// <param name="value">Value.</param>
		public void SetEnhance(ISkill skill, float value)
		{
			// Values are kept per skill in EnhanceValues and read back through GetEnhanceTotal.
			EnhanceValues.Add (skill, value);
		}


		public void AddBonusByCharaBuffCell()
		{
			// Cell bonuses multiply, so repeated calls compound within Cell_Bonus and therefore
			// within ATK_Bonus.
			Cell_Bonus *= Models.Battle.CHARA_BUFF_CELL_BONUS;
		}
		
		public void AddBonusByTribeCell()
		{
			Cell_Bonus *= Models.Battle.TRIBE_CELL_BONUS;
		}

		public void AddHealByCellBonus()
		{
			// 10% of the pre-attack maximum, assigned rather than added: a maximum of 250 gives
			// 25. On an undead turn, it becomes damage to self.
			var heal = Mathf.RoundToInt(Self_TotalHP_BeforeATK * 0.1f);
			if(IsUndeadTurn)
			{
				Cell_HealToPoison = heal;
			}
			else
			{
				Cell_Heal = heal;
			}
		}

		public void AddDMGByCellDMG_A()
		{
			// 10% of the current derived HP, with at least 1: Self_CurrentHP 3 rounds 0.3 to 0,
			// and the clamp makes it 1.
			Cell_DMG = Mathf.Clamp (Mathf.RoundToInt(Self_CurrentHP * 0.1f), 1, int.MaxValue);
		}

		public void AddDMGByCellDMG_B()
		{
			// Same rule as above, but based on the expanded maximum HP.
			Cell_DMG = Mathf.Clamp (Mathf.RoundToInt(Self_TotalHP * 0.1f), 1, int.MaxValue);
		}

		public void ResetUndeadRegion()
		{
			UndeadRegion = Common.Region.UNKNOWN;
		}

		public void SetUndeadRegion(ISkill skill,Common.SkillTarget skillTarget)
		{
			// ORs in the region derived from the skill's region and target, so several undead
			// sources accumulate until ResetUndeadRegion.
			UndeadRegion |= BattleUtils.GetUndeadRegion (skill.Region, skillTarget);
		}

		public float GetEnhanceTotal(ISkill skill)
		{
			return EnhanceValues.GetEnhanceTotal (skill);
		}

		public void UpdateBackStageBuffInfo()
		{
			// Needs Deck_self. Each backstage card's entry is overwritten with the current
			// BuffRegistry total, so stale values for cards still present are replaced.
			Deck_self.BackStage.AllEntries.ForEach (c => {
				if(!BackStageBuffTotal.ContainsKey(c.UqId))
				{
					BackStageBuffTotal.Add(c.UqId, 1f);
				}
				BackStageBuffTotal[c.UqId] = BuffRegistry.GetBuffTotal(c.UqId);
			});
		}

		public float GetBackStageBuffTotal(string uqid)
		{
			return !BackStageBuffTotal.ContainsKey(uqid) ? 1f : BackStageBuffTotal[uqid];
		}

		public void UpdateEnhancedATKInBackStage()
		{
			// Uses only the keep-skill buff on the base ATK, without the flip and cell bonuses,
			// and is left unrounded.
			EnhancedATKInBackStage = ATK_Init * KeepBuff_Bonus;
		}
		#endregion
		
		
		

		
        #region Log
        /// <summary>
        /// Battle、Modelのログから切り離した、Turnログ
        /// </summary>
        /// <value>The log.</value>
		public string Log { get { return Path + "\n------------------------------------------\n" + (_log.Count > 0 ? string.Join("\n", _log.ToArray()) : string.Empty) + "\n------------------------------------------\n" + this.ToString(); } }
        
        /// <summary>
        /// ログの文字を格納する
        /// </summary>
        /// <param name="log">Log.</param>
        public void SetLog(string log)
        {
            // Entries keep insertion order for the Log output.
            _log.Add(log);
        }
        
        #endregion

		#region KPI

        /// <summary>
        /// ＫＰＩ用のログを追加する
        /// </summary>
		public void AddKPILog(ISkill skill, float damage)
		{
			// Does nothing without a BattleKPI. Damage is reported against an empty card id when
			// there is no card.
			if (BattleKPI == null) {
				return;
			}
			var card_uqid = Card == null ? string.Empty : Card.UqId;
			BattleKPI.AddSkillDamage (card_uqid, skill, damage);
		}
		#endregion

		public void FixPenetrateFlag ()
		{
			// Captures the live result before setting the flag; nothing in this class clears it,
			// so later registry changes no longer affect protection or counters.
			fixedPenetrating = IsPenetrating;
			penetrateFixingFlag = true;
		}
	}
}
