/*
 * Scripts scripted battles from data and sets up one fixed mid-game board. A static constructor
 * loads a scenario JSON once; GetScenario looks up the current battle and turn in it and turns
 * that entry into a placement command. SetUpSituation places pieces and sets HP and the turn count
 * right away, then returns a chained routine that loads the piece atlases and sets up backstage,
 * characters and board-piece cards. The two HowToBattle methods reorder a deck or set its HP, then
 * register it in DeckRegistry for the battle id. The player deck should be set up first, because
 * the enemy HP for battle 2 depends on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Presentations;
using static BraleZo.ReversiD.Battles.Presentations.BackstagePresentation;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Common;
using System.Collections;


public static class BattleScenario
{
	/// <summary>
	/// Parsed scenario data, or null when the resource is missing. GetScenario expects sections
	/// with a "battle" list of {id, scenario:[{turn, card, turnOwner, col, row}]}.
	/// </summary>
	readonly static JSONNode json;
	/// <summary>
	/// One enemy line with action SHOCKED, parsed once when the class is initialized.
	/// </summary>
	public static readonly JSONArray OPENING_SERIF = JSON.Parse (@"[
 { ""type"":""enemy"",   ""serif"":""グァハハハ！そろそろ終わりにしてやろう"", ""action"":""SHOCKED""}]"
		).AsArray;
	public static readonly JSONArray ENDING_SERIF = JSON.Parse (@"[
 { ""type"":""enemy"",   ""serif"":""ぐぉ・・・！まさか・・わしが敗れるとは"", ""action"":""SHOCKED""}]"
		).AsArray;


	static BattleScenario ()
	{
		// The cast yields null when the resource is missing or is not a TextAsset, and the early
		// return then leaves json null.
		var text = Resources.Load ("Jsons/senario") as TextAsset;

		if (text == null) {
			return;
		}

		json = JSON.Parse (text.text);
	}



	public static IPlaceCommand GetScenario (GameMaster gameMaster)
	{
		// When IsGameModeFirstPlay is false the "tutorial" section is read, and when it is true
		// the "firstPlay" section is read.
		var s = !ApplicationSettings.IsGameModeFirstPlay ? json ["tutorial"] : json ["firstPlay"];
		var turn = gameMaster.TurnCount;
		var battleId = gameMaster.Battle.BattleID;
		// Only the first battle node whose id matches is used, so later duplicates are ignored.
		var battleData = s ["battle"].Childs.FirstOrDefault (node => node ["id"].AsInt == battleId);
		if (battleData == null) {
			throw new Exception (string.Format ("battle<<{0}>>'s not found in scenario of {1}.",
				battleId, ApplicationSettings.GameMode));
		}

		// Turns are matched exactly against TurnCount, so a turn with no entry throws rather than
		// falling back.
		var turnData = battleData ["scenario"].Childs.FirstOrDefault (node => node ["turn"].AsInt == turn);
		if (turnData == null) {
			throw new Exception (string.Format ("turn<<{0}>>'s not found in scenario of {1}.",
				turn, ApplicationSettings.GameMode));
		}

		ICard card = null;
		MutableDeckModel deck;
		// A turn entry without a card key leaves card null, and the command then places a piece
		// with no card id.
		if (turnData ["card"] != null) {
			var cardId = turnData ["card"].Value;
			deck = turnData ["turnOwner"].Value == "self" ? gameMaster.PlayersDeck : gameMaster.OpponentsDeck;
			// With "any", the card at index 0 of the chosen deck's backstage is used instead of a
			// lookup by id.
			if (cardId == "any") {
				var c = deck.BackStage.Entries [0];
				card = c;
			} else {
				card = deck.AllCards.FirstOrDefault (c => c.Id == cardId);
			}
			if (card == null) {
				throw new Exception (string.Format ("card<<{0}>>'s not found in deck {1}.",
					cardId, deck));
			}
		}
		var command = new PlaceCommand ();
		command.Place (turnData ["col"].AsInt, turnData ["row"].AsInt, card != null ? card.UqId : null);
		return command;
	}






	// 最初か遊びで使うデッキの生成
	public static ImmutableDeckModel BuildFirstPlayDeck ()
	{
		var text = Resources.Load ("Jsons/firstplay_deck_player") as TextAsset;
		var json = JSONNode.Parse (text.text) as JSONArray;
		return ImmutableDeckModel.InitializeWithJSON (json);
	}

	public static ImmutableDeckModel BuildEnemyDeck ()
	{
		var text = Resources.Load ("Jsons/firstplay_deck_enemy") as TextAsset;
		var json = JSONNode.Parse (text.text) as JSONArray;
		return ImmutableDeckModel.InitializeWithJSON (json);
	}

	/// <summary>
	/// This is not an iterator, so the pieces, HP and turn count below are applied as soon as the
	/// method is called. Only the returned routine defers the rest.
	/// </summary>
	public static IEnumerator SetUpSituation (GameMaster gameMaster)
	{
		DevTools.SetPiece (gameMaster, Region.BLACK, 0, 0);
		DevTools.SetPiece (gameMaster, Region.BLACK, 1, 0);
		DevTools.SetPiece (gameMaster, Region.WHITE, 3, 0);
		DevTools.SetPiece (gameMaster, Region.BLACK, 1, 1);
		DevTools.SetPiece (gameMaster, Region.BLACK, 2, 1);
		DevTools.SetPiece (gameMaster, Region.WHITE, 3, 1);
		DevTools.SetPiece (gameMaster, Region.BLACK, 4, 1);
		DevTools.SetPiece (gameMaster, Region.BLACK, 0, 2);
		DevTools.SetPiece (gameMaster, Region.WHITE, 1, 2);
		DevTools.SetPiece (gameMaster, Region.WHITE, 2, 2);
		DevTools.SetPiece (gameMaster, Region.WHITE, 3, 2);
		DevTools.SetPiece (gameMaster, Region.WHITE, 0, 3);
		DevTools.SetPiece (gameMaster, Region.BLACK, 1, 3);
		DevTools.SetPiece (gameMaster, Region.BLACK, 2, 3);
		DevTools.SetPiece (gameMaster, Region.WHITE, 4, 3);
		DevTools.SetPiece (gameMaster, Region.WHITE, 5, 3);
		DevTools.SetPiece (gameMaster, Region.WHITE, 0, 4);
		DevTools.SetPiece (gameMaster, Region.WHITE, 2, 4);
		DevTools.SetPiece (gameMaster, Region.BLACK, 3, 4);
		DevTools.SetPiece (gameMaster, Region.BLACK, 4, 4);
		DevTools.SetPiece (gameMaster, Region.BLACK, 5, 4);
		DevTools.SetPiece (gameMaster, Region.BLACK, 1, 5);
		DevTools.SetPiece (gameMaster, Region.BLACK, 2, 5);
		DevTools.SetPiece (gameMaster, Region.BLACK, 3, 5);
		DevTools.SetPiece (gameMaster, Region.BLACK, 5, 5);

		gameMaster.PlayersDeck.CurrentHP = 6610;
		gameMaster.OpponentsDeck.CurrentHP = 8290;
		PlayerUI.Instance.Hpbar.Update_WithoutAnim (gameMaster.PlayersDeck.CurrentHP);
		EnemyUI.Instance.Hpbar.Update_WithoutAnim (gameMaster.OpponentsDeck.CurrentHP);

		gameMaster.TurnCount = 11;

		Debug.Log (string.Format ("[Time] {0:hh:mm:ss.fff} ダミー生成", DateTime.Now));

		Texture2D atlas_player = null;
		Texture2D atlas_enemy = null;
		// Order matters: the atlas textures are held in the captured locals and are only assigned
		// once the bundle routine has run, so InitializeAtlases must come after it.
		return Routine2.Serial (
				BattleWarmup.WarmUp (),
				Routine2.Func (() => {
				UnityEngine.Debug.Log (string.Format ("[Time] {0:hh:mm:ss.fff} warmup 完了", DateTime.Now));
			}),
			PieceAtlas.GetFirstPlayAtlasBundle ((tex1, tex2) => {
				atlas_player = tex1;
				atlas_enemy = tex2;
			}),
			Routine2.Func (() => {
				PieceAtlas.InitializeAtlases (atlas_player, atlas_enemy, gameMaster.PieceAtlasDifference);
				// Atlas maps are built from the decks registered under id 1, not from the decks in
				// gameMaster.
				gameMaster.PieceAtlasDifference.InitializeAtlasMap(PlayerType.PLAYER, 
					DeckRegistry.Instance.PlayersDecks[1].AllCards, true);
				gameMaster.PieceAtlasDifference.InitializeAtlasMap(PlayerType.OPPONENT, 
					DeckRegistry.Instance.EnemysDecks[1].AllCards, true);
				PieceAtlas.SetVisible (gameMaster.Battle.BattleID, false);
			}),
			Routine2.Func (() => {
				UnityEngine.Debug.Log (string.Format ("[Time] {0:hh:mm:ss.fff} atlas 完了", DateTime.Now));
			}),
			Routine2.Parallel (
				PlayerBS.UpdateBackstage (gameMaster.Battle, Region.WHITE, gameMaster.PlayersDeck.BackStage.AllEntries, false),
				EnemyBS.UpdateBackstage (gameMaster.Battle, Region.BLACK, gameMaster.OpponentsDeck.BackStage.AllEntries, false),
				Setup_Garp (gameMaster),
				Setup_BoardPieces (gameMaster),
				Routine2.Func (() => {
				var disposedCard = gameMaster.PlayersDeck.BackStage.ForceSubmit (2);
				PlayerUI.Instance.RemoveBackStagePiece (disposedCard.UqId);
				var disposedCard2 = gameMaster.OpponentsDeck.BackStage.ForceSubmit (1);
				EnemyUI.Instance.RemoveBackStagePiece (disposedCard2.UqId);
			})
			),
			Routine2.Func (() => {
				UnityEngine.Debug.Log (string.Format ("[Time] {0:hh:mm:ss.fff} 手駒セットアップ 完了", DateTime.Now));
			})
		);
	}

	/// <summary>
	/// Routine2.Lazy gets a lambda, so the deck lookup and the asset-pool call happen when Lazy
	/// invokes it, not when Setup_Garp is called.
	/// </summary>
	public static IEnumerator Setup_Garp (GameMaster gameMaster)
	{
		return Routine2.Lazy (() => 
			Routine2.Serial (
		DevTools.CreateCharaAssetPool (gameMaster.Battle.BattleID, gameMaster.OpponentsDeck.AllCards.FirstOrDefault (card => card.Id == "e807b"), Region.BLACK, false, false)
		));
	}


	public static IEnumerator Setup_BoardPieces (GameMaster gameMaster)
	{
		// The six cards are found and taken out of RestCards before they are placed. The same card
		// therefore cannot also be drawn later.
		return Routine2.Lazy (() => {
			var card_0 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault (card => card.Id == "e809b") as ImmutableCardModel;
			gameMaster.OpponentsDeck.RestCards.Remove (card_0); // 山札に含まれているので削除
	
			var card_1 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault (card => card.Id == "e804b") as ImmutableCardModel;
			gameMaster.OpponentsDeck.RestCards.Remove (card_1); // 山札に含まれているので削除
	
			var card_2 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault (card => card.Id == "e801b") as ImmutableCardModel;
			gameMaster.OpponentsDeck.RestCards.Remove (card_2); // 山札に含まれているので削除
	
			// プレイヤー用
			var card_P0 = gameMaster.PlayersDeck.AllCards.FirstOrDefault (card => card.Id == "g807b") as ImmutableCardModel;
			gameMaster.PlayersDeck.RestCards.Remove (card_P0);
	
			var card_P1 = gameMaster.PlayersDeck.AllCards.FirstOrDefault (card => card.Id == "d804b") as ImmutableCardModel;
			gameMaster.PlayersDeck.RestCards.Remove (card_P1);

			var card_P2 = gameMaster.PlayersDeck.AllCards.FirstOrDefault (card => card.Id == "d805b") as ImmutableCardModel;
			gameMaster.PlayersDeck.RestCards.Remove (card_P2);

			// The three opponent cards go on BLACK and the three player cards on WHITE. Only the
			// WHITE calls pass the extra true flag.
			return Routine2.Serial (
				Routine2.Parallel (
					DevTools.SetPieceWithChara (gameMaster, Region.BLACK, card_0, 2, 0),
					DevTools.SetPieceWithChara (gameMaster, Region.BLACK, card_1, 5, 0),
					DevTools.SetPieceWithChara (gameMaster, Region.BLACK, card_2, 1, 4),
					DevTools.SetPieceWithChara (gameMaster, Region.WHITE, card_P0, 4, 0, true),
					DevTools.SetPieceWithChara (gameMaster, Region.WHITE, card_P1, 0, 1, true),
					DevTools.SetPieceWithChara (gameMaster, Region.WHITE, card_P2, 0, 5, true)
				),
				Routine2.Func (() => UnityEngine.Debug.Log (string.Format ("[Time] {0:hh:mm:ss.fff} 盤面駒キャラセットアップ完了", DateTime.Now)))
			);
		});
	}

	/// <summary>
	/// Arranges the player's backstage, which always ends with exactly four entries, and the top of
	/// RestCards for battles 1 and 2. Any other battle id registers the deck unchanged.
	/// </summary>
	public static void SetUpHowToBattleSituation_PlayersDeck (MutableDeckModel deck, int battleId)
	{
		// The list is changed in place, so every Remove and Insert below changes the deck's own
		// backstage.
		var cardList = deck.BackStage.AllEntries;
		if (battleId == 1) {
			var cardA = GetEntriCard_A (deck.AllCards);
			if (cardA == null)
				throw new Exception ("条件Aの駒がない\n" + deck);
			
			var cardB = GetEntriCard_B (deck.AllCards);
			if (cardB == null)
				throw new Exception ("条件Bの駒がない\n" + deck);
			
			var cardC = GetEntriCard_C (deck.AllCards);
			if (cardC == null)
				throw new Exception ("条件Cの駒がない\n" + deck);
			
			if (cardList.Contains (cardA))
				cardList.Remove (cardA);
			if (cardList.Contains (cardB))
				cardList.Remove (cardB);
			cardList.Remove (cardC);
			deck.RestCards.Remove (cardA);
			deck.RestCards.Remove (cardB);
			// Example: backstage [X,A,Y,Z] and rest [R1,B,C,R2] become [X,A,B,Y,Z] after these
			// inserts. C then moves to give rest [C,R1,R2], and the trim loop moves Z to give
			// [X,A,B,Y] and [C,R1,R2,Z].
			cardList.Insert (1, cardA);
			cardList.Insert (2, cardB);
		
			if (deck.RestCards.Contains (cardC))
				deck.RestCards.Remove (cardC);
			// C is put at index 0 of RestCards, ahead of the cards already there.
			deck.RestCards.Insert (0, cardC);

			// Surplus entries are taken from the end of the backstage and appended to the end of
			// RestCards, so C stays at index 0.
			while (cardList.Count > 4) {
				var card = cardList.Last ();
				cardList.Remove (card);
				deck.RestCards.Add (card);
			}
			// If card C came out of the backstage along with A and B, the list is refilled from the
			// bottom of the rest pile, so C stays on top.
			while (cardList.Count < 4) {
				var card = deck.RestCards.Last ();
				deck.RestCards.Remove (card);
				cardList.Add (card);
			}
		} else if (battleId == 2) {
			var cardD = GetEntriCard_D (deck.AllCards);
			if (cardD == null)
				throw new Exception ("条件Dの駒がない\n" + deck);

			var cardE = GetEntriCard_E (deck.AllCards);
			if (cardE == null)
				throw new Exception ("条件Eの駒がない\n" + deck);

			var cardF = GetEntriCard_F (deck.AllCards);
			if (cardF == null)
				throw new Exception ("条件Fの駒がない\n" + deck);
			
			if (cardList.Contains (cardD))
				cardList.Remove (cardD);
			if (deck.RestCards.Contains (cardD))
				deck.RestCards.Remove (cardD);
			// D is inserted at index 2 of the backstage. F and E are then each inserted at index 0
			// of RestCards, in that order, so E ends up first and F second.
			cardList.Insert (2, cardD);
					
			if (cardList.Contains (cardF))
				cardList.Remove (cardF);
			if (deck.RestCards.Contains (cardF))
				deck.RestCards.Remove (cardF);
			deck.RestCards.Insert (0, cardF);
	
			if (cardList.Contains (cardE))
				cardList.Remove (cardE);
			if (deck.RestCards.Contains (cardE))
				deck.RestCards.Remove (cardE);
			deck.RestCards.Insert (0, cardE);


			// This uses the same trim-and-refill rule as battle 1, and it leaves E and F at the
			// front of RestCards.
			while (cardList.Count > 4) {
				ICard card = cardList.Last ();
				cardList.Remove (card);
				deck.RestCards.Add (card);
			}
			while (cardList.Count < 4) {
				ICard card = deck.RestCards.Last ();
				deck.RestCards.Remove (card);
				cardList.Add (card);
			}
		}
		// The deck is registered for this battle id even when no branch above has changed it.
		DeckRegistry.Instance.Replace (PlayerType.PLAYER, battleId, deck);
	}
	

	/// <summary>
	/// Sets the opponent's total HP and fills current HP to it, then registers the deck.
	/// </summary>
	public static void SetUpHowToBattleSituation_EnemysDeck (MutableDeckModel opDeck, int battleId)
	{
		if (battleId == 1) {
			opDeck.SetOriginalTotalHP (1000);
			opDeck.CurrentHP = opDeck.TotalHP;
		} else if (battleId == 2) {
			// Reads the player deck registered under id 2 at call time, so it uses the arranged
			// deck only if the player-deck setup ran first.
			var playerDeck = DeckRegistry.Instance.GetDeck (PlayerType.PLAYER, 2);
			// Example: a GOD leader gives 700, a DEMON leader gives 900, and any other tribe gives
			// 1100.
			opDeck.SetOriginalTotalHP (playerDeck.Leader.Tribe == Tribe.GOD ? 700 : (playerDeck.Leader.Tribe == Tribe.DEMON ? 900 : 1100));
			opDeck.CurrentHP = opDeck.TotalHP;
		}
		DeckRegistry.Instance.Replace (PlayerType.OPPONENT, battleId, opDeck);
	}

	static ICard GetEntriCard_A (IEnumerable<ICard> cards)
	{
		// Matches the first card whose primary and secondary skills both have the id
		// "NullSkillDef".
		return cards.FirstOrDefault (c => c.Skill_Primary.Id == "NullSkillDef" && c.Skill_Secondary.Id == "NullSkillDef");
	}

	static ICard GetEntriCard_B (IEnumerable<ICard> cards)
	{
		return cards.FirstOrDefault (c => c.Skill_Primary.Id == "HL_SC2_1");
	}

	static ICard GetEntriCard_C (IEnumerable<ICard> cards)
	{
		// Matches the first card whose primary skill is either of the two listed ids. The
		// secondary skill is not checked.
		return cards.FirstOrDefault (c => c.Skill_Primary.Id == "DMG_SC7_2" || c.Skill_Primary.Id == "DMG_SC7_1");
	}


	static ICard GetEntriCard_D (IEnumerable<ICard> cards)
	{
		// && binds tighter than ||, so this accepts three separate primary/secondary skill pairs.
		return cards.FirstOrDefault (c => c.Skill_Primary.Id == "BF_S1_4" && c.Skill_Secondary.Id == "DMG_SC1_2" ||
			c.Skill_Primary.Id == "BF_S1_2" && c.Skill_Secondary.Id == "DMG_SC7_1" ||
			c.Skill_Primary.Id == "BF_S1_3" && c.Skill_Secondary.Id == "DMG_SC7_1");
	}

	static ICard GetEntriCard_E (IEnumerable<ICard> cards)
	{
		// Matches on the primary skill alone, with any one of the three ids.
		return cards.FirstOrDefault (c => c.Skill_Primary.Id == "BF_SC5_1" ||
			c.Skill_Primary.Id == "BF_SC5_2" ||
			c.Skill_Primary.Id == "BF_SC6_1");
	}

	static ICard GetEntriCard_F (IEnumerable<ICard> cards)
	{
			// Only the primary skill id is checked.
			return cards.FirstOrDefault (c => c.Skill_Primary.Id == "BF_A1_1");
	}
}
