/*
 * Editable collection of a player's decks grouped by deck type, all built with one shared card
 * box. The overrides make the base parser create mutable card boxes and deck lists. Fetching a
 * deck list by type also rewrites the cost of every card in the shared box from that list's type
 * info. Only the first type fetched this way is applied, and mUpdatedCardBoxDeckType records it.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableCardDeckTypeListModel : ImmutableCardDeckTypeListModel
	{
		#region Properties
		/// <summary>
		/// Holds default(DeckType) until costs are applied, then the type whose costs the card box
		/// reflects.
		/// </summary>
		private DeckType mUpdatedCardBoxDeckType;

		public MutableCardBoxModel CardBox
		{
			get
			{
				return base.CardBox as MutableCardBoxModel;
			}
		}
		#endregion

		#region Constructors
		public MutableCardDeckTypeListModel(JSONNode node) : base(node)
		{
		}
		#endregion

		#region Instance Methods
		public List<MutableCardDeckModel> GetAllDecks()
		{
			var decks = new List<MutableCardDeckModel>();
			foreach (ImmutableCardDeckListModel model in mDeckDics.Values)
			{
				foreach (ImmutableCardDeckModel deck in model)
				{
					decks.Add(deck as MutableCardDeckModel);
				}
			}
			return decks;
		}

		public MutableCardDeckListModel GetDeckList(DeckType deckType)
		{
			// Looks up by the enum's name string, which is the key the string overload checks in
			// mDeckDics.
			return GetDeckList(deckType.ToString());
		}

		public MutableCardDeckListModel GetDeckList(string deckType)
		{
			if (mDeckDics.ContainsKey(deckType))
			{
				MutableCardDeckListModel result = mDeckDics[deckType] as MutableCardDeckListModel;
				// 自分の所持カード情報と、その場に存在するカードバトル専用デッキコストからカードのコストを更新する
				UpdateCardBoxByTypeInfo(result);
				return result;
			}
			return null;
		}
		public DeckType GetUpdatedCardBoxDeckType()
		{
			return mUpdatedCardBoxDeckType;
		}

		#endregion

		#region Functions
		protected override ImmutableCardBoxModel CreateCardBox(JSONNode node)
		{
			return new MutableCardBoxModel(node);
		}

		protected override ImmutableCardDeckListModel CreateDeckList(
			DeckType deckType,
			JSONNode node,
			ImmutableCardBoxModel cardBox
			)
		{
			return new MutableCardDeckListModel(deckType, node, cardBox as MutableCardBoxModel);
		}
		#endregion

	/**
	 * カードバトル専用デッキの場合は、コストが変わっている可能性があるため
	 * (*)カードのコスト値を上書きする
	 */
	private void UpdateCardBoxByTypeInfo (MutableCardDeckListModel deckList) {
		// Fetching the applied type again only logs an error. A deck list whose type equals
		// default(DeckType) also stops here, because the field starts at that value.
		if (mUpdatedCardBoxDeckType == deckList.Type) {
			UnityEngine.Debug.LogError ("既に" + deckList.Type + "で駒情報を更新済みです。");
			return;
		}
		// Once one type has been applied, any other type is refused, so costs from two types never
		// mix.
		if (mUpdatedCardBoxDeckType != default(DeckType)) {
			UnityEngine.Debug.LogError ("既に更新済みのため変更できません。このメソッドは現状、一度しか実行することができません。");
			UnityEngine.Debug.LogError (mUpdatedCardBoxDeckType + "の状態を反映した駒データです。");
			return;
		}
		if (deckList == null || deckList.TypeInfo == null) {
			return;
		}
		mUpdatedCardBoxDeckType = deckList.Type;

		foreach (MutableCardModel card in CardBox)
		{
			// Each card object in the shared box is changed in place to the cost for this type
			// info.
			int cost = DeckHelper.GetSpecialCost(deckList.TypeInfo, card);
			card.Cost = cost;
		}
	}
	}


}
