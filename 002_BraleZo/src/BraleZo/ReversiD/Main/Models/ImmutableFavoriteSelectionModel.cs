/*
 * Holds the user's favourite cards, parsed from a JSON array, and looks them up by unique id. The
 * base builds its list through the virtual CreateCard. The mutable subclass's override runs even
 * during the base constructor, so that subclass stores MutableCardModel instances. The subclass
 * can then replace the whole list, or single entries by unique id.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Models;
using System.Collections;

namespace BraleZo.ReversiD.Main.Models
{
	using ImmutableCardModel = BraleZo.ReversiD.Models.ImmutableCardModel;

	/// <summary>
	/// 「お気に入りカード」のDTOクラス.
	/// 更新は、receiveにて IAppModel.Update()から取得したnodeが渡される.
	/// </summary>
	public class ImmutableFavoriteSelectionModel : AppModel, IEnumerable
	{
		public ImmutableFavoriteSelectionModel(JSONNode node)
		{
			Parse(node);
		}

		protected List<ImmutableCardModel> mList;
		public List<ImmutableCardModel> ToList()
		{
			// LINQ ToList returns a new list, so callers can change the result without touching
			// the held favourites.
			return mList.ToList();
		}

		public bool IsExist(ImmutableCardModel card)
		{
			if (card == null)
			{
				return false;
			}
			return mList.Any(favorite =>
			{
				bool isExist = card.UqId == favorite.UqId;
				return isExist;
			});
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableCardModel>(mList);
		}

		protected virtual ImmutableCardModel CreateCard(JSONNode node)
		{
			return new ImmutableCardModel(node);
		}

		public ImmutableCardModel this[int index]
		{
			get
			{
				return mList[index];
			}
		}

		void Parse(JSONNode node)
		{
			if (node == null)
			{
				mList = new List<ImmutableCardModel>();
				return;
			}
			// A null node gives an empty list, so mList is never null after construction.
			mList = node.AsArray.Childs.Select(card =>
			{
				return CreateCard(card);
			}).ToList();
		}
	}

	public class MutableFavoriteSelectionModel : ImmutableFavoriteSelectionModel
	{

		public MutableFavoriteSelectionModel(JSONNode node) : base(node)
		{
		}

		public void SetFavorites(List<ImmutableCardModel> cards)
		{
			// The list is cleared first, so IsExist below only sees cards added in this loop; this
			// drops duplicates by UqId within the input, so [A, B, A] keeps A and B.
			mList.Clear();

			cards.ForEach(card =>
			{
				if (IsExist(card) == false)
				{
					// 未存在なら Addする.存在していたら何もしない.
					mList.Add(card.CopyAsMutableCardModel());
				}
			});
		}

		public bool UpdateFavoriteIfExists(ImmutableCardModel newCard)
		{
			if (newCard == null)
			{
				return false;
			}

			if (mList != null)
			{
				var count = mList.Count;
				for (int i = 0; i < count; i++)
				{
					var originCard = mList[i];
					// Only the first entry with a matching UqId is replaced; false is returned
					// when none matches.
					if (newCard.UqId == originCard.UqId)
					{
						mList[i] = newCard.CopyAsMutableCardModel();
						return true;
					}
				}
			}

			return false;
		}

		protected override ImmutableCardModel CreateCard(JSONNode node)
		{
			return new MutableCardModel(node);
		}
	}
}
