/*
 * Wraps an existing skill definition as a clock skill: it keeps its own ClockType and Duration and
 * forwards almost every other ISkillDef member to OriginDef. Reads go straight through, so the
 * wrapper reflects later changes to the origin. The Region setter, Reset, SetLocation and the
 * UqId, Param and Method overrides also write into that shared origin. Summon returns null, and
 * the two condition overrides do nothing instead of forwarding. Three constructors cover building
 * from skill parameters, an empty instance and JSON deserialization.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// クロックスキル定義
    /// </summary>
    public class AbstractClockSkillDef : IClockSkillDef
    {
        /// <summary>
        /// パラメータを使用して、クロック定義を初期化します。
        /// </summary>
        /// <exception cref="ArgumentException">
        /// clock.typeパラメータは必須です。それが含まれていない場合、またはパラメータの解析に失敗した場合エラーが発生します。
        /// </exception>
        public AbstractClockSkillDef(ISkillDef def)
        {
            OriginDef = def;

            try
            {
                // def.Param is read inside the try, so a null def also ends up in the catch below.
                // Only the presence of clock.type is checked here; the parsed string itself is not
                // kept. The exception thrown for a missing clock.type is itself caught and
                // rethrown in wrapped form.
                var clockType = SkillParamParser.Parse<string>("clock.type", def.Param, null);
                if (clockType == null)
                    throw new ArgumentException(string.Format("there's not clock parameter.:{0}", def.Param));

                // int.MaxValue is the fallback handed to the parser for clock.turn, so a skill
                // without that parameter starts with the largest possible Duration.
                var dur = SkillParamParser.Parse<int>("clock.turn", def.Param, int.MaxValue);
                Duration = dur;
            }
            catch (Exception e)
            {
                // Formatting the caught exception with {0} uses its ToString, so the message
                // carries the original type, message and stack trace, but it is not attached as
                // InnerException.
                throw new ArgumentException(string.Format("failed parsing parameter.\n{0}", e));
            }
        }


        /// <summary>
        /// 探索図計算時のための初期化。
        /// </summary>
        public AbstractClockSkillDef()
        {
        }

        /// <summary>
        /// デシリアライズ時に呼ばれるコンストラクタ
        /// </summary>
        [JsonConstructor]
        public AbstractClockSkillDef(ClockType clockType, int duration, ISkillDef originDef)
        {
            // Newtonsoft matches these parameters to the serialized ClockType, Duration and
            // OriginDef by name, ignoring case. Nothing is parsed from Param here, so a
            // deserialized clock keeps the saved remaining Duration rather than clock.turn.
            ClockType = clockType;
            Duration = duration;
            OriginDef = originDef;
        }

        /// <summary>
        /// クロック発動タイプ
        /// </summary>
        public ClockType ClockType { get; protected set; }

        /// <summary>
        /// クロック持続ターン
        /// </summary>
        public int Duration { get; protected set; }

        /// <summary>
        /// クロック元定義
        /// </summary>
        public ISkillDef OriginDef { get; protected set; }

        /// <summary>
        /// Every delegated member reads OriginDef on each access. With the parameterless
        /// constructor they throw NullReferenceException until OriginDef is assigned, which only a
        /// subclass can do because the setter is protected. JsonIgnore keeps them out of JSON,
        /// since the origin is already serialized whole under OriginDef.
        /// </summary>
        [JsonIgnore]
        public virtual List<string> InvokeTiming 
        {
            get { return OriginDef.InvokeTiming; }
        }

        [JsonIgnore]
        public virtual string LifeTime_Begin 
        {
            get { return OriginDef.LifeTime_Begin; }
        }

        [JsonIgnore]
        public virtual string LifeTime_End 
        {
            get { return OriginDef.LifeTime_End; }
        }

        [JsonIgnore]
        public virtual string Id 
        {
            get { return OriginDef.Id; }
        }
        
        [JsonIgnore]
        public virtual string Condition_Start 
        {
            get { return OriginDef.Condition_Start; }
        }

        [JsonIgnore]
        public virtual string Condition 
        {
            get { return OriginDef.Condition; }
        }
        
        [JsonIgnore]
        public virtual bool Keep
        {
            get { return OriginDef.Keep; }
        }
        
        [JsonIgnore]
        public string UqId
        {
            get { return OriginDef.UqId; }
        }
        
        [JsonIgnore]
        public string Name
        {
            get { return OriginDef.Name; }
        }
        
        [JsonIgnore]
        public string Description
        {
            get { return OriginDef.Description; }
        }
        
        [JsonIgnore]
        public bool Comboable
        {
            get { return OriginDef.Comboable; }
        }
        [JsonIgnore]
        public bool IsTrap
        {
            get { return OriginDef.IsTrap; }
        }

        [JsonIgnore]
        public bool IsAura
        {
            get { return OriginDef.IsAura; }
        }
        
        [JsonIgnore]
        public string Effect
        {
            get { return OriginDef.Effect; }
        }
        
        [JsonIgnore]
        public string Method
        {
            get { return OriginDef.Method; }
        }
        
        [JsonIgnore]
        public int Level
        {
            get { return OriginDef.Level; }
        }
        
        [JsonIgnore]
        public int MaxLevel
        {
            get { return OriginDef.MaxLevel; }
        }
        
        [JsonIgnore]
        public JSONNode Param
        {
            get { return OriginDef.Param; }
        }
        
        [JsonIgnore]
        public string ParamStr
        {
            get { return OriginDef.ParamStr; }
        }
        
        [JsonIgnore]
        public bool IsPrimary
        {
            get { return OriginDef.IsPrimary; }
        }
        
        [JsonIgnore]
        public SkillType Type
        {
            get { return OriginDef.Type; }
        }
        
        [JsonIgnore]
        public string CompleteDescription
        {
            get { return OriginDef.CompleteDescription; }
        }

        [JsonIgnore]
        public string MaxLevelDescription
        {
            get { return OriginDef.MaxLevelDescription; }
        }

        [JsonIgnore]
        public bool IsMaxLevel
        {
            get { return OriginDef.IsMaxLevel; }
        }

        [JsonIgnore]
        public int SortNo
        {
            get { return OriginDef.SortNo; }
        }
        
        [JsonIgnore]
        public bool Icon
        {
            get { return OriginDef.Icon; }
        }

        [JsonIgnore]
        public ILocation Location
        {
            get { return OriginDef.Location; }
        }

        [JsonIgnore]
        public bool HasLocation
        {
            get { return OriginDef.HasLocation; }
        }

        /// <summary>
        /// Not delegated: a clock reports no summoned card, whatever the origin holds.
        /// </summary>
        [JsonIgnore]
        public ICard Summon
        {
            get { return null; }
        }
        
		[JsonIgnore]
		public bool HasSacrifice
		{
			get { return OriginDef.HasSacrifice; }
		}

        /// <summary>
        /// Unlike its neighbours this has no JsonIgnore, so it is written on serialization. With no
        /// setter and no matching constructor parameter, it is not read back.
        /// </summary>
        public bool IsComposite
        {
            get { return OriginDef.IsComposite; }
        }

        /// <summary>
        /// プロパティ。自陣、または敵陣の何れかを表します。
        /// </summary>
        [JsonIgnore]
        public Region Region
        {
            // Setting Region writes to the origin definition, so every other holder of the same
            // OriginDef sees the new value.
            get { return OriginDef.Region; }
            set { OriginDef.Region = value; }
        }

        /// <summary>
        /// スキルのクローンを作成します。
        /// </summary>
        /// <returns>
        /// 元定義のクローン。
        /// </returns>
        public virtual ISkillDef Clone()
        {
            // Only the origin is cloned; the result carries none of this wrapper's ClockType or
            // Duration.
            return OriginDef.Clone ();
        }

        public void Reset()
        {
            // Resets the shared origin; Duration here is left unchanged.
            OriginDef.Reset();
        }

        /// <summary>
        /// クロック発動位置を指定します。
        /// </summary>
        public void SetLocation(ILocation loc)
        {
			OriginDef.SetLocation(loc);
        }
        
        /// <summary>
        /// 継続ターンをデクリメントします。
        /// </summary>
        public void DecrementDuration()
        {
            // There is no lower bound: from 1, one call gives 0 and the next gives -1. From the
            // int.MaxValue fallback, three calls give 2147483644.
            Duration -= 1;
        }

        /// <summary>
        /// 適用条件をオーバーライドする。
        /// </summary>
        /// <remarks>
        /// クロック出現で上書きする条件ないらしいのでスルー。
        /// </remarks>
        public void Override_Condition(string cond)
        {
        }

        /// <summary>
        /// 構え発動条件をオーバーライドする。
        /// </summary>
        /// <param name="cond">
        /// A <see cref="System.String"/>
        /// </param>
        /// <remarks>
        /// クロック出現で上書きする条件ないらしいのでスルー。
        /// </remarks>
        public void Override_Condition_Start(string cond)
        {
        }

        /// <summary>
        /// UqIdをオーバーライドする。
        /// </summary>
        public void Override_UqId(string newUqId)
        {
            // This override and the two below change the origin itself, so the new values show
            // through UqId, Param and Method on this wrapper.
            OriginDef.Override_UqId(newUqId);
        }

        public void Override_Param(JSONNode newVariable)
        {
            OriginDef.Override_Param (newVariable);
        }

        public void Override_Method(string method)
        {
            OriginDef.Override_Method (method);
        }
    }
}
