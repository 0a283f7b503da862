/*
 * Gift-box models built from JSON: a single gift with timestamps, reward and new flag; the result
 * of receiving a gift; and a list of gifts. The list reports whether any gift is new or unopened,
 * and the earliest expire time. The list model appends gifts on each Update. It also keeps a
 * server-reported TotalCount that it adjusts on Remove, so the count and the list length are
 * tracked separately.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// プレゼントData Transfer Object.
	/// receive, open, reject,listにてIAppModel.Update()から取得したNodeが渡される.
	/// </summary>
	using ImmutableRewardModel = BraleZo.ReversiD.Models.ImmutableRewardModel;
	public class ImmutableGiftModel : AppModel, IGift
	{ // jsonからParseを使ってプロパティを作成
		public ImmutableGiftModel(JSONNode node)
		{
			Parse(node);
		}
		public int Id { get; private set; } // idはRead-only
		public string Title { get; private set; }
		public double ReceiveTime { get; private set; }
		public double OpenTime { get; protected set; }
		public double ExpireTime { get; private set; }

		public ImmutableRewardModel Reward { get; private set; }
		public bool IsNew { get; protected set; }

		public bool IsOpen()
		{
			// open_time defaults to -1 when absent, so a missing value reads as unopened; any
			// value above -1, including 0, counts as opened.
			return OpenTime > -1f;
		}

		void Parse(JSONNode node)
		{
			// パースしてメンバ変数にセットしていく
			this.Id = ParseJSONValue<int>(node, "gift_id", 0);
			this.Title = ParseJSONValue<string>(node, "title", null);
			this.ReceiveTime = ParseJSONValue<double>(node, "receive_time", 0);
			this.OpenTime = ParseJSONValue<double>(node, "open_time", -1f);
			this.ExpireTime = ParseJSONValue<double>(node, "expire_time", -1f);

			// The reward is read from the gift node itself, not from a nested key.
			this.Reward = new ImmutableRewardModel(0, node);

			//new_flags
			IsNew = ParseJSONValue<bool>(node, "is_new", false);
		}
	}

	/// <summary>
	/// 受け取ったプレゼントのDTOモデル.
	/// open, listにて IAppModel.Update()から取得したNodeが渡される.
	/// </summary>
	public class ImmutableReceiveGiftModel : AppModel
	{ // jsonからParseを使ってプロパティを作成
		public ImmutableReceiveGiftModel(JSONNode node, IGift gift)
		{
			// The gift is stored before parsing, so TargetGift is set whatever the node carries.
			this.TargetGift = gift;
			Parse(node);
		}
		public ImmutableDistRewardsModel DistRewards { get; private set; }
		public string Title { get; private set; } // titleはRead-only
		public string Message { get; private set; }
		public string ErrorMessage { get; private set; }

		/// <summary>
		/// 受け取らせたプレゼント.
		/// </summary>
		public IGift TargetGift{ get; private set; }
		void Parse(JSONNode node)
		{
			// パースしてメンバ変数にセットしていく
			this.DistRewards = new BraleZo.ReversiD.Models.ImmutableDistRewardsModel(node);
			this.Title = ParseJSONValue<string>(node, "title", null);
			this.Message = ParseJSONValue<string>(node, "message", null);
			this.ErrorMessage = ParseJSONValue<string>(node, "error_message", null);
		}
	}

	/// <summary>
	/// プレゼントボックスの一覧DTOモデル.
	/// 更新は、listにて IAppModel.Update()から取得したNodeが渡される.
	/// </summary>
	public class MutableGiftListModel : AppModel
	{
		public MutableGiftListModel()
		{
			this.mList = new List<IGift>();
		}
		public int TotalCount { get; private set; }

		private List<IGift> mList;
		/// <summary>
		/// Returns the held list itself, so changes made through it alter this model without
		/// touching TotalCount.
		/// </summary>
		public List<IGift> List
		{
			get
			{
				return mList;
			}
		}
		/// <summary>
		/// Parsed gifts are added after any already held; call Clear first to replace the contents
		/// instead.
		/// </summary>
		public void Update(JSONNode node)
		{
			Parse(node);
		}
		public void Clear()
		{
			mList.Clear();
			TotalCount = 0;
		}

		public bool HasNew()
		{
			return mList.Exists(gift => gift.IsNew == true);
		}

		public bool HasUnopened()
		{
			return mList.Exists(gift => gift.IsOpen() == false);
		}

    public double GetClosestExpireTime()
    {
			var closestExpireTime = -1.0;

      if (mList.Count > 0)
      {
        // A gift without expire_time carries -1 and so becomes the minimum: expire times 500 and
        // 300 give 300, but adding one missing value gives -1, the same result as an empty list.
        closestExpireTime = mList.Min(gift => gift.ExpireTime);
      }

      return closestExpireTime;
    }

		public bool Remove(IGift gift)
		{
			var removed = mList.Remove(gift);
			if (removed)
			{
				// TotalCount only drops when the gift was actually held, so removing an unknown
				// gift leaves it unchanged.
				TotalCount -= 1;
			}

			return removed;
		}

		void Parse(JSONNode node)
		{
			//　パースしてメンバ変数にセット.
			this.TotalCount = ParseJSONValue<int>(node, "total_count", 0);

			JSONNode giftBoxNode = node["gift_box"];
			if (giftBoxNode != null)
			{
				for (int i = 0, count = giftBoxNode.Count; i < count; i++)
				{
					JSONNode nodeElement = giftBoxNode[i];
					ImmutableGiftModel giftModel = new ImmutableGiftModel(nodeElement);
					mList.Add(giftModel);
				}
			}

		}


	}
}
