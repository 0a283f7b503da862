/*
 * Shows the battle clear screen from a fixed battle result and tears the battle systems down when
 * the scene ends. Start points the API subdomains at the "qa1-" prefix and parses registStr into
 * registerModel. It then runs one coroutine that waits, lays out the screen, loads the SWF and
 * asset bundles, and finally builds and shows the BattleClearView. The rewards, first-time rewards
 * and rank-up figures for that view are all read from registerModel, so the model must be parsed
 * before the last step. A mouse press on the view loads the QuestEnd scene, and OnDestroy then
 * releases the view, singletons, SWF state and bundles before forcing an asset unload and a
 * garbage collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Bridge;
using SimpleJSON;
using pumpkin.events;

public class QuestEndMain2 : MonoBehaviour
{
	/// <summary>
	/// Battle result JSON in which every value, numbers included, is a string. Paired
	/// _before/_after keys hold each stat on both sides of the battle: here rank goes from 28 to
	/// 29, exp from 60023 to 60188 and gold from 514138 to 515163. It has two evoitem entries and
	/// two card entries, and the cards differ only in card_uqid and hash.
	/// </summary>
	private static readonly string registStr = @"
{
    ""evoitem"": [
        {
            ""evoitem_id"": ""201"",
            ""count_before"": ""21"",
            ""count_after"": ""23"",
            ""evoitem_name"": ""カッパーインゴット"",
            ""rarity"": ""1""
        },
        {
            ""evoitem_id"": ""209"",
            ""count_before"": ""16"",
            ""count_after"": ""18"",
            ""evoitem_name"": ""ヒヒイロカネ鋼"",
            ""rarity"": ""1""
        }
    ],
    ""max_rank"": ""30"",
    ""exp_table"": [""57077"", ""62906""],
    ""rank_before"": ""28"",
    ""rank_after"": ""29"",
    ""max_cost_after"": ""148"",
    ""max_cost_before"": ""149"",
    ""exp_before"": ""60023"",
    ""exp_after"": ""60188"",
    ""max_friend_before"": ""15"",
    ""max_friend_after"": ""16"",
    ""exp_progress_before"": ""50"",
    ""exp_progress_after"": ""53"",
    ""curr_card_before"": ""125"",
    ""curr_card_after"": ""127"",
    ""next_rank_exp"": ""0"",
    ""max_box_slot_before"": ""128"",
    ""max_box_slot_after"": ""129"",
    ""max_stamina_before"": ""43"",
    ""max_stamina_after"": ""44"",
    ""gold_before"": ""514138"",
    ""gold_after"": ""515163"",
    ""vc_before"": ""88"",
    ""vc_after"": ""88"",
    ""card"": [{
        ""voice"": ""1"",
        ""flag"": ""new"",
        ""boss"": ""1"",
        ""deck_limit_count"": ""3"",
        ""get_time"": ""1443155250000"",
        ""base_exp"": ""30"",
        ""hp"": ""415"",
        ""type"": ""3"",
        ""card_name_en"": ""Kairos"",
        ""skill1"": {
            ""die"": ""4G"",
            ""no"": ""81"",
            ""method"": ""DefaultCalcMethod^ByPiecesOnBoard"",
            ""level"": ""1"",
            ""var"": {
                ""target"": ""self"",
                ""tribe"": ""god""
            },
            ""icon"": ""false"",
            ""birth"": ""3D"",
            ""cond"": ""HasTribe"",
            ""max_level"": ""1"",
            ""keep"": ""false"",
            ""name"": ""神の囁き"",
            ""id"": ""BF_SC5_1"",
            ""value"": {
                ""mlt"": ""1.1""
            },
            ""exec"": ""4D,4F"",
            ""desc"": ""攻撃力アップ：盤面に{tribe}駒が1体いるごとに攻撃する駒のATKが{mlt}倍になる""
        },
        ""special_exp"": ""0"",
        ""attack"": ""389"",
        ""exp"": ""0"",
        ""element"": ""1"",
        ""thumbnail"": ""1"",
        ""cost"": ""5"",
        ""card_uqid"": ""1-118528"",
        ""next_level_exp"": ""15"",
        ""level"": ""1"",
        ""exp_progress"": ""0"",
        ""sale_price"": ""300"",
        ""card_id"": ""g006"",
        ""coefficient_need_power_up_gold"": ""0.6"",
        ""max_level"": ""20"",
        ""card_name"": ""好機の神・カイロス"",
        ""is_busy"": ""false"",
        ""cv_rich"": ""false"",
        ""card_reference_no"": ""5"",
        ""curr_level_exp"": ""0"",
        ""root_card_id"": ""g006"",
        ""hash"": ""145-86-793216994"",
        ""is_first_get"": ""false"",
        ""rarity"": ""10"",
        ""wholebody"": ""1""
    }, {
        ""voice"": ""1"",
        ""flag"": ""new"",
        ""boss"": ""1"",
        ""deck_limit_count"": ""3"",
        ""get_time"": ""1443155250000"",
        ""base_exp"": ""30"",
        ""hp"": ""415"",
        ""type"": ""3"",
        ""card_name_en"": ""Kairos"",
        ""skill1"": {
            ""die"": ""4G"",
            ""no"": ""81"",
            ""method"": ""DefaultCalcMethod^ByPiecesOnBoard"",
            ""level"": ""1"",
            ""var"": {
                ""target"": ""self"",
                ""tribe"": ""god""
            },
            ""icon"": ""false"",
            ""birth"": ""3D"",
            ""cond"": ""HasTribe"",
            ""max_level"": ""1"",
            ""keep"": ""false"",
            ""name"": ""神の囁き"",
            ""id"": ""BF_SC5_1"",
            ""value"": {
                ""mlt"": ""1.1""
            },
            ""exec"": ""4D,4F"",
            ""desc"": ""攻撃力アップ：盤面に{tribe}駒が1体いるごとに攻撃する駒のATKが{mlt}倍になる""
        },
        ""special_exp"": ""0"",
        ""attack"": ""389"",
        ""exp"": ""0"",
        ""element"": ""1"",
        ""thumbnail"": ""1"",
        ""cost"": ""5"",
        ""card_uqid"": ""1-118529"",
        ""next_level_exp"": ""15"",
        ""level"": ""1"",
        ""exp_progress"": ""0"",
        ""sale_price"": ""300"",
        ""card_id"": ""g006"",
        ""coefficient_need_power_up_gold"": ""0.6"",
        ""max_level"": ""20"",
        ""card_name"": ""好機の神・カイロス"",
        ""is_busy"": ""false"",
        ""cv_rich"": ""false"",
        ""card_reference_no"": ""5"",
        ""curr_level_exp"": ""0"",
        ""root_card_id"": ""g006"",
        ""hash"": ""145-86-478682185"",
        ""is_first_get"": ""false"",
        ""rarity"": ""10"",
        ""wholebody"": ""1""
    }]
}
";
	
	
	/// <summary>
	/// Same shape as registStr, but rank is 30 on both sides and exp, cost, friend, box slot and
	/// stamina stay unchanged, while the card count and gold still change.
	/// </summary>
	private static readonly string registStr2 = @"
{
    ""evoitem"": [
        {
            ""evoitem_id"": ""201"",
            ""count_before"": ""21"",
            ""count_after"": ""23"",
            ""evoitem_name"": ""カッパーインゴット"",
            ""rarity"": ""1""
        },
        {
            ""evoitem_id"": ""209"",
            ""count_before"": ""16"",
            ""count_after"": ""18"",
            ""evoitem_name"": ""ヒヒイロカネ鋼"",
            ""rarity"": ""1""
        }
    ],
    ""max_rank"": ""30"",
    ""exp_table"": [""57077"", ""62906""],
    ""rank_before"": ""30"",
    ""rank_after"": ""30"",
    ""max_cost_after"": ""148"",
    ""max_cost_before"": ""148"",
    ""exp_before"": ""60023"",
    ""exp_after"": ""60023"",
    ""max_friend_before"": ""15"",
    ""max_friend_after"": ""15"",
    ""exp_progress_before"": ""50"",
    ""exp_progress_after"": ""50"",
    ""curr_card_before"": ""125"",
    ""curr_card_after"": ""127"",
    ""next_rank_exp"": ""0"",
    ""max_box_slot_before"": ""128"",
    ""max_box_slot_after"": ""128"",
    ""max_stamina_before"": ""43"",
    ""max_stamina_after"": ""43"",
    ""gold_before"": ""514138"",
    ""gold_after"": ""515163"",
    ""vc_before"": ""88"",
    ""vc_after"": ""88"",
    ""card"": [{
        ""voice"": ""1"",
        ""flag"": ""new"",
        ""boss"": ""1"",
        ""deck_limit_count"": ""3"",
        ""get_time"": ""1443155250000"",
        ""base_exp"": ""30"",
        ""hp"": ""415"",
        ""type"": ""3"",
        ""card_name_en"": ""Kairos"",
        ""skill1"": {
            ""die"": ""4G"",
            ""no"": ""81"",
            ""method"": ""DefaultCalcMethod^ByPiecesOnBoard"",
            ""level"": ""1"",
            ""var"": {
                ""target"": ""self"",
                ""tribe"": ""god""
            },
            ""icon"": ""false"",
            ""birth"": ""3D"",
            ""cond"": ""HasTribe"",
            ""max_level"": ""1"",
            ""keep"": ""false"",
            ""name"": ""神の囁き"",
            ""id"": ""BF_SC5_1"",
            ""value"": {
                ""mlt"": ""1.1""
            },
            ""exec"": ""4D,4F"",
            ""desc"": ""攻撃力アップ：盤面に{tribe}駒が1体いるごとに攻撃する駒のATKが{mlt}倍になる""
        },
        ""special_exp"": ""0"",
        ""attack"": ""389"",
        ""exp"": ""0"",
        ""element"": ""1"",
        ""thumbnail"": ""1"",
        ""cost"": ""5"",
        ""card_uqid"": ""1-118528"",
        ""next_level_exp"": ""15"",
        ""level"": ""1"",
        ""exp_progress"": ""0"",
        ""sale_price"": ""300"",
        ""card_id"": ""g006"",
        ""coefficient_need_power_up_gold"": ""0.6"",
        ""max_level"": ""20"",
        ""card_name"": ""好機の神・カイロス"",
        ""is_busy"": ""false"",
        ""cv_rich"": ""false"",
        ""card_reference_no"": ""5"",
        ""curr_level_exp"": ""0"",
        ""root_card_id"": ""g006"",
        ""hash"": ""145-86-793216994"",
        ""is_first_get"": ""false"",
        ""rarity"": ""10"",
        ""wholebody"": ""1""
    }, {
        ""voice"": ""1"",
        ""flag"": ""new"",
        ""boss"": ""1"",
        ""deck_limit_count"": ""3"",
        ""get_time"": ""1443155250000"",
        ""base_exp"": ""30"",
        ""hp"": ""415"",
        ""type"": ""3"",
        ""card_name_en"": ""Kairos"",
        ""skill1"": {
            ""die"": ""4G"",
            ""no"": ""81"",
            ""method"": ""DefaultCalcMethod^ByPiecesOnBoard"",
            ""level"": ""1"",
            ""var"": {
                ""target"": ""self"",
                ""tribe"": ""god""
            },
            ""icon"": ""false"",
            ""birth"": ""3D"",
            ""cond"": ""HasTribe"",
            ""max_level"": ""1"",
            ""keep"": ""false"",
            ""name"": ""神の囁き"",
            ""id"": ""BF_SC5_1"",
            ""value"": {
                ""mlt"": ""1.1""
            },
            ""exec"": ""4D,4F"",
            ""desc"": ""攻撃力アップ：盤面に{tribe}駒が1体いるごとに攻撃する駒のATKが{mlt}倍になる""
        },
        ""special_exp"": ""0"",
        ""attack"": ""389"",
        ""exp"": ""0"",
        ""element"": ""1"",
        ""thumbnail"": ""1"",
        ""cost"": ""5"",
        ""card_uqid"": ""1-118529"",
        ""next_level_exp"": ""15"",
        ""level"": ""1"",
        ""exp_progress"": ""0"",
        ""sale_price"": ""300"",
        ""card_id"": ""g006"",
        ""coefficient_need_power_up_gold"": ""0.6"",
        ""max_level"": ""20"",
        ""card_name"": ""好機の神・カイロス"",
        ""is_busy"": ""false"",
        ""cv_rich"": ""false"",
        ""card_reference_no"": ""5"",
        ""curr_level_exp"": ""0"",
        ""root_card_id"": ""g006"",
        ""hash"": ""145-86-478682185"",
        ""is_first_get"": ""false"",
        ""rarity"": ""10"",
        ""wholebody"": ""1""
    }]
}
";
	
	/// <summary>
	/// Parsed once in Start; GetRankUpInfo, GetRewards and GetFstTimeRewards read it when
	/// PlayEndAnimation builds the view.
	/// </summary>
	private ImmutableBattleResultModel registerModel;
	
	/// <summary>
	/// Assigned in PlayEndAnimation and released in OnDestroy.
	/// </summary>
	private BattleClearView clearView;
	
	private void Start()
	{
		// The three subdomains become qa1-api, qa1-match and qa1-ext, and UpdateAPIModeInstance is
		// called only after all three are set.
		const string HOST = "qa1-";
		ApplicationSettings.ApiSubDomain = HOST + "api";
		ApplicationSettings.MatchSubDomain = HOST + "match";
		ApplicationSettings.ExtSubDomain = HOST + "ext";
		
		ApplicationSettings.UpdateAPIModeInstance();
		
		UniSWFUtils.Initialize("2D Camera");
		
		// The resolution is set up here at once, while LayoutUtils.SetUp runs later as a coroutine
		// step after the half-second wait.
		LayoutUtils.InitScreenResolution();
		
		// Parsed before the coroutine starts, so registerModel is already set when the last step
		// calls the Get methods.
		registerModel = new ImmutableBattleResultModel(JSON.Parse(registStr));
		
		StartCoroutine(Routine.Serial(
			Routine.Wait(0.5f),
			Routine.Func(LayoutUtils.SetUp),
			AssetBundleUtils.InitializaSWF("embed@assets.swf"),
			AssetBundleUtils.InitializaSWF("embed@alert.swf"),
			AssetBundleUtils.Initialize(),
			AssetBundleUtils.InitializaSWF("battle@battleClear.swf"),
			Routine.Lazy(PlayEndAnimation)
		));
		
	}
	
	/// <summary>
	/// Releases the clear view and the battle-side systems one after another, then stops all
	/// coroutines and has Unity unload unreferenced assets and collect garbage.
	/// </summary>
	private void OnDestroy()
	{
		clearView.Destroy();
		// Clearing the field means this component no longer holds the view when the unload and
		// collection at the end run.
		clearView = null;
		
		// ログ表示系
		LogSenderUI.Destroy();
			
		// Anti-aliasing is switched off on every platform except Android; on Android the quality
		// setting is left as it is.
		if (Application.platform != RuntimePlatform.Android) {
			QualitySettings.antiAliasing = 0;
		}
		
		// SE
		BattleAudioBank.UnoadAll();
		
		PlayerUI.Dispose();
		EnemyUI.Destroy();
		BackstagePresentation.Destroy();
		
		CharaDetailPresentation.DestroyAll();
		
		BossAction.Destroy();
		
		PlayerAction.Destroy();
		
		SkillDisplayPresentation.Destroy();
		
		SkillPresentation.Destroy();
		
		ComboablePresentation.Dispose();

		WorldScene.DestroyWorld();
		
		LightsManager.Destroy();
		
		PieceAtlas.DestroyPlayerAtlas();
		PieceAtlas.DestroyOpponentAtlas();
		
		BattleWarmup.Destroy();
		
		ParticleManager.Destroy();
		
		Blink.DestroyEngine();
		
		NumberMCPool.Instance.ClearAll();
		
		BattleWarmup.Destroy();
		
		DeckRegistry.Instance.Destroy();
		PvP.Instance.Destroy();
		BuffRegistry.Destroy();
		BattleState.Destroy();
		
		MainBattleBridge.ClearAll();
		
		// removeAllChildren runs only when a stage exists; the material and loader calls below run
		// either way.
		if (UniSWFUtils.StageRef != null) {
			UniSWFUtils.StageRef.removeAllChildren();
		}
		UniSWFUtils.RemoveAllMaterials();
		UniSWFUtils.RefreshBuiltinResourceLoader();
		UniSWFUtils.StartInteraction();
			
		UniSWFUtils.ClearAllDynamicMaterials();
		
		// The SWF bundles and then every registered asset bundle are disposed, after the views,
		// pools and registries above have been destroyed.
		AssetBundleUtils.DisposeSwfBundleAll();
		AssetBundleRegistory.DisposeBundleAll(true);

		BraleZo.ReversiD.LinkageSWF.DisposeMain();

		// コルーチンをすべて消す
		UnityUtils.StopCoroutineAll();
		
		// プロジェクト単独動作チェック用。
		//	バトルシーン移動時にメモリ量確認
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Builds the clear view as a win with the rewards, first-time rewards and rank-up info taken
	/// from registerModel, titled "AreaName -StageName-". It returns the enumerator from Show so
	/// that the serial run waits on it.
	/// </summary>
	private IEnumerator PlayEndAnimation()
	{
		clearView = BattleClearView.Create(BattleResult.WIN, true, false, GetRewards(), GetFstTimeRewards(), GetRankUpInfo(), string.Format("{0} -{1}-", "AreaName", "StageName"));
	 	// Any mouse press on the view calls LoadNext.
	 	clearView.addEventListener(MouseEvent.MOUSE_DOWN, delegate {
			LoadNext();
		});
		
		return clearView.Show();
	}
	
	/// <summary>
	/// LoadLevelAsync replaces the current scene, which destroys this component and so triggers
	/// OnDestroy.
	/// </summary>
	private void LoadNext()
	{
		Application.LoadLevelAsync("QuestEnd");
	}
	
	/// <summary>
	/// Passes each before and after pair from registerModel in argument order: exp, rank, max
	/// stamina, max cost, max friend and max box slot, then max rank and the exp table. Only the
	/// exp values are cast to int.
	/// </summary>
	private RankUpInfo GetRankUpInfo()
	{
		return RankUpInfo.Create(
			(int)registerModel.Exp.Before,		(int)registerModel.Exp.After,
			registerModel.Rank.Before,			registerModel.Rank.After,
			registerModel.MaxStamina.Before,	registerModel.MaxStamina.After,
			registerModel.MaxCost.Before,		registerModel.MaxCost.After,
			registerModel.MaxFriend.Before,		registerModel.MaxFriend.After,
			registerModel.MaxBoxSlot.Before,	registerModel.MaxBoxSlot.After,
			registerModel.MaxRank,
			registerModel.ExpTable
		);
	}
	
	private List<Reward> GetRewards()
	{
		// An empty model yields a new empty list, never null; otherwise MainBattleBridge converts
		// the whole model into rewards.
		return registerModel.IsEmpty ? new List<Reward>() : MainBattleBridge.ConverReward(registerModel) ;
	}
	
	private List<Reward> GetFstTimeRewards()
	{
		// Same rule as GetRewards, but only FirstPlayReward is converted.
		return registerModel.IsEmpty ? new List<Reward>() : MainBattleBridge.ConverReward(registerModel.FirstPlayReward) ;
	}
	
}
