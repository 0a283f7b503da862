/*
 * Two records whose fields serialize under short JSON keys through Newtonsoft.Json.
 * BattleResultRecord takes a snapshot of one result's damage and heal totals at construction,
 * reading from a ModelVisitor, an optional set record and a turn record. BattleChatRecord stores a
 * chat stamp, which side sent it, and a time.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    public class BattleResultRecord
    {
        [Newtonsoft.Json.JsonProperty("d")]
        public int Damage;
        [Newtonsoft.Json.JsonProperty("sd")]
        public int SkillDamage;
        [Newtonsoft.Json.JsonProperty("pd")]
        public int PoisonDamage;
        [Newtonsoft.Json.JsonProperty("h")]
        public int Heal;
        [Newtonsoft.Json.JsonProperty("ch")]
        public int ContinuousHeal;
        [Newtonsoft.Json.JsonProperty("td")]
        public int TrapDamage;
        [Newtonsoft.Json.JsonProperty("cd")]
        public int CounterDamage;
        [Newtonsoft.Json.JsonProperty("pdth")]
        public int PosonDamageToHeal;
        [Newtonsoft.Json.JsonProperty("htpd")]
        public int HealToPoisonDamage;
        [Newtonsoft.Json.JsonProperty("cod")]
        public int CompensationDamage;
        [Newtonsoft.Json.JsonProperty("cud")]
        public int CurseDamage;
        /// <summary>
        /// setRecord may be null, but turnRecord, modelVisitor and id-free inputs are dereferenced
        /// directly and must be non-null.
        /// </summary>
        public BattleResultRecord(GameMaster gameMaster, ModelVisitor modelVisitor, BattleSetRecord setRecord, BattleTurnRecord turnRecord, int curseDamage)
        {
            Damage = modelVisitor.ATK_WithProtection;
            PoisonDamage = modelVisitor.PoisonDMG_ToOpponent;
            // Drain counts as skill damage, so 30 protected skill damage plus 5 drain records 35.
            SkillDamage = modelVisitor.SkillDMG_WithProtection + modelVisitor.DrainValue;
            // Without a set record, the heal, trap and counter sums fall back to zero.
            if (setRecord != null)
            {
                Heal = setRecord.GetHealSum();
                TrapDamage = setRecord.GetOpponentTrapDamageSum();
                CounterDamage = setRecord.GetOpponentCounterDamageSum();
            }
            else
            {
                Heal = 0;
                TrapDamage = 0;
                CounterDamage = 0;
            }
            ContinuousHeal = turnRecord.GetContinuousHealSum();
            PosonDamageToHeal = modelVisitor.PoisonToHeal_ToOpponent;
            // Both heal-to-poison sources add up, so 4 plus 2 records 6.
            HealToPoisonDamage = modelVisitor.HealToPoison_ToSelf + modelVisitor.DrainHealToPoison_ToSelf;
            CompensationDamage = modelVisitor.Sacrifice;
            CurseDamage = curseDamage;
        }
    }
    public class BattleChatRecord
    {
        [Newtonsoft.Json.JsonProperty("u")]
        public string User;
        [Newtonsoft.Json.JsonProperty("stid")]
        public string StampId;
        [Newtonsoft.Json.JsonProperty("ms")]
        public int Time;
        public BattleChatRecord(bool isHost, string id, int time)
        {
            // Any host sender records "h", and every other sender records "g".
            User = isHost == false ? "g" : "h";
            // A null id throws here.
            StampId = id.ToString();
            Time = time;
        }
    }
}
