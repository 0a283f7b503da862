/*
 * Holds one card's data in a model whose properties are mostly set only through its constructors.
 * Those constructors read a SimpleJSON node via Parse, take Newtonsoft's JSON constructor
 * parameters, copy another instance, or take a few identity fields. Changes are made on a copy:
 * Clone and CloneWithNewUqid go through the copy constructor, which clones both skills, and
 * CopyAsMutableCardModel hands this instance to MutableCardModel. ATK is kept XORed with a random
 * mask, and the atlas index accepts only its first non-negative value. Read-only helpers derive
 * rarity groups, skill details with empty defaults, and counts of evolution cards released at a
 * given time.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// Producible & unchangeable CardModel.
	/// If you want to change some items of CardModel, Clone it then change it.
	/// This is designed to prevent data modification unintentionally.
	/// </summary>
	public class ImmutableCardModel : ICard
	{
		// ここのItemは変更されない

		/// <summary>カードのID</summary>
		public string Id { get; protected set; }
		/// <summary>カードが発行するuniqueのID。デッキ内のカードの判別に用いる。</summary>
		public string UqId { get; protected set; }
		/// <summary>キャラクター名（日本語表記）</summary>
		public string Name_JP { get; protected set; }
		/// <summary>カードの属性</summary>
		public Tribe Tribe { get; protected set; }
		/// <summary>
		/// This masked value and its mask are what Newtonsoft writes for attack, since the ATK
		/// property itself is marked JsonIgnore.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private int _atk;
		[Newtonsoft.Json.JsonProperty]
		private int _atkMask;
		/// <summary>カードのATK（攻撃力）</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int ATK
		{
			// XOR with the same mask undoes itself: a value of 100 with mask 7 is stored as 99,
			// and 99 ^ 7 gives back 100.
			get{ return this._atk ^ this._atkMask; }
			protected set
			{
				// Every assignment, including those in each constructor, draws a new mask, so two
				// cards with equal ATK usually store different pairs; Equals compares through ATK,
				// so the stored pairs never need to match.
				this._atkMask = this.ran.Next();
				this._atk = value ^ this._atkMask;
			}
		}
		
		/// <summary>
		/// Field initializers run before any constructor body, so ran already exists when a
		/// constructor assigns ATK.
		/// </summary>
		System.Random ran = new System.Random();
		/// <summary>カードのHP（体力）</summary>
		public int HP { get; protected set; }
		/// <summary>カードのレベル</summary>
		public int Level { get; protected set; }
		/// <summary>カードの最大レベル（上限レベル）</summary>
		public int MaxLevel { get; protected set; }
		/// <summary>カードのレアリティ</summary>
		public Rarity Rarity { get; protected set; }
		/// <summary>カードがリーダーならtrue</summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsLeader { get; set; }
		/// <summary>キャラクターボイスの種類</summary>
		public string CharacterVoice { get; protected set; }
		/// <summary>声優の名前</summary>
		[System.ComponentModel.DefaultValue("")]
		public string VoiceActor { get; protected set; }
		/// <summary>フルボイスならtrue</summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool HasRichVoice { get; protected set; }
		/// <summary>初めて入手したカードならtrue</summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsFirstGet { get; protected set; }
		/// <summary>カードがヘルパーならtrue</summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool IsHelper { get; set; }
		/// <summary>
		/// The atlas index that IsSummoned compares against.
		/// </summary>
		static readonly int SummonedAtlasIndex = 99;
		/// <summary>
		/// ATLAS index
		/// </summary>
		public int AtlasIndex
		{
			get { return this._atlasIndex; }
			// Only the first non-negative value sticks: starting from -1, setting 3 and then 5
			// leaves 3. A negative value is stored but keeps the index open, so a later
			// non-negative value still applies.
			set
			{
				// 確保済なら変更無視
				if (-1 < this._atlasIndex)
				{
					return;
				}
				this._atlasIndex = value;
			}
		}
		/// <summary>カード種類</summary>
		public int CardType { get; protected set; }
		/// <summary>カードのコスト</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int Cost { get; protected set; }
		/// <summary>カードのルートの原版がもっているID</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string RootCardId { get; protected set; }
		/// <summary>カードのフラグ</summary>
		[Newtonsoft.Json.JsonIgnore]
		public CardFlag Flag { get; protected set; }
		/// <summary>獲得している特殊経験値</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long SpecialEXP { get; protected set; }
		/// <summary>獲得済み経験値</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long EXP { get; protected set; }
		/// <summary>現在レベルの経験値進捗</summary>
		[Newtonsoft.Json.JsonIgnore]
		public float EXPProgress { get; protected set; }
		/// <summary>獲得時刻</summary>
		[Newtonsoft.Json.JsonIgnore]
		public double GetTime { get; protected set; }
		/// <summary>現在使われているかどうか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsBusy { get; protected set; }
		/// <summary>売値 ゴールド</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long SalePrice { get; protected set; }
		/// <summary>売値 リバースコイン</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long SaleReverseCoin { get; protected set; }
		/// <summary>進化先カード情報</summary>
		[Newtonsoft.Json.JsonIgnore]
		public ImmutableEvolutionTypeModel[] EvolutionCards { get; protected set; }
		/// <summary>現在加算されているEXP</summary>
		[Newtonsoft.Json.JsonIgnore]
		public float BaseEXP { get; protected set; }
		/// <summary>係数 パワーアップ金額を求めるのに使う</summary>
		[Newtonsoft.Json.JsonIgnore]
		public float CoefficientNeedPowerUpGold { get; protected set; }
		/// <summary>次のレベルアップまで必要なEXP</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long NextLevelEXP { get; protected set; }
		/// <summary>今のレベル帯の到達EXP</summary>
		[Newtonsoft.Json.JsonIgnore]
		public long CurrentLevelEXP { get; protected set; }
		/// <summary>カードの原版No.</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int ReferenceNo { get; protected set; }
		/// <summary>条件を満たせば可能な進化のタイプ</summary>
		[Newtonsoft.Json.JsonIgnore]
		public EvolutionType CanEvolutionType { get; protected set; }
		/// <summary>デッキ枚数の上限数</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int DeckLimitCount { get; protected set; }
		/// <summary>スキル保持用（スキル１）</summary>
		[Newtonsoft.Json.JsonProperty]
		public ISkillDef Skill_Primary { get; protected set; }
		/// <summary>スキル保持用（スキル２）</summary>
		public ISkillDef Skill_Secondary { get; set; }
		/// <summary>コンストラクタ</summary>
		public ImmutableCardModel(JSONNode json)
		{
			Parse(json);
		}
		/// <summary>コピーコンストラクタ</summary>
		public ImmutableCardModel(ImmutableCardModel other)
		{
			// Copies each property one by one; a property not listed here keeps its default in the
			// results of Clone and CloneWithNewUqid.
			Id = other.Id;
			RootCardId = other.RootCardId;
			UqId = other.UqId;
			Name_JP = other.Name_JP;
			Tribe = other.Tribe;
			Cost = other.Cost;
			// Goes through the ATK setter, so the copy holds the same value under a new mask.
			ATK = other.ATK;
			HP = other.HP;
			Level = other.Level;
			SpecialEXP = other.SpecialEXP;
			Flag = other.Flag;
			EXP = other.EXP;
			IsLeader = other.IsLeader;
			IsHelper = other.IsHelper;
			EXPProgress = other.EXPProgress;
			NextLevelEXP = other.NextLevelEXP;
			CurrentLevelEXP = other.CurrentLevelEXP;
			GetTime = other.GetTime;
			IsBusy = other.IsBusy;
			SalePrice = other.SalePrice;
			SaleReverseCoin = other.SaleReverseCoin;
			// The array is shared by reference, which is also how Equals compares it.
			EvolutionCards = other.EvolutionCards;
			BaseEXP = other.BaseEXP;
			CoefficientNeedPowerUpGold = other.CoefficientNeedPowerUpGold;
			Rarity = other.Rarity;
			CardType = other.CardType;
            ReferenceNo = other.ReferenceNo;
			IsFirstGet = other.IsFirstGet;
			CanEvolutionType = other.CanEvolutionType;
			MaxLevel = other.MaxLevel;
			DeckLimitCount = other.DeckLimitCount;
			CharacterVoice = other.CharacterVoice;
			VoiceActor = other.VoiceActor;
			HasRichVoice = other.HasRichVoice;
			// If the source still has -1, the copy stays unassigned and can take an index later;
			// otherwise the copy is locked to the same index.
			AtlasIndex = other.AtlasIndex;
			EvolutionState = other.EvolutionState;
			HPPlus = other.HPPlus;
			AttackPlus = other.AttackPlus;
		    MaxHP = other.MaxHP;
		    MaxHPPlus = other.MaxHPPlus;
		    MaxAttack = other.MaxAttack;
		    MaxAttackPlus = other.MaxAttackPlus;

			// Skills are cloned rather than shared, so later changes on the copy, such as
			// Override_UqId in CloneWithNewUqid, act on the objects returned by Clone; a null
			// skill stays null.
			if (other.Skill_Primary != null)
			{
				this.Skill_Primary = other.Skill_Primary.Clone();
			}

			if (other.Skill_Secondary != null)
			{
				this.Skill_Secondary = other.Skill_Secondary.Clone();
			}
		}

		/// <summary>
		/// Leaves every property at its default: null strings and skills, zero numbers, AtlasIndex
		/// -1, and ATK 0 because both the stored value and the mask are 0.
		/// </summary>
		public ImmutableCardModel()
		{
		}
		
		/// <summary>コンストラクタ</summary>
		public ImmutableCardModel(string id, string uqid,  Tribe tribe, ISkillDef skill_primary, ISkillDef skill_secondary)
		{
			// Sets only identity, tribe and skills; ATK reads 0, and every other property stays at
			// its default.
			Id = id;
			UqId = uqid;
			Tribe = tribe;
			Skill_Primary = skill_primary;
			Skill_Secondary = skill_secondary;
		}

		/// <summary>Json コンストラクター</summary>
		[Newtonsoft.Json.JsonConstructor]
		public ImmutableCardModel(
			string id,
			string uqid,
			string name_jp,
			Tribe tribe,
		   int atk,
		   int hp,
			int level,
			int cost,
			Rarity rarity,
			CardFlag flag,
			bool isLeader,
			bool isHelper,
			long specialExp,
			double gettime,
			int exp,
			float expprogress,
			long currentLevelEXP,
			long nextLevelEXP,
			bool isBusy,
			long salePrice,
			long saleReverseCoin,
			ImmutableSkillModel skill_primary,
			ImmutableSkillModel skill_secondary,
			ImmutableEvolutionTypeModel[] evolutionCards,
			long baseEXP,
			float coefficientNeedPowerUpGold,
			int maxLevel,
			int cardType,
			bool isFirstGet,
			EvolutionType canEvolutionType,
			string characterVoice,
			bool hasRichVoice,
			int atlasIndex,
			EvolutionType evolutionState,
			int hpPlus,
			int attackPlus,
			int maxHP,
			int maxHPPlus,
			int maxAttack,
			int maxAttackPlus)
		{
			// Newtonsoft matches these parameters to JSON keys by name. RootCardId, ReferenceNo,
			// DeckLimitCount and VoiceActor have no parameter, so they keep their defaults here.
			Id = id;
			UqId = uqid;
			Name_JP = name_jp;
			Tribe = tribe;
			Rarity = rarity;
			Flag = flag;
			IsLeader = isLeader;
			IsHelper = isHelper;
			Cost = cost;
			Level = level;
			ATK = atk;
			HP = hp;
			SpecialEXP = specialExp;
			GetTime = gettime;
			// exp arrives as an int and widens to the long EXP; baseEXP below goes from long to
			// the float BaseEXP.
			EXP = exp;
			EXPProgress = expprogress;
			CurrentLevelEXP = currentLevelEXP;
			NextLevelEXP = nextLevelEXP;
			IsBusy = isBusy;
			SalePrice = salePrice;
			SaleReverseCoin = saleReverseCoin;
			Skill_Primary = skill_primary;
			Skill_Secondary = skill_secondary;
			EvolutionCards = evolutionCards;
			BaseEXP = baseEXP;
			CoefficientNeedPowerUpGold = coefficientNeedPowerUpGold;
			MaxLevel = maxLevel;
			CardType = cardType;
			IsFirstGet = isFirstGet;
			CanEvolutionType = canEvolutionType;
			CharacterVoice = characterVoice;
			HasRichVoice = hasRichVoice;
			// Goes through the AtlasIndex setter; since _atlasIndex starts at -1, any non-negative
			// atlasIndex is stored.
			AtlasIndex = atlasIndex;
			EvolutionState = evolutionState;
			HPPlus = hpPlus;
			AttackPlus = attackPlus;

			MaxHP = maxHP;
			MaxHPPlus = maxHPPlus;
			MaxAttack = maxAttack;
			MaxAttackPlus = maxAttackPlus;
		}

		/// <summary>Jsonから生成する</summary>
		public static ImmutableCardModel InitializeWithJSON(JSONNode json)
		{
			// A thin factory over the JSON-node constructor; any exception thrown by Parse reaches
			// the caller.
			return new ImmutableCardModel(json);
		}

		/// <summary>カードの最大レベルまでレベルアップしているか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsMaxLevel
		{
			// MaxLevel is 0 when max_level is absent from the JSON, so such a card counts as max
			// level at any level of 0 or more.
			get { return this.Level >= this.MaxLevel; }
		}

		/// <summary>NEWカードであるか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsNew
		{
			get { return this.Flag == CardFlag.NEW; }
		}

		/// <summary>保護されたカードであるか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsProtect
		{
			get { return this.Flag == CardFlag.PROTECTED; }
		}

		/// <summary>召喚カードであるかどうか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool IsSummoned { get { return this._atlasIndex == SummonedAtlasIndex; } }

		/// <summary>カードの進化状態</summary>
		[Newtonsoft.Json.JsonIgnore]
		public EvolutionType EvolutionState { get; protected set; }
		/// <summary>スキル_1のレベル</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int SkillLevel_Primary
		{
			// Each skill accessor falls back to 0 or an empty string only when the skill is null.
			// Cards built by Parse hold NullSkillDef.Instance instead, so on those cards
			// SkillID_Primary reads NullSkillDef.
			get { return (this.Skill_Primary == null) ? 0 : this.Skill_Primary.Level; }
		}

		/// <summary>スキル_1の最大レベル</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int MaxSkillLevel_Primary
		{
			get { return (this.Skill_Primary == null) ? 0 : this.Skill_Primary.MaxLevel; }
		}

		/// <summary>スキル_1のIDを返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string SkillID_Primary
		{
			get { return (this.Skill_Primary == null) ? string.Empty : this.Skill_Primary.Id; }
		}
		
		/// <summary>スキル_1のUqIdを返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string SKillUqId_Primary
		{
			get { return (this.Skill_Primary == null) ? string.Empty : this.Skill_Primary.UqId; }
		}

		/// <summary>スキル_1の名前を返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string SkillName_Primary
		{
			get { return (this.Skill_Primary == null) ? string.Empty : this.Skill_Primary.Name; }
		}

		/// <summary>スキル_1のスキルタイプを返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public SkillType SkillType_Primary
		{
			// A null skill maps to SkillType value 0; otherwise the skill's Type is cast to
			// SkillType.
			get { return (SkillType)((this.Skill_Primary == null) ? 0 : this.Skill_Primary.Type); }
		}

		/// <summary>スキル_2のレベル</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int SkillLevel_Secondary
		{
			get { return (this.Skill_Secondary == null) ? 0 : this.Skill_Secondary.Level; }
		}

		/// <summary>スキル_2の最大レベル</summary>
		[Newtonsoft.Json.JsonIgnore]
		public int MaxSkillLevel_Secondary
		{
			get { return (this.Skill_Secondary == null) ? 0 : this.Skill_Secondary.MaxLevel; }
		}

		/// <summary>スキル_2のIDを返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string SkillID_Secondary
		{
			get { return (this.Skill_Secondary == null) ? string.Empty : this.Skill_Secondary.Id; }
		}

		/// <summary>スキル_2の名前を返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public string SkillName_Secondary
		{
			get { return (this.Skill_Secondary == null) ? string.Empty : this.Skill_Secondary.Name; }
		}

		/// <summary>スキル_2のスキルタイプを返却する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public SkillType SkillType_Secondary
		{
			get { return (SkillType)((this.Skill_Secondary == null) ? 0 : this.Skill_Secondary.Type); }
		}

		/// <summary>カードのレアリティタイプを取得する</summary>
		[Newtonsoft.Json.JsonIgnore]
		public RarityType RarityType
		{
			get
			{
				// UNKNOWN is returned only for rarities not listed below, after an error is
				// logged.
				var ret = RarityType.UNKNOWN;

				switch (this.Rarity)
				{
					case Rarity.RATE_6:
					case Rarity.RATE_7:
					case Rarity.RATE_8:
						ret = RarityType.A;
						break;

					case Rarity.RATE_9:
						ret = RarityType.S;
						break;

					case Rarity.RATE_6_1:
					case Rarity.RATE_7_1:
					case Rarity.RATE_8_1:
						ret = RarityType.A_plus;
						break;

					case Rarity.RATE_9_1:
						ret = RarityType.S_plus;
						break;

					case Rarity.RATE_1:
					case Rarity.RATE_2:
					case Rarity.RATE_3:
						ret = RarityType.C;
						break;

					case Rarity.RATE_4:
					case Rarity.RATE_5:
						ret = RarityType.B;
						break;

					// RATE_10 falls in the same S group as RATE_9, while the _1 variants of rates
					// 6 to 9 form the plus groups.
					case Rarity.RATE_10:
						ret = RarityType.S;
						break;

					default:
						UnityEngine.Debug.LogError(string.Format("Rarity is invalid.\nRarity: {0}", this.Rarity));
						break;
				}

				return ret;
			}
		}
		
		/// <summary>存在する進化カードの数を取得する</summary>
		/// <param name="now">現在日時</param>
		public int GetEvolutionCardsCount(double now)
		{
			// A card parsed without evolution_card data has a null array and counts 0.
			if (this.EvolutionCards == null)
			{
				return 0;
			}
			
			var count = 0;

			for (int i = 0, imax = this.EvolutionCards.Length; i < imax; i++)
			{
				// Counts only entries that WasReleased reports as released at now; three entries
				// with one released give 1.
				if (this.EvolutionCards[i].WasReleased(now))
				{
					count++;
				}
			}
			
			return count;
		}

		/// <summary>進化カードの存在を取得する</summary>
		/// <param name="now">現在日時</param>
		public bool ExistEvolutionCard(double now)
		{
			return this.GetEvolutionCardsCount(now) > 0;
		}

		/// <summary>特殊な条件を含む、指定した進化カードの存在を取得する</summary>
		/// <param name="now">現在日時</param>
		/// <param name="checkType">存在を調べる進化カードの種類</param>
		public bool ExistEvolutionCardByType(double now, EvolutionType checkType)
		{
			if (this.EvolutionCards == null)
			{
				return false;
			}

			for (int index = 0, max = this.EvolutionCards.Length; index < max; index++)
			{
				// Unreleased entries are skipped before the type test, so an unreleased evolution
				// of checkType still yields false.
				if (this.EvolutionCards[index].WasReleased(now) == false)
				{
					continue;
				}

				// Returns on the first released match, so order and duplicates in the array do not
				// change the result.
				if (this.EvolutionCards[index].EvoType == checkType)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>カードIDが存在するか</summary>
		[Newtonsoft.Json.JsonIgnore]
		public bool HasId
		{
			get
			{
				// Both a null and an empty Id count as having no id.
				return string.IsNullOrEmpty(Id) == false;
			}
		}
		
		/// <summary>
		/// Skill parts come from the skill accessors, so a parsed card without a skill prints
		/// NullSkillDef as that skill's id; the leader marker is last here, but ToDebugString puts
		/// it before the atlas index.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1} lv:{2} {3} skill:{4}<{5}> combo:{6}<{7}> atlas:{8} {9}",
				this.UqId,
				this.Name_JP,
				this.Level,
				this.Tribe,
				this.SkillName_Primary,
				this.SkillID_Primary,
				this.SkillName_Secondary,
				this.SkillID_Secondary,
				this.AtlasIndex,
				(IsLeader == true)? "<<leader>>": string.Empty
			);
		}
		
		public string ToDebugString()
		{
			return string.Format("{0}/{1} {2} 【{3}】【{4}】 {5} atlas:{6}",
				this.Id,
				this.UqId,
				this.Name_JP,
				this.SkillName_Primary,
				this.SkillName_Secondary,
				(IsLeader == true)? "<<leader>>": string.Empty,
				this.AtlasIndex
			);
		}
    
		/// <summary>現在のインスタンスをコピーしたMutableCardModelインスタンスを作成し、取得する。</summary>
		/// <returns>MutableCardModelインスタンス</returns>
		public MutableCardModel CopyAsMutableCardModel()
		{
			// Hands this instance to MutableCardModel's constructor; this object is not changed
			// here.
			return new MutableCardModel(this);
		}

		/// <summary>現在のインスタンスをコピーし、UqIDを上書きしたImmutableCardModelインスタンスを取得する</summary>
		/// <returns>CardModelインスタンス</returns>
		public ICard CloneWithNewUqid(string newUqID)
		{
			var ret = new ImmutableCardModel(this);
			// UqId is overwritten only on the copy, so the copy's hash and equality differ from
			// the source's.
			ret.UqId = newUqID;
			// Because NullSkillDef.Clone returns the shared instance and its Override_UqId does
			// nothing, a missing skill keeps the UqId NullSkillDef.
			if (ret.Skill_Primary != null) ret.Skill_Primary.Override_UqId(newUqID);
			if (ret.Skill_Secondary != null) ret.Skill_Secondary.Override_UqId(newUqID);
			return ret;
		}

		/// <summary>UqIdのみを持つJSONを返す</summary>
		/// <returns>JSONClass</returns>
		public JSONClass ToJSON_simple()
		{
			// Only the unique id is written, under the key uid, which is not the card_uqid key
			// that Parse reads.
			var json = new JSONClass();
			json["uid"] = this.UqId;
			return json;
		}

		/// <summary>複製を取得する</summary>
		public ICard Clone()
		{
			// Builds the result through the copy constructor, so skills are cloned and ATK is
			// re-masked.
			return new ImmutableCardModel(this);
		}

		public override int GetHashCode()
		{
			// Hashing UqId alone agrees with Equals, because cards that are equal always share
			// UqId; a null UqId makes this throw.
			return this.UqId.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			
			var cardModel = obj as ImmutableCardModel;
			
			if (cardModel == null)
			{
				return false;
			}
			
			// Compares almost every property, with the floats and the double GetTime checked
			// through ReversidUtils helpers instead of ==. VoiceActor, RootCardId and
			// DeckLimitCount are not compared. For skills, a null skill on the other card requires
			// this card's skill to be null too; otherwise the other skill's Equals decides.
			return (
				cardModel.Id == this.Id &&
				cardModel.UqId == this.UqId &&
				cardModel.Name_JP == this.Name_JP &&
				cardModel.Tribe == this.Tribe &&
				cardModel.Rarity == this.Rarity &&
				cardModel.Flag == this.Flag &&
				cardModel.IsLeader == this.IsLeader &&
				cardModel.IsHelper == this.IsHelper &&
				cardModel.Cost == this.Cost &&
				cardModel.Level == this.Level &&
				cardModel.ATK == this.ATK &&
				cardModel.HP == this.HP &&
				cardModel.SpecialEXP == this.SpecialEXP &&
				ReversidUtils.IsEqualsDouble(cardModel.GetTime, this.GetTime) &&
				cardModel.EXP == this.EXP &&
				ReversidUtils.IsEqualsFloat(cardModel.EXPProgress, this.EXPProgress) &&
				cardModel.CurrentLevelEXP == this.CurrentLevelEXP &&
				cardModel.NextLevelEXP == this.NextLevelEXP &&
				cardModel.IsBusy == this.IsBusy &&
				cardModel.SalePrice == this.SalePrice &&
				cardModel.SaleReverseCoin == this.SaleReverseCoin &&
				((cardModel.Skill_Primary == null) ? cardModel.Skill_Primary == this.Skill_Primary : cardModel.Skill_Primary.Equals(this.Skill_Primary)) &&
				((cardModel.Skill_Secondary == null) ? cardModel.Skill_Secondary == this.Skill_Secondary : cardModel.Skill_Secondary.Equals(this.Skill_Secondary)) &&
				cardModel.EvolutionCards == this.EvolutionCards &&
				ReversidUtils.IsEqualsFloat(cardModel.BaseEXP, this.BaseEXP) &&
				ReversidUtils.IsEqualsFloat(cardModel.CoefficientNeedPowerUpGold, this.CoefficientNeedPowerUpGold) &&
				cardModel.MaxLevel == this.MaxLevel &&
				cardModel.CardType == this.CardType &&
				cardModel.ReferenceNo == this.ReferenceNo &&
				cardModel.IsFirstGet == this.IsFirstGet &&
				cardModel.CanEvolutionType == this.CanEvolutionType &&
				cardModel.CharacterVoice == this.CharacterVoice &&
				cardModel.HasRichVoice == this.HasRichVoice &&
				cardModel.AtlasIndex == this.AtlasIndex &&
				cardModel.EvolutionState == this.EvolutionState &&
				cardModel.HPPlus == this.HPPlus &&
				cardModel.AttackPlus == this.AttackPlus &&
                cardModel.MaxHP == this.MaxHP &&
                cardModel.MaxHPPlus == this.MaxHPPlus &&
                cardModel.MaxAttack == this.MaxAttack &&
                cardModel.MaxAttackPlus == this.MaxAttackPlus
			);
		}

		/// <summary>テストに必要な項目に絞って同等判定する Equalsだと似て非なるコピーカードが作れない</summary>
		public bool Equals_ForTest(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			
			var cardModel = obj as ImmutableCardModel;
			
			if (cardModel == null)
			{
				return false;
			}
			
			// Ignores flag, cost, helper, experience, time, busy, sale, evolution and plus or max
			// stat fields, so a copy that differs only in those still matches.
			return (
				cardModel.Id == this.Id &&
				cardModel.UqId == this.UqId &&
				cardModel.Name_JP == this.Name_JP &&
				cardModel.Tribe == this.Tribe &&
				cardModel.Rarity == this.Rarity &&
				cardModel.IsLeader == this.IsLeader &&
				cardModel.Level == this.Level &&
				cardModel.ATK == this.ATK &&
				cardModel.HP == this.HP &&
				((cardModel.Skill_Primary == null) ? cardModel.Skill_Primary == this.Skill_Primary : cardModel.Skill_Primary.Equals(this.Skill_Primary)) &&
				((cardModel.Skill_Secondary == null) ? cardModel.Skill_Secondary == this.Skill_Secondary : cardModel.Skill_Secondary.Equals(this.Skill_Secondary)) &&
				cardModel.MaxLevel == this.MaxLevel &&
				cardModel.IsFirstGet == this.IsFirstGet &&
				cardModel.CharacterVoice == this.CharacterVoice &&
				cardModel.HasRichVoice == this.HasRichVoice &&
				cardModel.AtlasIndex == this.AtlasIndex &&
				cardModel.CardType == this.CardType
			);
		}
		#region private

		/// <summary>
		/// Starts at -1, meaning unassigned; the AtlasIndex setter depends on this value, and field
		/// initializers run before every constructor.
		/// </summary>
		private int _atlasIndex = -1;

		#endregion

		/// <summary>json解析</summary>
		private void Parse(JSONNode json)
		{
			// Keys read without a presence check are card_id, card_uqid, card_name, element,
			// rarity, flag, type, card_reference_no, is_first_get, cv_type, cv_rich,
			// evolution_state and can_evolution_type; every other key falls back to a default when
			// absent.
			Id = json["card_id"].Value;
			// RootCardId is left null rather than empty when the key is missing.
			RootCardId = (json["root_card_id"] != null) ? json["root_card_id"].Value : null;
			UqId = json["card_uqid"].Value;
			Name_JP = json["card_name"].Value;
			Tribe = (Tribe)json["element"].AsInt;
			Rarity = CommonDefinition.GetRarityByText(json["rarity"].Value);
			Flag = CommonDefinition.GetCardFlagByString(json["flag"].Value);
			Cost = (json["cost"] != null) ? json["cost"].AsInt : 0;
			Level = (json["level"] != null) ? json["level"].AsInt : 0;
			// Goes through the ATK setter, so the parsed value is stored masked.
			ATK = (json["attack"] != null) ? json["attack"].AsInt : 0;
			HP = (json["hp"] != null) ? json["hp"].AsInt : 0;
			// long.Parse and float.Parse throw on a present but non-numeric value; only a missing
			// key falls back to "0". float.Parse uses the invariant culture.
			SpecialEXP = long.Parse((json["special_exp"] != null) ? json["special_exp"].Value : "0");
			GetTime = (json["get_time"] != null) ? json["get_time"].AsDouble : 0;
			EXP = (json["exp"] != null) ? json["exp"].AsInt : 0;
			EXPProgress = float.Parse((json["exp_progress"] != null) ? json["exp_progress"].Value : "0", System.Globalization.CultureInfo.InvariantCulture);
			CurrentLevelEXP = long.Parse((json["curr_level_exp"] != null) ? json["curr_level_exp"].Value : "0");
			NextLevelEXP = long.Parse((json["next_level_exp"] != null) ? json["next_level_exp"].Value : "0");
			IsBusy = (json["is_busy"] != null) ? json["is_busy"].AsBool : false;
			SalePrice = long.Parse((json["sale_price"] != null) ? json["sale_price"].Value : "0");
			SaleReverseCoin = long.Parse((json["sale_reverse_coin"] != null) ? json["sale_reverse_coin"].Value : "0");
			// Runs after UqId is set, since each skill is built with this card's UqId.
			this.ParseSkills(json);

			// A missing evolution_card leaves the array null, which the evolution count methods
			// treat as no entries.
			EvolutionCards = (json["evolution_card"] != null) ? ImmutableEvolutionTypeModel.Create(json["evolution_card"].AsArray) : null;
			// Parsed as a long, then stored in the float BaseEXP.
			BaseEXP = long.Parse((json["base_exp"] != null) ? json["base_exp"].Value : "0");
			// Defaults to 1 rather than 0 when absent, unlike the other numeric fields.
			CoefficientNeedPowerUpGold = (json["coefficient_need_power_up_gold"] != null) ? json["coefficient_need_power_up_gold"].AsFloat : 1;
			MaxLevel = (json["max_level"] != null) ? json["max_level"].AsInt : 0;
			DeckLimitCount = (json["deck_limit_count"] != null) ? json["deck_limit_count"].AsInt : 0;
			CardType = json["type"].AsInt;
			ReferenceNo = json["card_reference_no"].AsInt;
			IsFirstGet = json["is_first_get"].AsBool;
			CharacterVoice = json["cv_type"].Value;
			HasRichVoice = json["cv_rich"].AsBool;
			// VoiceActor is assigned only when the key exists; otherwise it stays null, because
			// the DefaultValue attribute assigns nothing.
			if (json["voice_actor"] != null)
			{
				VoiceActor = json["voice_actor"].Value;
			}

			EvolutionState = CommonDefinition.GetEvolutionTypeByText(json["evolution_state"].Value);
			HPPlus = (json["hp_plus"] != null) ? json["hp_plus"].AsInt : 0;
			AttackPlus = (json["attack_plus"] != null) ? json["attack_plus"].AsInt : 0;
		    MaxHP = (json["max_hp"] != null) ? json["max_hp"].AsInt : 0;
		    MaxHPPlus = (json["max_hp_plus"] != null) ? json["max_hp_plus"].AsInt : 0;
		    MaxAttack = (json["max_attack"] != null) ? json["max_attack"].AsInt : 0;
		    MaxAttackPlus = (json["max_attack_plus"] != null) ? json["max_attack_plus"].AsInt : 0;

			// The can_evolution_type array is turned into a single EvolutionType by
			// CommonDefinition.
			this.CanEvolutionType = CommonDefinition.GetCanEvolutionType(json["can_evolution_type"].AsArray);
		}

		/// <summary>スキル解析</summary>
		protected void ParseSkills(JSONNode json)
		{
			// A missing skill becomes the shared NullSkillDef.Instance rather than null, so the
			// null checks in the skill accessors and the copy constructor do not trigger for
			// parsed cards.
			Skill_Primary = (json["skill1"] != null) ? ImmutableSkillModel.InitializeWithJSON(json["skill1"], true, UqId) : NullSkillDef.Instance;
			Skill_Secondary = (json["skill2"] != null) ? ImmutableSkillModel.InitializeWithJSON(json["skill2"], false, UqId) : NullSkillDef.Instance;
		}

		/// <summary>
		/// Like ATK, these plus and max stats are marked JsonIgnore, so Newtonsoft does not write
		/// them, although the JSON constructor takes them as parameters.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int HPPlus { get; protected set; }

		[Newtonsoft.Json.JsonIgnore]
		public int AttackPlus { get; protected set; }

	    [Newtonsoft.Json.JsonIgnore]
	    public int MaxHP { get; protected set; }

	    [Newtonsoft.Json.JsonIgnore]
	    public int MaxHPPlus { get; protected set; }

	    [Newtonsoft.Json.JsonIgnore]
	    public int MaxAttack { get; protected set; }

	    [Newtonsoft.Json.JsonIgnore]
	    public int MaxAttackPlus { get; protected set; }
	}
}
