/*
 * A saved stock deck read from a summary JSON node. The cost, HP and attack totals come straight
 * from that node and replace the base class calculations, and the leader is kept as a separate
 * card object. ParseDetail later fills the card list and leader UqId from a detail node. Favorite
 * and comment can be changed locally without reparsing.
 */
using System;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class StockDeckModel : CardDeckModel, ICardDeck, IStockDeck
	{
		public StockDeckModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// DBで使用しているIDを参照
		/// スタックデッキ以外は0
		/// </summary>
		public int			Id						{ get; private set; }

		/// <summary>
		/// お気に入りかどうか
		/// </summary>
		public bool			Favorite				{ get; protected set; }

		/// <summary>
		/// デッキを作成した時刻
		/// </summary>
		public double		SaveTime				{ get; private set; }

		/// <summary>
		/// デッキにつけたコメント
		/// </summary>
		public string		Comment					{ get; protected set; }

		/// <summary>
		/// リーダーカード
		/// </summary>
		public ICard		LeaderCard				{ get; private set; }

		/// <summary>
		/// ユニット編成
		/// </summary>
		public DeckMaster	DeckMaster				{ get; private set; }

		#region Override
		/// <summary>
		/// These totals are fixed at parse time and do not follow later changes to the card list.
		/// </summary>
		private int			mAttackTotal			= 0;	// 最大攻撃力
		private int			mHPTotal				= 0;	// 最大体力
		private int			mCostTotal				= 0;	// 消費コスト
		
		public override int GetAttackTotal()
		{
			return mAttackTotal;
		}

		public override int GetHPTotal()
		{
			return mHPTotal;
		}
		
		public override int GetCostTotal()
		{
			return mCostTotal;
		}

		public override ImmutableCardModel GetLeaderCard()
		{
			// Null when the summary had no leader_card key.
			return (ImmutableCardModel) LeaderCard;
		}

		#endregion

		public void ChangeFavorite(bool newFavorite)
		{
			Favorite = newFavorite;
		}

		public void ChangeComment(string newComment)
		{
			Comment = newComment;
		}

		public void ParseDetail(JSONNode node)
		{
			// The existing list is cleared, so parsing the detail again replaces the cards instead
			// of appending.
			mList.Clear();
			LeaderCardUqId = ParseJSONValue<string>(node, "leader_card_uqid");

			if (node["card"] != null)
			{
				var cardNode = node["card"].AsArray;
				for (int i = 0, size = cardNode.Count; i < size; i++)
				{
					var card = CreateCard(cardNode[i]) as MutableCardModel;
					// card_uqid is read at the same index as card, so the arrays pair by position:
					// with 3 cards, card_uqid[0] to [2] are used.
					card.UqId = node["card_uqid"][i].Value;
					mList.Add(card);
			 	}
			}
		}

		private void Parse(JSONNode node)
		{
			Id					= ParseJSONValue<int>(node, "deck_id");
			// -1 when save_time is absent.
			SaveTime			= ParseJSONValue<double>(node, "save_time", -1d);
			Type				= ParseEnum<DeckType>(node, "deck_type", DeckType.NORMAL);
			// Type info follows the parsed type, which defaults to NORMAL.
			Info				= new DeckTypeInfoModel(Type);
			SetDeckName			(ParseJSONValue<string>(node, "name", string.Empty));
			Comment				= ParseJSONValue<string>(node, "comment", string.Empty);
			Favorite			= ParseJSONValue<bool>(node, "favorite");
			// LeaderCard stays null unless the summary includes leader_card.
			if (ValidateJSONValue(node, "leader_card"))
			{
				LeaderCard				= new ImmutableCardModel(node["leader_card"]);
			}
			DeckMaster			= ParseEnum(node, "deck_master", DeckMaster.UNKNOWN);
			mCostTotal			= ParseJSONValue<int>(node, "deck_cost");
			mHPTotal			= ParseJSONValue<int>(node, "total_hp");
			mAttackTotal		= ParseJSONValue<int>(node, "total_attack");
		}

	}
}
