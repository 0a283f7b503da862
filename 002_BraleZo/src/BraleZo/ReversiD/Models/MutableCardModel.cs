/*
 * Gives a card model writable stats. It derives from ImmutableCardModel and hides the base stat
 * and state properties with new ones whose getters and setters forward to the base, so both views
 * read and write the same stored values. Instances come from a JSON node, a copy of another model,
 * the parameterless constructor, or Newtonsoft deserialization through the attributed constructor.
 * IsProtected is a boolean view over Flag. Equality adds ATK, HP and IsLeader checks on top of the
 * base comparison.
 */
using System;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using UniLinq;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class MutableCardModel : ImmutableCardModel
    {
        /// <summary>
        /// The values come from the base JSON parsing, and these assignments pass them back through
        /// the forwarding setters.
        /// </summary>
        public MutableCardModel(JSONNode json) : base(json)
        {
            ATK = base.ATK;
            HP = base.HP;
            IsLeader = base.IsLeader;
        }

        public MutableCardModel(ImmutableCardModel other) : base(other)
        {
            ATK = base.ATK;
            HP = base.HP;
            IsLeader = base.IsLeader;
        }

        /// <summary>
        /// Leaves every value as the base parameterless constructor sets it.
        /// </summary>
        public MutableCardModel() : base()
        {

        }

        /// <summary>
        /// Newtonsoft picks this constructor because of the attribute and matches JSON property
        /// names to parameter names. Every argument goes unchanged to the base constructor.
        /// </summary>
        [JsonConstructor]
        public MutableCardModel(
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
            int maxAttackPlus
        ) : base(
            id,
            uqid,
            name_jp,
            tribe,
            atk,
            hp,
            level,
            cost,
            rarity,
            flag,
            isLeader,
            isHelper,
            specialExp,
            gettime,
            exp,
            expprogress,
            currentLevelEXP,
            nextLevelEXP,
            isBusy,
            salePrice,
            saleReverseCoin,
            skill_primary,
            skill_secondary,
            evolutionCards,
            baseEXP,
            coefficientNeedPowerUpGold,
            maxLevel,
            cardType,
            isFirstGet,
            canEvolutionType,
            characterVoice,
            hasRichVoice,
            atlasIndex,
            evolutionState,
            hpPlus,
            attackPlus,
            maxHP,
            maxHPPlus,
            maxAttack,
            maxAttackPlus
        )
        {

        }

        /// <summary>
        /// Static factory with the same result as the JSON constructor.
        /// </summary>
        public static MutableCardModel InitializeWithJSON(JSONNode json)
        {
            return new MutableCardModel(json);
        }

        /// <summary>
        /// Declared with new, so code holding the object as ImmutableCardModel binds to the base
        /// property instead. Both paths still read and write the same base value.
        /// </summary>
        public new int ATK
        {
            get
            {
                return base.ATK;
            }
            set
            {
                base.ATK = value;
            }
        }

        public new int HP
        {
            get
            {
                return base.HP;
            }
            set
            {
                base.HP = value;
            }
        }

        public new int Level
        {
            get
            {
                return base.Level;
            }
            set
            {
                base.Level = value;
            }
        }

        public new CardFlag Flag
        {
            get
            {
                return base.Flag;
            }
            set
            {
                base.Flag = value;
            }
        }

        public new string UqId
        {
            get
            {
                return base.UqId;
            }
            set
            {
                base.UqId = value;
            }
        }

        /// <summary>
        /// Excluded from JSON because it is derived from Flag. Reading it is true only for
        /// PROTECTED. Writing true sets PROTECTED and writing false sets NORMAL, so any other flag
        /// value is overwritten either way.
        /// </summary>
        [JsonIgnore]
        public bool IsProtected
        {
            get
            {
                return Flag == CardFlag.PROTECTED;
            }
            set
            {
                Flag = value ? CardFlag.PROTECTED : CardFlag.NORMAL;
            }
        }

        public new bool IsLeader
        {
            get
            {
                return base.IsLeader;
            }
            set
            {
                base.IsLeader = value;
            }
        }

        public new EvolutionType CanEvolutionType
        {
            get
            {
                return base.CanEvolutionType;
            }
            set
            {
                base.CanEvolutionType = value;
            }
        }

        public new bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                base.IsBusy = value;
            }
        }

        public new double GetTime
        {
            get
            {
                return base.GetTime;
            }
            set
            {
                base.GetTime = value;
            }
        }

        /// <summary>
        /// Marked JsonIgnore, so Newtonsoft skips this property when serializing this type.
        /// </summary>
        [JsonIgnore]
        public new int Cost
        {
            get
            {
                return base.Cost;
            }
            set
            {
                base.Cost = value;
            }
        }

        /// <summary>
        /// Public entry to the base ParseSkills, for filling in skill data from a separate JSON
        /// node after construction.
        /// </summary>
        public void ParseSkillDetail(JSONNode json)
        {
            ParseSkills(json);
        }

        /// <summary>
        /// Delegates to the base hash. Because Equals below also requires base.Equals, objects that
        /// are equal here get hashes consistent with the base comparison.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only another MutableCardModel can be equal, so an ImmutableCardModel holding identical
        /// data returns false. ATK, HP and IsLeader are compared first, then base.Equals decides
        /// the rest.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var muta = obj as MutableCardModel;

            if (muta == null)
            {
                return false;
            }

            return
                muta.ATK == ATK &&
                muta.HP == HP &&
                muta.IsLeader == IsLeader &&
                base.Equals(muta);
        }
    }
}
