/*
 * Defines one skill: its identity, level, lifetime, invoke timings, conditions and a JSON
 * parameter bundle. It can be built from master-data JSON, from explicit values, by Newtonsoft
 * deserialization, or by copying another ISkillDef. The building constructors derive several
 * fields from the Id string: the skill type, the effect name from the prefix before the first
 * underscore, and the combo, trap and aura flags from regexes. Param gathers the param, var and
 * const nodes and is serialised into ParamStr so the JsonConstructor can rebuild it. Each instance
 * gets a fresh Guid, while hashing uses UqId and Equals compares most descriptive fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using System.Text.RegularExpressions;
using SimpleJSON;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class ImmutableSkillModel : ISkillDef
	{
		/// <summary>
		/// Follows the same derivation steps as the JSON constructor but takes the var node
		/// directly. It leaves SortNo, IsComposite and MaxLevelDescription at their defaults, and
		/// it does not remap 5C for counter skills.
		/// </summary>
		public ImmutableSkillModel(string uqid, string id, string name, string description, int level, int maxLevel, bool keep,
		                           bool icon, string lifeTime_Begin, string lifeTime_End, string exec, string method, 
		                           string condition_start, string condition, bool isPrimary,
		                           JSONNode parameter, JSONNode variable, JSONNode summon)
		{
			Guid = System.Guid.NewGuid();

			UqId = uqid;
			Id = id;
			Name = name;
			Description = description;

			Level = level;
			MaxLevel = maxLevel;
			Keep = keep;
			Icon = icon;

			LifeTime_Begin = lifeTime_Begin;
			LifeTime_End = lifeTime_End;

			// exec is a comma-separated list and must not be null; for example, "4D,5C" becomes
			// ["4D","5C"].
			InvokeTiming = ArrayToList(exec.Split(','));

			Method = method;
			Condition_Start = condition_start;
			Condition = condition;
			IsPrimary = isPrimary;

			Type = CommonDefinition.SkillIdToSkillType(Id);
			// The regex is unanchored, so it succeeds when an underscore followed by C or SC
			// appears after the first character. For example, both "BF_SC1" and "DMG_C2" are
			// comboable.
			Comboable = Regex.Match(Id, @".+_S?C").Success;
			// Only the text before the first underscore picks the effect; for example, "CRSDMG_1"
			// gives "Curse&Burn".
			Effect = ResolveEffect(Id.Split('_')[0]);

			Param = new JSONClass();
			Param["param"] = parameter;
			if(variable != null)
			{
				Param["var"] = variable;
			}          

			// SetupSummon writes into Param["param"], so the param node must be assigned before
			// this step.
			if(Type == SkillType.SUMMON)
			{
				SetupSummon(summon);
			}

			// Runs after the summon name is injected, so the sacrifice check sees the final param
			// node.
			SetupSacrifice(Param);

            ParamStr = Param.ToString();
            
            // Needs IsPrimary and Id already set, because BF_SC ids get their timing from
            // IsPrimary instead of exec.
            InvokeTiming = ResolveInvokeTiming(this);
            // Unanchored, so any id with _T and a digit after its first character counts as a
            // trap; for example, "DMG_T1" and "BF_T2_1" both match.
            IsTrap = Regex.IsMatch(Id, @".+_T\d+_?\d?");
            IsAura = Regex.IsMatch(Id, @".+_A\d+_?\d?");

            CompleteDescription = SkillDescription.GenerateCompText(Description, Param);
		}	

        private ImmutableSkillModel(JSONNode json, bool isPrimary, string uqid)
        {
            Guid = System.Guid.NewGuid();

            #region Basic Info
            UqId = uqid;

            // These fallbacks apply only when Value returns null.
            Id = json["id"].Value ?? "NOID";
            Name = json["name"].Value ?? "スキルはありません。";
            Description = json["desc"].Value ?? string.Empty;

            Level = json["level"].AsInt;
			MaxLevel = json["max_level"].AsInt;
            Keep = json["keep"].AsBool;
            Icon = json["icon"].AsBool;

            LifeTime_Begin = json["birth"].Value;
            LifeTime_End = json["die"].Value;

			InvokeTiming = ArrayToList(json["exec"].Value.Split(','));

            Method = json["method"].Value;
            Condition_Start = json["cond_st"].Value;
            Condition = json["cond"].Value;
            // SortNo is only taken from JSON here, or passed in through the JsonConstructor or the
            // copy constructor.
            SortNo = json["no"].AsInt;

            IsPrimary = isPrimary;

            Type = CommonDefinition.SkillIdToSkillType(Id);
            Comboable = Regex.Match(Id, @".+_S?C").Success;

            Effect = ResolveEffect(Id.Split('_')[0]);

            Param = new JSONClass();
            Param["param"] = json["value"];
            // var and const are added only when present, so ParamStr omits them otherwise.
            if(json["var"] != null)
            {
                Param["var"] = json["var"];
            }
            if(json["const"] != null)
            {
                Param["const"] = json["const"];
            }

            if(Type == SkillType.SUMMON)
            {
				SetupSummon(json["summon"]);
            }

			SetupSacrifice(Param);

			// True for the two combined effects ResolveEffect can return, "Curse&Buff" and
			// "Curse&Burn".
			IsComposite = Effect.Contains('&');

			ParamStr = Param.ToString();
            #endregion

            InvokeTiming = ResolveInvokeTiming(this);
            IsTrap = Regex.IsMatch(Id, @".+_T\d+_?\d?");
            IsAura = Regex.IsMatch(Id, @".+_A\d+_?\d?");

            if(InvokeTiming.Contains("5C") && Type == SkillType.COUNTER)
            {
                // カウンター効果時のみ5Cを5Dとして動作させる
                InvokeTiming.Remove("5C");
                // Remove followed by Add moves the timing to the end, so [5C,6A] becomes [6A,5D].
                // Equals compares timings with SequenceEqual, so this order matters.
                InvokeTiming.Add("5D");
            }

            #region DescriptionとParamの整形
            CompleteDescription = SkillDescription.GenerateCompText(Description, Param);
            // max_value is wrapped under a "max_value" key, mirroring how Param nests values under
            // "param". The description is then filled from it first, and that result is filled
            // from Param.
            if (json["max_value"] != null)
            {
                JSONNode maxValue = new JSONClass();
                maxValue["max_value"] = json["max_value"];
                // The summon entry shows the summoned card's name only when a summon card was
                // built. Otherwise the raw max_value entry is kept.
                if (maxValue["max_value"]["summon"] != null && this.Summon != null)
                {
                    maxValue["max_value"]["summon"] = this.Summon.Name_JP;
                }
                MaxLevelDescription = SkillDescription.GenerateCompText(SkillDescription.GenerateCompText(Description, maxValue), Param);
            }
            else
            {
                // Without max_value, both descriptions are the same text.
                MaxLevelDescription = CompleteDescription;
            }
            #endregion
        }

        public ImmutableSkillModel()
        {
            Guid = System.Guid.NewGuid();
        }

        /// <summary>
        /// Used by Newtonsoft; no regex or effect derivation runs, so every flag comes from the
        /// serialised values. Param is rebuilt by parsing ParamStr and stays null when paramstr is
        /// null. MaxLevelDescription is not restored and stays null.
        /// </summary>
        [JsonConstructor]
        public ImmutableSkillModel(string id, string uqid, string name, string description, int level, int maxLevel, bool keep,
            bool icon, string lifeTime_Begin, string lifeTime_End, List<string> invokeTiming, string effect,
            string method, string condition_start, string condition, bool isPrimary, bool comboable, bool isAura, bool isTrap,
			SkillType type, ILocation location, Region region, string paramstr, string completeDescription, int sortNo,
			ICard summon, bool hasSacrifice, bool isComposite)
        {
            this.Id = id;
            this.UqId = uqid;
            this.Name = name;
            this.Description = description;
            this.Level = level;
            this.MaxLevel = maxLevel;
            this.Keep = keep;
            this.Icon = icon;
            this.LifeTime_Begin = lifeTime_Begin;
            this.LifeTime_End = lifeTime_End;
            this.InvokeTiming = invokeTiming;
            this.Effect = effect;
            this.Method = method;
            this.Condition_Start = condition_start;
            this.Condition = condition;
            this.Comboable = comboable;
            this.IsPrimary = isPrimary;

            this.ParamStr = paramstr;
            if (paramstr != null)
            {
                this.Param = JSON.Parse(paramstr);
            }

            this.CompleteDescription = completeDescription;
            this.IsAura = isAura;
            this.IsTrap = isTrap;
            this.Type = type;
            this.Location = location;
            this.Region = region;
            this.SortNo = sortNo;
            this.Summon = summon;
            this.HasSacrifice = hasSacrifice;
            this.IsComposite = isComposite;

            Guid = System.Guid.NewGuid();
        }

		/// <summary>
		/// Assigns references rather than copying: the InvokeTiming list, the Param node, Summon
		/// and Location are shared with the source. For example, ChangeLevel on one instance
		/// replaces Param["param"] for both. Only the Guid is new.
		/// </summary>
		public ImmutableSkillModel(ISkillDef other)
        {
            this.Id = other.Id;
            this.UqId = other.UqId;
            this.Name = other.Name;
            this.Description = other.Description;
            this.Level = other.Level;
            this.MaxLevel = other.MaxLevel;
            this.Keep = other.Keep;
            this.Icon = other.Icon;
            this.LifeTime_Begin = other.LifeTime_Begin;
            this.LifeTime_End = other.LifeTime_End;
            this.InvokeTiming = other.InvokeTiming;
            this.Effect = other.Effect;
            this.Method = other.Method;
            this.Condition_Start = other.Condition_Start;
            this.Condition = other.Condition;
            this.Comboable = other.Comboable;
            this.IsTrap = other.IsTrap;
            this.IsAura = other.IsAura;
            this.Param = other.Param;
            this.ParamStr = other.ParamStr;
            this.IsPrimary = other.IsPrimary;
            this.Type = other.Type;
            this.Location = other.Location;
            this.Region = other.Region;
            this.SortNo = other.SortNo;
			this.Summon = other.Summon;
			this.HasSacrifice = other.HasSacrifice;
			this.IsComposite = other.IsComposite;
            this.CompleteDescription = other.CompleteDescription;
            this.MaxLevelDescription = other.MaxLevelDescription;

            Guid = System.Guid.NewGuid();
        }

        public static ImmutableSkillModel InitializeWithJSON(JSONNode json, bool isPrimary, string uqid) 
        {
            return new ImmutableSkillModel(json, isPrimary, uqid);
        }

		/// <summary>
		/// Returns a new list each time, so later Remove and Add calls on InvokeTiming do not touch
		/// the source array.
		/// </summary>
		private List<T> ArrayToList<T>(T[] array)
		{
			List<T> lst = new List<T>();
			lst.AddRange(array);
			return lst;
		}

		/// <summary>
		/// HUP, AUP and HAUP all map to "StatusUp". An unrecognised prefix logs an error and
		/// returns "NONE".
		/// </summary>
		private string ResolveEffect(string eid)
        {
			switch(eid)
			{
				case "BF" : return "Buff";
				case "DBF": return "DeBuff";
				case "DMG": return "Burn";
				case "MZ" : return "Masochistic";
				case "CTR": return "Counter";
				case "PS" : return "Poison";
				case "PR" : return "Protection";
				case "HL" : return "Heal";
				case "EH" : return "SkillParamChanger";
				case "AV" : return "Avoid";
				case "BSL": return "LockEntry";
				case "DR" : return "Drain";
				case "IHP": return "ExpandHP";
				case "CC" : return "CellModifier";
				case "SLU": return "SkillExtention";
				case "HUP":
				case "AUP":
				case "HAUP":return "StatusUp";
				case "UND" : return "Undead";
				case "PEN" : return "Penetrate";
				case "SMN" : return "Summon";
                case "CNF" : return "Confusion";
                case "CRS" : return "Curse";
                case "CRSBF" : return "Curse&Buff";
                case "CRSDMG" : return "Curse&Burn";
			}

            Debug.LogError(string.Format("unknown effect id[{0}]", eid));
			return "NONE";
        }

        #region Common Function for JSON deserialize etc.
        /// <summary>
        /// Ids starting with BF_SC followed by a digit get a single timing, "4D" when primary and
        /// "4F" otherwise, and exec is discarded. For example, primary "BF_SC1" gives ["4D"]. Any
        /// other id returns the existing list instance unchanged.
        /// </summary>
        public static List<string> ResolveInvokeTiming(ISkillDef def)
        {
            if (Regex.IsMatch(def.Id, @"^BF_SC\d+_?\d?")) 
            {
                return new List<string>()
                {
                    def.IsPrimary ? "4D" : "4F"
                };
            }

            return def.InvokeTiming;
        }
        /// <summary>
        /// Goes through the copy constructor, so the clone shares InvokeTiming, Param, Summon and
        /// Location with this instance.
        /// </summary>
        public virtual ISkillDef Clone()
        {
            return new ImmutableSkillModel(this);
        }
        #endregion

        #region Position definetion.
        /// <summary>
        /// Identifies this particular instance only. It is left out of Equals, GetHashCode and
        /// serialization, and every constructor creates a new one.
        /// </summary>
        [JsonIgnore]
        public System.Guid Guid
        {
            get;
            protected set;
        }

        public string Id
        {
            get;
            protected set;
        }

        public string UqId
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            protected set;
        }

        public string Description
        {
            get;
            protected set;
        }

		public int Level
		{
			get;
			protected set;
		}

		public int MaxLevel
		{
			get;
			protected set;
		}

        public bool Keep
        {
            get;
            protected set;
        }

        public bool Icon
        {
            get;
            protected set;
        }

        public string LifeTime_Begin
        {
            get;
            protected set;
        }

        public string LifeTime_End
        {
            get;
            protected set;
        }

        public List<string> InvokeTiming
        {
            get;
            protected set;
        }

        public string Effect
        {
            get;
            protected set;
        }

        public string Method
        {
            get;
            protected set;
        }

        public string Condition_Start
        {
            get;
            protected set;
        }

        public string Condition
        {
            get;
            protected set;
        }

        public bool IsPrimary 
        {
            get;
            protected set;
        }

        public bool Comboable
        {
            get;
            protected set;
        }

        public bool IsTrap
        {
            get;
            protected set;
        }

        public bool IsAura
        {
            get;
            protected set;
        }

        public SkillType Type
        {
            get;
            protected set;
        }

        public virtual ILocation Location
        {
            get;
            protected set;
        }

        /// <summary>
        /// The only property with a public setter; Reset puts it back to UNKNOWN.
        /// </summary>
        public Region Region
        {
            get;
            set;
        }

        public string CompleteDescription
        {
            get;
            private set;
        }
        [JsonIgnore]
        public string MaxLevelDescription
        {
            get;
            private set;
        }

        public ICard Summon
        {
            get;
            private set;
        }

        public bool HasSacrifice
        {
            get;
            private set;
        }

        public bool IsComposite
        {
            get;
            private set;
        }
        [JsonIgnore]
        public JSONNode Param
        {
            get;
            protected set;
        }

        public string ParamStr
        {
            get;
            protected set;
        }
        [JsonIgnore]
        public int SortNo
        {
            get;
            protected set;
        }
        [JsonIgnore]
        public bool HasLocation
        {
            get
            {
                return Location != null;
            }
        }
        [JsonIgnore]
        public bool IsMaxLevel
        {
            get
            {
                // Level 3 with MaxLevel 3 counts as max level, and so does any level above
                // MaxLevel.
                return Level >= MaxLevel;
            }
        }
        #endregion

        /// <summary>
        /// With summon JSON, it builds the card, sets its AtlasIndex to 99 and stores the card's
        /// Japanese name as param.summon. Without it, a fixed Japanese label is stored instead.
        /// </summary>
        private void SetupSummon(JSONNode summonJson)
		{
            if (summonJson != null)
            {
                this.Summon = ImmutableCardModel.InitializeWithJSON(summonJson);
                this.Summon.AtlasIndex = 99;

                Param["param"]["summon"] = this.Summon.Name_JP;
            }
            else
            {
                Param["param"]["summon"] = "自分の分身";
            }
		}

		private void SetupSacrifice(JSONNode param)
		{
			HasSacrifice = Sacrifice.HasSacrifice(param);
		}

		#region Util Function
		public override string ToString ()
		{
            // The LifeTime line lists the begin value, the comma-joined invoke timings and then
            // the end value.
            return string.Format(@"ImmutableSkillModel[{0}]<<{12}>>
  Region: {1}
  Id: {2}
  Name: {3}
  CompleteDescription: {4}
  Effect: {5}
  LifeTime: {6} / {7} / {8}
  Level: {9}/{10}
  IsAura: {11}
", this.UqId, this.Region, this.Id, this.Name, this.CompleteDescription, this.Effect, this.LifeTime_Begin, String.Join(",", this.InvokeTiming.ToArray()), this.LifeTime_End, this.Level, this.MaxLevel, this.IsAura, this.Guid);
        }

        /// <summary>
        /// The new value node has no summon entry, so it is added back for summon skills before
        /// ParamStr and CompleteDescription are refreshed. MaxLevelDescription and HasSacrifice
        /// keep their earlier values.
        /// </summary>
        internal void ChangeLevel(int newLevel, JSONNode value)
		{
            Level = newLevel;
			Param["param"] = value;
			if(Type == SkillType.SUMMON)
			{
				Param["param"]["summon"] = this.Summon != null ? this.Summon.Name_JP : "自分の分身";
			}
			ParamStr = Param.ToString();
			CompleteDescription = SkillDescription.GenerateCompText(this.Description, this.Param);
        }

        public void SetLocation(ILocation loc)
        {
            this.Location = loc;
        }

        /// <summary>
        /// UqId drives GetHashCode, so remove an instance from any hash set or dictionary before
        /// changing it.
        /// </summary>
        public virtual void Override_UqId(string newUqId)
        {
            UqId = newUqId;
        }

        /// <summary>
        /// Clears only placement; level, params and descriptions are kept.
        /// </summary>
        public void Reset()
        {
            Location = null;
            Region = Region.UNKNOWN;
        }

        /// <summary>
        /// UqId must be non-null here, but the parameterless constructor leaves it null. Two equal
        /// skills always share a UqId, so this hash is consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return UqId.GetHashCode();
        }

        /// <summary>
        /// Compares neither Guid, Method, ParamStr, Param, SortNo, Summon nor HasSacrifice. A null
        /// Location equals only a null Location; otherwise ILocation.Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ImmutableSkillModel skill = obj as ImmutableSkillModel;
            if (skill == null)
                return false;

            return skill.Id == this.Id &&
                skill.UqId == this.UqId &&
                skill.Name == this.Name &&
                skill.Description == this.Description &&
                skill.Level == this.Level &&
                skill.MaxLevel == this.MaxLevel &&
                skill.Keep == this.Keep &&
                skill.Icon == this.Icon &&
                skill.LifeTime_Begin == this.LifeTime_Begin &&
                skill.LifeTime_End == this.LifeTime_End &&
                skill.InvokeTiming.SequenceEqual(this.InvokeTiming) &&
                skill.Effect == this.Effect &&
                skill.Condition_Start == this.Condition_Start &&
                skill.Condition == this.Condition &&
                skill.Comboable == this.Comboable &&
                skill.IsPrimary == this.IsPrimary &&
                skill.CompleteDescription == this.CompleteDescription &&
                skill.IsTrap == this.IsTrap &&
                skill.IsAura == this.IsAura &&
                skill.Type == this.Type &&
                skill.Region == this.Region &&
                ((skill.Location == null) ? skill.Location == this.Location : skill.Location.Equals(this.Location));

        }

        public void Override_Condition(string cond)
        {
            this.Condition = cond;
        }

        public void Override_Condition_Start(string cond)
        {
            this.Condition_Start = cond;
        }

        /// <summary>
        /// Replaces Param only; ParamStr, HasSacrifice and both descriptions keep their earlier
        /// values.
        /// </summary>
        public virtual void Override_Param(JSONNode newVariable)
        {
            this.Param = newVariable;
        }

        public void Override_Method(string method)
        {
            Method = method;
        }
		#endregion
    }
}
