/*
 * Read-only snapshot of a player's class match standing parsed from JSON. It holds the class,
 * stars, the current and maximum value of four counters, monthly play counts and the stay
 * deadline. Compare and the IsClass methods rank two snapshots first by the integer value of
 * ClassMatchId, then by stars. HasChangeMasterCount reports whether any current counter moved.
 * Missing keys give 0, UNKNOWN or a null class name.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
	public class ImmutableClassMatchModel : AppModel
	{
		#region Cunstructors
		public ImmutableClassMatchModel (JSONNode jsonNode)
		{
			Parse (jsonNode);
		}
		#endregion

		#region Properties

		public ClassMatchId ClassId {
			get;
			private set;
		}

		public string ClassName {
			get;
			private set;
		}

		public int Star {
			get;
			private set;
		}

		public int MaxStar {
			get;
			private set;
		}

		public int IncreaseStar {
			get;
			private set;
		}

		public int MaxCombo {
			get;
			private set;
		}

		public int CurrentCombo {
			get;
			private set;
		}

		public int MaxControl {
			get;
			private set;
		}

		public int CurrentControl {
			get;
			private set;
		}

		public int MaxBeatDown {
			get;
			private set;
		}

		public int CurrentBeatDown {
			get;
			private set;
		}

		public int MaxVariety {
			get;
			private set;
		}

		public int CurrentVariety {
			get;
			private set;
		}

		public int MonthlyPlayCount {
			get;
			private set;
		}

		public int StayNeedPlayCount {
			get;
			private set;
		}

		/// <summary>
		/// Unix time of the stay deadline; ClassMatchNotification turns it into a DateTime through
		/// DateTimeUtils.FromUnixTime.
		/// </summary>
		public double StayLimitTime {
			get;
			private set;
		}

		#endregion

		/// <summary>
		/// Returns -1 when this snapshot is in a lower class than target and 1 when it is higher.
		/// Otherwise it returns the star difference: the same class with 5 and 3 stars gives 2.
		/// </summary>
		public int Compare (ImmutableClassMatchModel target)
		{
			if (IsClassDown (target)) {
				return -1;
			}
			if (IsClassUp (target)) {
				return 1;
			}
			return Star - target.Star;
		}

		public bool IsClassUp (ImmutableClassMatchModel target)
		{
			int cur = (int)ClassId;
			int oth = (int)target.ClassId;
			// A larger enum value counts as a higher class, so the declared order of ClassMatchId
			// decides the direction.
			int val = cur - oth;
			return val > 0;
		}

		public bool IsClassDown (ImmutableClassMatchModel target)
		{
			int cur = (int)ClassId;
			int oth = (int)target.ClassId;
			int val = cur - oth;
			return val < 0;
		}

		public bool HasChangeMasterCount (ImmutableClassMatchModel target)
		{
			// Only the current values are compared; max values and stars do not count.
			return target.CurrentBeatDown != CurrentBeatDown ||
				target.CurrentCombo != CurrentCombo ||
				target.CurrentControl != CurrentControl ||
				target.CurrentVariety != CurrentVariety;
		}

		public override string ToString ()
		{
			return string.Format ("[ImmutableClassMatchModel: ClassId={0}, ClassName={1}, Star={2}, MaxStar={3}, MaxCombo={4}, CurrentCombo={5}, MaxControl={6}, CurrentControl={7}, MaxBeatDown={8}, CurrentBeatDown={9}, MaxVariety={10}, CurrentVariety={11}, MonthlyPlayCount={12}, StayNeedPlayCount={13}, StayLimitTime={14}]", ClassId, ClassName, Star, MaxStar, MaxCombo, CurrentCombo, MaxControl, CurrentControl, MaxBeatDown, CurrentBeatDown, MaxVariety, CurrentVariety, MonthlyPlayCount, StayNeedPlayCount, StayLimitTime);
		}

		#region Functions

		private void Parse (JSONNode node)
		{
			// The id is upper-cased before the enum lookup, with UNKNOWN as the fallback.
			string paramClassId = ParseJSONValue<string> (node, "class_id", string.Empty).ToUpper();
			ClassId = ParseEnum<ClassMatchId> (paramClassId, ClassMatchId.UNKNOWN);
			// Unlike the other fields, a missing class_name stays null rather than empty.
			ClassName = ParseJSONValue<string> (node, "class_name", null);
			Star = ParseJSONValue<int> (node, "star", 0);
			MaxStar = ParseJSONValue<int> (node, "max_star", 0);
			IncreaseStar = ParseJSONValue<int> (node, "increase_star", 0);
			MaxCombo = ParseJSONValue<int> (node, "max_combo", 0);
			CurrentCombo = ParseJSONValue<int> (node, "combo", 0);
			MaxControl = ParseJSONValue<int> (node, "max_control", 0);
			CurrentControl = ParseJSONValue<int> (node, "control", 0);
			MaxBeatDown = ParseJSONValue<int> (node, "max_beat_down", 0);
			CurrentBeatDown = ParseJSONValue<int> (node, "beat_down", 0);
			MaxVariety = ParseJSONValue<int> (node, "max_variety", 0);
			CurrentVariety = ParseJSONValue<int> (node, "variety", 0);
			MonthlyPlayCount = ParseJSONValue<int> (node, "monthly_play_cnt", 0);
			StayNeedPlayCount = ParseJSONValue<int> (node, "stay_need_play_cnt", 0);
			StayLimitTime = ParseJSONValue<double> (node, "stay_limit_time", 0);
		}

		#endregion
	}
}
