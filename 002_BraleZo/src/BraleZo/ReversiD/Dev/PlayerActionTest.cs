/*
 * Boots the battle UI in a test scene and draws an on-screen button panel that fires battle UI
 * actions at the player side and the boss. Start hands Initialize to TestInitialize as a callback.
 * Initialize sets the API mode, the UniSWF camera and a low frame rate, then runs one ordered
 * coroutine chain. The chain loads the SWF bundles, creates PlayerUI and EnemyUI, draws the boss,
 * and creates and wires the two chat views. After that, OnGUI lays out rows of buttons, and most
 * of them start the same action coroutine on both PlayerAction and BossAction.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;

using pumpkin.display;
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Battles.Views;

using BraleZo.ReversiD.Battles.Presentations;
namespace BraleZo.ReversiD.Dev
{
	public class PlayerActionTest : MonoBehaviour
	{
		void Start()
		{
			Debug.LogError("Start");
			// 初期化
			TestInitialize load = new TestInitialize();

			// Setup goes no further here, because Initialize only runs when TestInitialize invokes
			// the callback it was given.
			load.Ready(Initialize);
		}

		void Initialize()
		{
			// システム
			Common.ApplicationSettings.UpdateAPIModeInstance();

			// UniSWFUtils
			Utils.UniSWFUtils.Initialize("2D Camera");


			//FPS
			Presentations.FPSManager.ChangeFPS(FPS.LOW);

			// The steps are listed in the order they depend on each other. The UI step comes after
			// the SWF bundle loads, and the chat step reads PlayerUI.Instance and
			// EnemyUI.Instance, so it must come after the step that creates those UIs.
			StartCoroutine(Routine2.Serial(new IEnumerator[]
			  {
					  // ベーススワフファイルのロード
				 BattleWarmup.InitializeSwfBundles_PreBattleCommon(),
				 BattleWarmup.InitializeSwfBundles_BattleCommon(),
				 BattleWarmup.InitializeSwfBundles_PvPCommon(),
				 BattleWarmup.InitializeSwfBundles_PvPStart(),

				 Routine2.Func(() =>
				 {
					 // バトルUI
					 PlayerUI player = PlayerUI.Create();
					 // Anchors the player UI at the horizontal centre and the bottom edge of the
					 // screen: on a 1080x1920 screen it sits at (540, 1920).
					 player.x = Screen.width / 2;
					 player.y = Screen.height;
					 player.Env = Env.HELL;
					
					 // エネミーUI
					 EnemyUI enemy = EnemyUI.Create();
					 // Only x is set here, so the enemy UI keeps its default y. The enemy chat
					 // view below copies that y.
					 enemy.x = Screen.width / 2;
					 enemy.Env = Env.HEAVEN;
					 enemy.Mode = GameMode.QUEST;
					 enemy.StageName = "ステージネーム";
					 enemy.BossName = "狩猟神・アタランテ";

					 // バトルアクションパーティクル
					 BattleUIParticle.Initialize();
				 }),

					// ボスキャラ
				 Routine2.Lazy(() =>
				 {
					 // The call sits inside a lambda, so it is not evaluated while the array is
					 // built. The array is built before the earlier step has created EnemyUI.
					 return EnemyUI.Instance.DrawBoss("g001");
				 }),

					// チャットビュー
				 Routine2.Func(() =>
				 {
					 // プレイヤー用
					 ChatView playerChatView = ChatView.CreatePlayersChatView();
					 playerChatView.x = Screen.width / 2;
					 // Each chat view takes the y of the UI it belongs to, so it is placed over
					 // that side's UI.
					 playerChatView.y = PlayerUI.Instance.y;

					 // エネミー用
					 ChatView enemyChatView = ChatView.CreateEnemyChatView();
					 enemyChatView.x = Screen.width / 2;
					 enemyChatView.y = EnemyUI.Instance.y;

					 // チャットアクション
					 PlayerChatAction.Initialize(playerChatView, PlayerUI.Instance, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerGuide"));

					 // The enemy chat action gets the "enemyGuide" clip from the enemy UI linkage,
					 // mirroring the player call above.
					 EnemyChatAction.Initialize(enemyChatView, EnemyUI.Instance, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_ENEMY_UI, "enemyGuide"));
					
				 }),
			  }));
		}

		/// <summary>
		/// Loads a TextAsset from Resources by path and parses it with SimpleJSON. The as-cast
		/// yields null both when nothing is found and when the asset is not text, and both cases
		/// throw.
		/// </summary>
		JSONNode GetCharaJSON(string path)
		{
			var text = Resources.Load(path) as TextAsset;

			if (text == null)
			{
				throw new System.Exception("failed loading json.");
			}

			return SimpleJSON.JSON.Parse(text.text);
		}

		/// <summary>
		/// Picks a random entry of json2, reads its card_id, and returns the json node whose id
		/// equals it. If there is no match, it calls itself again with a fresh random pick. json2
		/// must be non-empty, or ElementAt throws.
		/// </summary>
		JSONNode GetRandomCharaOne(JSONNode json, JSONNode json2)
		{
			System.Random rand = new System.Random();
			int index = rand.Next(json2.Count);

			var chara = json2.Childs.ElementAt(index);

			String charaId = chara["card_id"].Value;

			var result = json.Childs.FirstOrDefault(node =>
			{
				// Ids are compared as strings, so "1" and "01" count as different ids.
				return node["id"].Value == charaId;
			});

			if (result != null)
			{
				return result;
			}

			return GetRandomCharaOne(json, json2);
		}

		IEnumerator BuildPiece(JSONNode chara, int i)
		{
			// Adds a backstage piece with fixed values, using a new GUID in two of its id slots
			// and passing i as the last argument. It then returns the thumbnail build followed by
			// the show, to be run in that order.
			var piece = PlayerUI.Instance.AddBackStagePiece(Region.BLACK, "g001", string.Empty, System.Guid.NewGuid().ToString(), Tribe.DEMON, false, false, 1, "0", 0, 0, System.Guid.NewGuid().ToString(), "0", 0, 0, 1000, 1f, 1f, i);
		
			return Routine2.Serial(new IEnumerator[]
			{
				piece.BuildTumbnail(),
					piece.Show(0f, false, false),
			  });
		}


		/// <summary>
		/// OnGUI runs on every GUI event, so the layout is recomputed and the clicks are tested
		/// each time. Rows are 5% of the screen height and start at 15%: on a 1920-high screen they
		/// are 96 px tall, starting at y 288.
		/// </summary>
		void OnGUI()
		{
			var style = MockGUI.GetButtonStyle(12);

			// いっぱい押せるぞ
			int width = Screen.width;
			int height = Screen.height;

			float currentHeight = height * 0.15f;
			// Despite the name, this is a quarter of the width. Button x positions of 0, 1, 2 and
			// 3 times it fit four buttons per row.
			int halfWidth = width / 4;
			float actionButtonHeight = height * 0.05f;

			GUI.Label(new Rect(10, currentHeight, width, actionButtonHeight), "共通アクション");
			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "ダメージ小", style))
			{
				// Two separate coroutines are started, so the player and the boss play the action
				// at the same time.
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.DAMAGE_WEAK));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.DAMAGE_WEAK));

			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "ダメージ中", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.DAMAGE_NORMAL));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.DAMAGE_NORMAL));
			}

			if (GUI.Button(new Rect(halfWidth * 2, currentHeight, halfWidth, actionButtonHeight), "ダメージ大", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.DAMAGE_HEAVY));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.DAMAGE_HEAVY));
			}

			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "効果減少", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.EFFECT_DECREASE));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.EFFECT_DECREASE));
			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "効果上昇", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.EFFECT_INCREASE));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.EFFECT_INCREASE));
			}

			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "hp50", style))
			{
				// Passes an HP fraction to each side's blink routine. The "stop" button below ends
				// the blinking.
				StartCoroutine(PlayerAction.BlinkByHPPer(0.49f));
				StartCoroutine(BossAction.BlinkByHPPer(0.49f));
			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "hp25", style))
			{
				StartCoroutine(PlayerAction.BlinkByHPPer(0.24f));
				StartCoroutine(BossAction.BlinkByHPPer(0.24f));
			}

			if (GUI.Button(new Rect(halfWidth * 2, currentHeight, halfWidth, actionButtonHeight), "stop", style))
			{
				// Stopping is a plain call rather than a coroutine, so it takes effect within this
				// GUI pass.
				PlayerAction.StopBlinkBS();
				BossAction.StopBlinkBS();
			}

			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "win", style))
			{
				StartCoroutine(PlayerUI.Instance.Win());
			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "lose", style))
			{
				StartCoroutine(PlayerUI.Instance.Lose());
				// Losing also plays DIE on the boss, while "win" acts on the player UI alone.
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.DIE));
			}

			// Advancing by two rows leaves a blank row before the next section's label.
			currentHeight += actionButtonHeight * 2;


			GUI.Label(new Rect(10, currentHeight, width, actionButtonHeight), "チャットアクション");
			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "話す", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.TALK));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.TALK));
			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "さげ", style))
			{
				StartCoroutine(PlayerAction.DoExec(Common.BattleUIAction.DOWN));
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.DOWN));
			}

			currentHeight += actionButtonHeight * 2;


			GUI.Label(new Rect(10, currentHeight, width, actionButtonHeight), "ボスセリフアクション");
			currentHeight += actionButtonHeight;

			if (GUI.Button(new Rect(0, currentHeight, halfWidth, actionButtonHeight), "ショック", style))
			{
				// This section fires boss-only reactions, so no PlayerAction call accompanies
				// these buttons.
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.SHOCKED));
			}

			if (GUI.Button(new Rect(halfWidth * 1, currentHeight, halfWidth, actionButtonHeight), "うなずく", style))
			{
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.NOD));
			}

			if (GUI.Button(new Rect(halfWidth * 2, currentHeight, halfWidth, actionButtonHeight), "みなぎる", style))
			{
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.RECOVERY));
			}

			if (GUI.Button(new Rect(halfWidth * 3, currentHeight, halfWidth, actionButtonHeight), "くびをふる", style))
			{
				StartCoroutine(BossAction.DoExec(Common.BattleUIAction.WAGGLE));
			}
		}
	}
}
