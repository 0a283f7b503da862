/*
 * Supplies a placeholder skill for cards without one, so callers get a real ImmutableSkillModel
 * instead of null. Parse-built cards share one lazily created instance whose Id and UqId are both
 * NullSkillDef. Clone hands back that same instance and the override methods do nothing, so card
 * copies keep sharing it unchanged.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Models
{
    /// <summary>カードがスキルを持っていない場合に使用する便利なインスタンス</summary>
    public class NullSkillDef : ImmutableSkillModel
    {
        private NullSkillDef()
        {
            Id = "NullSkillDef";
            UqId = "NullSkillDef";
            LifeTime_Begin = string.Empty;
            InvokeTiming = new List<string>();
            LifeTime_End = string.Empty;
            this.Guid = System.Guid.NewGuid();
        }

        /// <summary>Json コンストラクター</summary>
        [Newtonsoft.Json.JsonConstructor]
        public NullSkillDef(
            string id,
            string uqid,
            string lifeTime_Begin,
            List<string> invokeTiming,
            string lifeTime_End)
        {
            // Unlike Instance, each placeholder built from JSON is a separate object with its own
            // new Guid.
            Id = id;
            UqId = uqid;
            LifeTime_Begin = lifeTime_Begin;
            InvokeTiming = invokeTiming;
            LifeTime_End = lifeTime_End;
            this.Guid = System.Guid.NewGuid();
        }

        #region override

        /// <summary>
        /// Created on first access without locking; later calls return the same object.
        /// </summary>
        public static NullSkillDef Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NullSkillDef();
                }

                return _instance;
            }
        }

        public override ISkillDef Clone()
        {
            return NullSkillDef.Instance;
        }

        public override void Override_UqId(string newUqId)
        {
        }

        public override void Override_Param(SimpleJSON.JSONNode newVariable)
        {
        }

        #endregion

        #region private

        private static NullSkillDef _instance = null;

        #endregion
    }
}
