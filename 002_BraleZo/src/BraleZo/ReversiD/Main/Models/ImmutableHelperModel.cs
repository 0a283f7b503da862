/*
 * Helper deck model that maps each of three tribes to at most one helper card, parsed from the
 * JSON keys god, evil and dragon. Lookups and IsExist go through the tribe slot and compare unique
 * ids. The mutable subclass can set a slot, clear the slot holding a given unique id, or refresh a
 * held card. A refreshed card is dropped when its tribe no longer matches its slot.
 */
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	using ImmutableCardModel = BraleZo.ReversiD.Models.ImmutableCardModel;

	/// <summary>
	/// ヘルパーデッキのDTO.
	/// receive, replaceにて IAppModel.Update()から取得したnodeが渡される.
	/// </summary>
	public class ImmutableHelperModel : AppModel, IHelper
	{
		protected Dictionary<Tribe, ImmutableCardModel> mHelperCards = new Dictionary<Tribe, ImmutableCardModel>();

		public ImmutableHelperModel(JSONNode node)
		{
			Parse(node);
		}

		bool TryGetHelperCard(Tribe tribe, out ImmutableCardModel card)
		{
			return mHelperCards.TryGetValue(tribe, out card);
		}

		public ImmutableCardModel this[Tribe tribe]
		{
			get
			{
				ImmutableCardModel card;
				TryGetHelperCard(tribe, out card);
				// Returns null both for a tribe never stored and for a slot stored as empty.
				return card;
			}
		}

		public bool IsExist(ImmutableCardModel card)
		{
			if (card == null)
			{
				return false;
			}
			var helper = this[card.Tribe];
			// Only the slot for the card's own tribe is checked.
			return helper != null && helper.UqId == card.UqId; // card.Id ではないことに注意
		}

		void Parse(JSONNode node)
		{
			// With a null node the dictionary stays empty, so every indexer lookup returns null.
			if (node == null)
			{
				// do nothing
				return;
			}

			var tribeToPlayDataKeyMapping = new Dictionary<string, Tribe>
			{
				{"god",Tribe.GOD},
				{"evil",Tribe.DEMON},
				{"dragon",Tribe.DRAGON}
			};

			foreach (var pair in tribeToPlayDataKeyMapping)
			{
				var tribeNode = node[pair.Key];
				ImmutableCardModel helper = (tribeNode != null) ?
					new ImmutableCardModel(tribeNode) : (ImmutableCardModel)null;

				// A missing key still writes a null entry, so after parsing a non-null node all
				// three tribes are present as keys.
				mHelperCards[pair.Value] = helper;
			}
		}

	}

	public class MutableHelperModel : ImmutableHelperModel
	{

		public MutableHelperModel(JSONNode node) : base(node)
		{
		}

		/// <summary>
		/// 特供.指定の属性のヘルパーカードをセットする.
		/// </summary>
		public void SetHelperCard(ImmutableCardModel card)
		{
			if (card == null)
			{
				return;
			}

			mHelperCards[card.Tribe] = card;
		}

		/// <summary>
		/// ユーザーがヘルパーに設定しているカードが存在していれば外す.
		/// </summary>
		public bool RemoveHelperCardIfExist(string uqId)
		{
			if (uqId == null)
			{
				return false;
			}

			var helper = mHelperCards.Values.FirstOrDefault(helper2 => helper2 != null && helper2.UqId == uqId);
			if (helper == null)
			{
				return false;
			}

			// The slot is chosen by the stored card's own Tribe.
			mHelperCards[helper.Tribe] = null;

			return true;
		}

		public bool UpdateHelperCardIfExist(ImmutableCardModel newCard)
		{
			if (newCard == null)
			{
				return false;
			}

			var helper = mHelperCards.Values.FirstOrDefault(helper2 => helper2 != null && helper2.UqId == newCard.UqId);
			if (helper == null)
			{
				return false;
			}

			if (helper.Tribe == newCard.Tribe)
			{
				// 指定された属性のヘルパースロットに同じものが設定されていた場合は、中身をまるまる更新する.
				SetHelperCard(newCard);
			}
			else
			{
				// 指定された属性のヘルパーではない場合は、一旦外す.
				// (レベルの更新等で、保持しているカードの属性が変わったため呼ばれる処理).
				RemoveHelperCardIfExist(helper.UqId);
			}

			return true;
		}
	}
}
