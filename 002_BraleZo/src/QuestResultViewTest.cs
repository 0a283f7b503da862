/*
 * Shows the battle clear screen from canned data, without playing a battle. Once test setup is
 * ready, Initialize parses a fixed registration result and a rank-up sample into rewards and rank
 * info. It then loads the battle-end SWF bundles and hands over to ShowClearView, which creates
 * the clear view and shows it while the player panels slide out. The JSON builders hold sample
 * rank-up cases; Initialize reads Exp and RegistOut.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Dev;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;


public class QuestResultViewTest : MonoBehaviour
{
	private BattleResult Result;
	private bool IsFirstPlay;
	private bool IsRetryEnable;
	private bool IsEvent;
	/// <summary>
	/// Filled from the parsed result in Initialize; FstTmRewards stays empty, so the view gets no
	/// first-time rewards.
	/// </summary>
	List<Reward> Rewards = new List<Reward>();
	List<MutableCardModel> RewardCards = new List<MutableCardModel>();
	List<Reward> FstTmRewards = new List<Reward>();
	private RankUpInfo RankUpInfo;
	private string AreaName;
	private string StageName;
	/// <summary>
	/// Null until the first step of ShowClearView assigns it.
	/// </summary>
	private IDisplay clearView;
	private GameObject OtherCam;

    private void Start()
    {
		var testInit = new TestInitialize();
		// Initialize runs as the callback once TestInitialize reports it is ready.
		testInit.Ready(Initialize);
    }

	private void Initialize()
	{
		UnityEngine.Debug.LogError("Initialize");
		ApplicationSettings.GameMode = GameMode.PVP;
		
		UniSWFUtils.Initialize("2D Camera");
		// LOSE also means the bundle load below gets false as its win flag.
		Result = BattleResult.LOSE;
		IsFirstPlay = false;
		IsRetryEnable = false;
		IsEvent = true;
		AreaName = "エリアネーム";
		StageName = "ステージネーム";

		// RegistOut's text is parsed by SimpleJSON, and the reward list is derived from the
		// resulting model.
		ImmutableBattleResultModel model = new ImmutableBattleResultModel(SimpleJSON.JSON.Parse(RegistOut()));
		Rewards = MainBattleBridge.ConverReward(model);

		// A result without cards gives an empty list rather than null, so the Select below always
		// has a sequence.
		var cards = model.DistRewards.Cards ?? new List<ImmutableCardModel>();
		RewardCards = cards.Select(c => new MutableCardModel(c)).ToList();
		RankUpInfo = RankUpInfo.CreateFromJSON(SimpleJSON.JSON.Parse(Exp()));

		// Routine2.Lazy wraps a lambda, so ShowClearView is only called when that step is reached,
		// after the bundles are loaded.
		StartCoroutine(Routine2.Serial(
			BattleWarmup.InitializeSwfBundles_BattleEnd(Result == BattleResult.WIN,true),
			Routine2.Lazy(() => ShowClearView()))
		);
	}

	IEnumerator ShowClearView()
	{
		// The Show step sits inside Routine2.Lazy because C# evaluates clearView.Show() when the
		// expression is built; at that moment clearView is still null, since it is only assigned
		// when the first step runs.
		return Routine2.Serial(
			Routine2.Func(() =>
			{
				UniSWFUtils.StartInteraction();
				// The title joins area and stage as "{0} -{1}-", giving "エリアネーム -ステージネーム-" here.
				clearView = BattleClearView.Create(Result, IsFirstPlay, IsRetryEnable, IsEvent, Rewards, FstTmRewards, RankUpInfo, string.Format("{0} -{1}-", AreaName, StageName));
				ApplicationUtils.RemoveIndicator();
			}),
			Routine2.Parallel(
				Routine2.Lazy(() => Routine2.Serial(
						Routine2.Parallel(
							clearView.Show(),
							UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, true)
				))
			)
		));
	}

	/// <summary>
	/// Rank stays at 1 while exp rises from 8 to 10; the stat limits still differ before and after.
	/// </summary>
	private string Exp()
	{
		return @"
{
	""max_rank"":5,
	""rank_before"":1,
	""rank_after"":1,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1020,
	""max_cost_before"": 20,
	""max_cost_after"": 21,
	""max_friend_before"": 25,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 19
}
		";
	}

	/// <summary>
	/// Rank goes from 1 to 2 with exp 8 to 40 and every limit raised by one step.
	/// </summary>
	private string Exp1()
	{
		return @"
{
	""max_rank"":5,
	""rank_before"":1,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":40,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1020,
	""max_cost_before"": 20,
	""max_cost_after"": 21,
	""max_friend_before"": 25,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 19
}
		";
	}

	/// <summary>
	/// Rank reaches max_rank 2, with the stamina, cost, friend and box limits unchanged.
	/// </summary>
	private string Exp2()
	{
		return @"
{
	""max_rank"":2,
	""rank_before"":1,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1000,
	""max_cost_before"": 20,
	""max_cost_after"": 20,
	""max_friend_before"": 25,
	""max_friend_after"": 25,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}
		";
	}

	/// <summary>
	/// max_rank is 1 and exp stays at 8, so neither rank nor limits change.
	/// </summary>
	private string Exp3()
	{
		return @"
{
	""max_rank"":1,
	""rank_before"":1,
	""rank_after"":1,
	""exp_before"":8,
	""exp_after"":8,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1000,
	""max_cost_before"": 20,
	""max_cost_after"": 20,
	""max_friend_before"": 25,
	""max_friend_after"": 25,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}
		";
	}

	/// <summary>
	/// Rank drops from 3 to 2, with stamina, cost and friend limits lowered.
	/// </summary>
	private string Exp4()
	{
		return @"
{
	""max_rank"":5,
	""rank_before"":3,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1020,
	""max_stamina_after"": 1000,
	""max_cost_before"": 22,
	""max_cost_after"": 21,
	""max_friend_before"": 27,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}
		";
	}

	/// <summary>
	/// Sample registration result: before and after player stats with rank going from 5 to 6, two
	/// identical card entries, and stamina and exp table values.
	/// </summary>
	private string RegistOut()
	{
		return @"{
""curr_card_before"":230,
""curr_card_after"":230,
""exp_before"":216,
""exp_after:"":324,
""exp_progress_before"":30,
""exp_progress_after"":14,
""max_box_slot_before"":262,
""max_box_slot_after"":263,
""max_cost_before"":126,
""max_cost_after"":127,
""max_friend_before"":22,
""max_friend_after"":22,
""max_stamina_before"":24,
""max_stamina_after"":26,
""rank_before"":5,
""rank_after"":6,


""card"":[
	{
		""flag"": ""protect"",
		""is_busy"": ""true"",
		""get_time"": 1412660094000,
		""card_id"": ""d501"",
		""card_reference_no"": 263,
		""card_name"": ""ドラゴンゴッドタートル"",
		""card_name_en"": ""king dragon turtle"",
		""card_uqid"": ""1-1234"",
		""hash"": ""13-1410000000"",
		""desc"": """",
		""rarity"": 50,
		""element"": 3,
		""sale_price"": 400,
		""level"": 50,
		""exp"": 61021,
		""exp_progress"": 0,
		""curr_level_exp"": 61021,
		""next_level_exp"": 0,
		""hp"": 4661,
		""attack"": 2139,
		""max_level"": 50,
		""cost"": 15,
		""base_exp"": 250,
		""special_exp"": 50000,
		""evolution_card_id"": ""d903b"",
		""coefficient_need_power_up_gold"": 1.25
	},
	{
		""flag"": ""protect"",
		""is_busy"": ""true"",
		""get_time"": 1412660094000,
		""card_id"": ""d501"",
		""card_reference_no"": 263,
		""card_name"": ""ドラゴンゴッドタートル"",
		""card_name_en"": ""king dragon turtle"",
		""card_uqid"": ""1-1234"",
		""hash"": ""13-1410000000"",
		""desc"": """",
		""rarity"": 50,
		""element"": 3,
		""sale_price"": 400,
		""level"": 50,
		""exp"": 61021,
		""exp_progress"": 0,
		""curr_level_exp"": 61021,
		""next_level_exp"": 0,
		""hp"": 4661,
		""attack"": 2139,
		""max_level"": 50,
		""cost"": 15,
		""base_exp"": 250,
		""special_exp"": 50000,
		""evolution_card_id"": ""d903b"",
		""coefficient_need_power_up_gold"": 1.25
	}
]

""curr_stamina"":26,
""exp_table"":[ 179, 300, 463 ],
""is_friend"":""false"",
""max_rank"":150,
""max_stamina"":26,
""next_rank_exp"":139,
""recovery_speed"":300
}";
	}
}
