/*
 * Applies a buff by registering a value in BuffRegistry for one or more cards, chosen by range and
 * tribe. The JSON parameter is parsed once in the constructor: "_fx" keys are preferred over their
 * plain counterparts, and defaults are filled in when both are missing. A second constructor
 * restores the parsed fields directly for deserialization. On Invoke the value comes from the calc
 * method, is capped by mlt_max_fx when that is positive, and is scaled by Bonus. It is then
 * registered for the placed card, for matching backstage entries, or for matching secondary-skill
 * cards on the turn region's cells.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Skills.Effects
{
	public class Buff : AbstractSkillEffect
	{
		[JsonProperty]
		protected SkillRange _range;

		[JsonProperty]
		protected Tribe _tribe;

        [JsonProperty]
        protected float _mlt_max_fx;

        public Buff(string param = null) : base(param)
		{
			// With no param, no parsing happens and the fields keep their default values.
			if(param == null)return;

			var node = SimpleJSON.JSON.Parse (param);
            _range = SkillParamParser.Parse<SkillRange>("range_fx", node, SkillRange.UNKNOWN);
            if(_range == SkillRange.UNKNOWN)
            {
                _range = SkillParamParser.Parse<SkillRange>("range", node, SkillRange.UNKNOWN);
            }

			if (_range == SkillRange.UNKNOWN)
			{
				_range = SkillRange.PLACED;
			}

			_tribe = SkillParamParser.Parse<Tribe>("tribe_fx", node, Tribe.UNKNOWN);
            if(_tribe == Tribe.UNKNOWN)
            {
                _tribe = SkillParamParser.Parse<Tribe>("tribe", node, Tribe.UNKNOWN);
            }
            
			if (_tribe == Tribe.UNKNOWN)
			{
				_tribe = Tribe.ALL;
			}

			// The default of 0 disables the cap applied in Invoke.
			_mlt_max_fx = SkillParamParser.Parse<float>("mlt_max_fx", node, 0f);
		}

		[JsonConstructor]
		public Buff(SkillRange range, Tribe tribe, float mlt_max_fx) : base(null)
		{
			_range = range;
			_tribe = tribe;
			_mlt_max_fx = mlt_max_fx;
        }

        public float MltMaxFx
        {
            get
            {
                return _mlt_max_fx;
            }
        }

        [JsonIgnore]
		public override SkillType Type { get { return SkillType.BUFF; } }
       
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
		{
            float methodValue;
            // Charge-type skills read their value keyed by the skill's UqId, while all other
            // skills use the turn model alone.
            if(SkillUtils.IsChargeType(skill.SkillDef))
            {
                methodValue = method.Value(turnModel, skill.UqId);
            }
            else
            {
                methodValue = method.Value(turnModel);
            }
            
            // Example: with a cap of 2, a value of 3.5 becomes 2. With a cap of 0, no capping
            // happens whatever the value.
            if (_mlt_max_fx > 0 && methodValue > _mlt_max_fx)
            {
                methodValue = _mlt_max_fx;
            }

            if (_range == SkillRange.PLACED)
			{
                BuffRegistry.Register(turnModel.Card.UqId , skill, methodValue * Bonus, skill.IsKeep, turnModel.IsSimulation);
			}
			else if (_range == SkillRange.BACKSTAGE)
			{
				var entries = turnModel.Deck_self.BackStage.AllEntries;

				// Returning here also skips the KPI log at the end of the method.
				if (entries == null) return;

				entries.Where(card => {
					return card.Tribe == _tribe || _tribe == Tribe.ALL;
				})
					   .ToList()
					   .ForEach(
					c => BuffRegistry.Register(c.UqId, skill, methodValue * Bonus, skill.IsKeep, turnModel.IsSimulation)
				);
			}
			else
			{
				// Any range other than PLACED and BACKSTAGE lands here. It selects cards on the
				// turn region's cells whose secondary skill is set and not primary, then filters
				// them by tribe.
				turnModel.Board.FilledCells.Where(cell =>
				{
					return cell.Region == turnModel.TurnRegion;
				})
						.Where(cell => cell.HasCard && cell.Card.Skill_Secondary != null)
						.Where(cell => !cell.Card.Skill_Secondary.IsPrimary)
						.Where(cell =>
						{
							return cell.Card.Tribe == _tribe || _tribe == Tribe.ALL;
						})
						.ToList()
						.ForEach(
						cell => BuffRegistry.Register(cell.Card.UqId, skill, methodValue * Bonus, skill.IsKeep, turnModel.IsSimulation)
				) ;
			}

			if (!turnModel.IsInvokedCompositeChild(skill))
			{
				turnModel.AddKPILog(skill);
			}
        }

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public override bool Equals(object obj)
		{
			bool result = base.Equals(obj);

			if(result)
			{
				Buff casted = obj as Buff;

				result &= casted != null && casted.Type == Type;
			}

			return result;
		}
	}
}
