/*
 * Describes one battle stage. The area type, area number and Env come from the caller and are set
 * before Parse reads the stage fields from JSON. Missing fields default to empty strings, 0 or
 * UNKNOWN.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;


namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleStageModel : AppModel
	{
		public ImmutableBattleStageModel(BattleAreaType areaType, int areaNo, Env env, JSONNode jsonNode)
		{
			AreaType = areaType;
			AreaNo = areaNo;
			Env = env;
			Parse(jsonNode);
		}

		public string Id
		{
			get;
			private set;
		}

		public BattleFlag Flag
		{
			get;
			private set;
		}

		public int AreaNo
		{
			get;
			private set;
		}

		public int No
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public bool IsClear
		{
			get
			{
				// IsClear and IsNew both come from Flag, so both are false when "flag" is missing
				// and Flag is UNKNOWN.
				return Flag == BattleFlag.CLEARED;
			}
		}

		public bool IsNew
		{
			get
			{
				return Flag == BattleFlag.NEW;
			}
		}

		public int Stamina
		{
			get;
			private set;
		}

		public int ExtraBattleFrom
		{
			get;
			private set;
		}

		public int WavesWithExtra
		{
			get;
			private set;
		}
		public int Waves
		{
			get
			{
				// With no extra battle, ExtraBattleFrom is 0 and this returns every wave.
				// Otherwise it returns the waves before the extra battle. For example, "battle" 5
				// and "extra_battle_from" 4 give 3.
				return (ExtraBattleFrom == 0) ? WavesWithExtra : (ExtraBattleFrom - 1);
			}
		}

		public Env Env
		{
			get;
			private set;
		}

		/// <summary>
		/// 選択しているクエストエリアのタイプです
		/// </summary>
		public BattleAreaType AreaType
		{
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			Flag = ParseEnum<BattleFlag>(node, "flag", BattleFlag.UNKNOWN);

			Id = ParseJSONValue<string>(node, "stage_id", string.Empty);

			No = ParseJSONValue<int>(node, "stage_no", 0);

			Name = ParseJSONValue<string>(node, "stage_name", string.Empty);

			Stamina = ParseJSONValue<int>(node, "stamina", 0);

			// WavesWithExtra comes from "battle" and counts the extra battle too.
			WavesWithExtra = ParseJSONValue<int>(node, "battle", 0);

			ExtraBattleFrom = ParseJSONValue<int>(node, "extra_battle_from", 0);
		}
	}
}
