/*
 * Login bonus summary parsed from one JSON node with optional sections: special bonuses, daily,
 * continuous, three time-of-day bonuses, and beginner and comeback seven-day bonuses. Each absent
 * section leaves its property null. The Exist checks count a section only when its DistReward is
 * non-null. ExistNewLoginBonus combines the daily, timely, seven-day and special checks. The
 * timely trio is wrapped in TimelyLoginBonusDTO to pick one slot, and the seven-day getter chooses
 * between beginner and comeback.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using UniLinq;

namespace BraleZo.ReversiD.Models
{
	public class ImmutableLoginBonusModel : AppModel
	{
		/// <summary>
		/// 表示最大個数を16に指定する.
		/// </summary>
		public const float MAX_REWARDS = 16f;

		private ImmutableSevenDaysLoginBonusModel mBeginnerLoginBonusModel;
		private ImmutableSevenDaysLoginBonusModel mComebackLoginBonusModel;

		public ImmutableLoginBonusModel(JSONNode node, bool isSpecial = false)
		{
			Parse(node);
		}

		public double ToSpecialTime { get; private set; }

		/// <summary>
		/// Stays null when sp_login_bonus is absent, so callers must check before iterating.
		/// </summary>
		public List<ImmutableSpecialLoginBonusModel> Specials { get; private set; }

		public ImmutableDailyLoginBonusModel DayilyLoginBonusModel { get; private set; }

		public ImmutableContinuouslyLoginBonusModel ContinuousLoginBonusModel { get; private set; }

		public ImmutableTimelyLoginBonusModel MorningLoginBonusModel { get; private set; }

		public ImmutableTimelyLoginBonusModel NoonLoginBonusModel { get; private set; }

		public ImmutableTimelyLoginBonusModel NightLoginBonusModel { get; private set; }

		public TimelyLoginBonusDTO TimelyLoginBonus
		{
			get
			{
				// A new DTO is built on each read, wrapping the current three timely models.
				return new TimelyLoginBonusDTO(MorningLoginBonusModel, NoonLoginBonusModel, NightLoginBonusModel);
			}
		}

		public ImmutableSevenDaysLoginBonusModel SevenDaysLoginBonusModel
		{
			get
			{
				// Beginner takes priority: when both beginner and comeback carry a reward,
				// beginner is returned; when neither does, null.
				if (mBeginnerLoginBonusModel != null && mBeginnerLoginBonusModel.DistReward != null)
				{
					return mBeginnerLoginBonusModel;
				}

				if (mComebackLoginBonusModel != null && mComebackLoginBonusModel.DistReward != null)
				{
					return mComebackLoginBonusModel;
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the beginner model even when its DistReward is null, unlike
		/// SevenDaysLoginBonusModel.
		/// </summary>
		public ImmutableSevenDaysLoginBonusModel BeginnerLoginBonusModel
		{
			get
			{
				return mBeginnerLoginBonusModel;
			}
		}

		public bool ExistDayilyLoginBonusModel
		{
			get
			{
				return DayilyLoginBonusModel != null && DayilyLoginBonusModel.DistReward != null;
			}
		}

		public bool ExistTimelyLoginBonusModel
		{
			get
			{
				return (MorningLoginBonusModel != null && MorningLoginBonusModel.DistReward != null)
						|| (NoonLoginBonusModel != null && NoonLoginBonusModel.DistReward != null)
						|| (NightLoginBonusModel != null && NightLoginBonusModel.DistReward != null);
			}
		}

		public bool ExistSevenDaysLoginBonusModel
		{
			get
			{
				return (mBeginnerLoginBonusModel != null && mBeginnerLoginBonusModel.DistReward != null)
					|| (mComebackLoginBonusModel != null && mComebackLoginBonusModel.DistReward != null);
			}
		}

		public bool ExistNewLoginBonus()
		{
			// True when any of the four kinds has a reward to hand out.
			return ExistDayilyLoginBonusModel || ExistTimelyLoginBonusModel || ExistSevenDaysLoginBonusModel || ExistNewSpecialLoginBonus;
		}

		public bool ExistNewSpecialLoginBonus
		{
			get 
			{ 
				// A null list, an empty list, or a list where no special has a reward all give
				// false.
				return Specials != null && Specials.Count != 0 && Specials.Any (x => x.DistReward != null);
			}
		}

		void Parse(JSONNode node)
		{
			if (ValidateJSONValue(node, "sp_login_bonus"))
			{
				// Each child of the array becomes one special model, in array order.
				Specials = node["sp_login_bonus"].AsArray.Childs.Select(sp => new ImmutableSpecialLoginBonusModel(sp)).ToList();
			}

			if (ValidateJSONValue(node, "daily_login_bonus"))
			{
				DayilyLoginBonusModel = new ImmutableDailyLoginBonusModel(node["daily_login_bonus"]);
			}

			if (ValidateJSONValue(node, "continuous_login_bonus"))
			{
				ContinuousLoginBonusModel = new ImmutableContinuouslyLoginBonusModel(node["continuous_login_bonus"]);
			}

			if (ValidateJSONValue(node, "morning_login_bonus"))
			{
				// Each timely model is tagged with its time-of-day type as it is built.
				MorningLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["morning_login_bonus"], LoginBonusModelType.MORNING);
			}

			if (ValidateJSONValue(node, "afternoon_login_bonus"))
			{
				// The noon slot is read from the afternoon_login_bonus key.
				NoonLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["afternoon_login_bonus"], LoginBonusModelType.NOON);
			}

			if (ValidateJSONValue(node, "night_login_bonus"))
			{
				NightLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["night_login_bonus"], LoginBonusModelType.NIGHHT);
			}

			if (ValidateJSONValue(node, "beginner_login_bonus"))
			{
				// Beginner and comeback are stored separately and only chosen between when read.
				mBeginnerLoginBonusModel = new ImmutableSevenDaysLoginBonusModel(node["beginner_login_bonus"]);
			}

			if (ValidateJSONValue(node, "comeback_login_bonus"))
			{
				mComebackLoginBonusModel = new ImmutableSevenDaysLoginBonusModel(node["comeback_login_bonus"]);
			}
		}
	}

	/// <summary>
	/// Groups the three time-of-day bonus models so that one can be picked for display.
	/// </summary>
	public class TimelyLoginBonusDTO
	{
		public TimelyLoginBonusDTO(ImmutableTimelyLoginBonusModel morningLoginbonusModel, ImmutableTimelyLoginBonusModel noonLoginbonusModel, ImmutableTimelyLoginBonusModel nightLoginbonusModel)
		{
			this.MorningLoginBonusModel = morningLoginbonusModel;
			this.NoonLoginBonusModel = noonLoginbonusModel;
			this.NightLoginBonusModel = nightLoginbonusModel;
		}

		public ImmutableTimelyLoginBonusModel MorningLoginBonusModel { get; private set; }

		public ImmutableTimelyLoginBonusModel NoonLoginBonusModel { get; private set; }

		public ImmutableTimelyLoginBonusModel NightLoginBonusModel { get; private set; }

		/// <summary>
		/// Timely bonuses that were missing from the JSON leave nulls, and the getter skips
		/// them. Morning is checked first, then noon,
		/// then night.
		/// </summary>
		public ImmutableTimelyLoginBonusModel TargetLoginBonusModel
		{
			get
			{
				// When morning is present without a reward and noon carries one, noon is returned.
				if (MorningLoginBonusModel != null && MorningLoginBonusModel.DistReward != null)
				{
					return MorningLoginBonusModel;
				}

				if (NoonLoginBonusModel != null && NoonLoginBonusModel.DistReward != null)
				{
					return NoonLoginBonusModel;
				}

				if (NightLoginBonusModel != null && NightLoginBonusModel.DistReward != null)
				{
					return NightLoginBonusModel;
				}

				return null;
			}
		}
	}
}
