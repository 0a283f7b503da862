/*
 * Notice list model that parses a storage period and an array of messages and exposes the messages
 * by index, count and enumeration. Each message reads its own id, time, type, text, link and image
 * fields, plus an optional reward and invite user. A message's title comes from a static table
 * keyed by message type, with the UNKNOWN entry as fallback.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// お知らせリストDTO.
	/// 更新は、receiveにてIAppModel.Update()から取得したnodeが渡される.
	/// </summary>
	public class ImmutableMessageListModel : AppModel, IEnumerable
	{
		protected List<ImmutableMessageModel> mMessages;

		public ImmutableMessageListModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// Gets the number of messages.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				// ParseMessages always creates mMessages during construction, so Count works even
				// for a null node.
				return mMessages.Count;
			}
		}

		/// <summary>
		/// お知らせの表示日数.
		/// </summary>
		/// <value>The storage period day.</value>
		public int StoragePeriodDay { get; private set; }


		public ImmutableMessageModel this[int index]
		{
			get
			{
				return mMessages[index];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableMessageModel>(mMessages);
		}

		public override string ToString()
		{
			return string.Format("[ImmutableMessageListModel: NumOfMessages={0}]", Count);
		}

		void Parse(JSONNode node)
		{
			//メッセージの表示データに関しましては、ゲーム毎に実装.
			StoragePeriodDay = ParseJSONValue<int>(node, "storage_period_day", 0);
			// A null node passes null on, which leaves the list empty rather than failing.
			ParseMessages(node != null ? node["message"] : null);
		}

		void ParseMessages(JSONNode node)
		{
			mMessages = new List<ImmutableMessageModel>();
			if (node != null)
			{
				var messages = node.AsArray;
				foreach (JSONNode message in messages)
				{
					var messageModel = new ImmutableMessageModel(message);
					// Messages whose type converts to 0 are logged as errors and left out, so
					// Count can be smaller than the JSON array.
					if ((int)messageModel.MessageType == 0)
					{
						Debug.LogError("message type is invalid.check json.");
						continue;
					}
						
					mMessages.Add(messageModel);
				}
			}
			else
			{
				Debug.Log("Message is empty.");
			}
		}


	}

	/// <summary>
	/// お知らせ一つ分のDTO.
	/// </summary>
	public class ImmutableMessageModel : AppModel
	{
		/// <summary>
		/// Filled once by the static constructor with two entries.
		/// </summary>
		private static readonly Dictionary<AppMessageType, string> TITLES = new Dictionary<AppMessageType, string>();

		protected ImmutableUserModel mRequestUser;

		public ImmutableMessageModel(JSONNode node)
		{
			Parse(node);
		}

		static ImmutableMessageModel()
		{
			TITLES[AppMessageType.INFO_INVITE] = "紹介キャンペーン";
			TITLES[AppMessageType.UNKNOWN] = "運営より";
		}

		public static string GetTitle(AppMessageType type)
		{
			if (TITLES.ContainsKey(type))
			{
				return TITLES[type];
			}
			// Any type without its own entry, for example anything other than INFO_INVITE, gets
			// the UNKNOWN title.
			return TITLES[AppMessageType.UNKNOWN];
		}


		public string MessageId { get; protected set; }

		public double ReceivedTime { get; protected set; }

		public AppMessageType MessageType { get; protected set; }

		public string Text { get; protected set; }
		public string ImageUrl { get; protected set; }
		public string LinkUrl { get; protected set; }
		public string ButtonText { get; protected set; } // リンク表示時のボタンの表示テキスト.

		public string Title
		{
			get
			{
				return GetTitle(MessageType);
			}
		}

		public ImmutableRewardModel Reward { get; protected set; }

		/// <summary>
		/// MessageType.INFO_INVITE の時だけ使用する.
		/// </summary>
		public ImmutableFriendModel InviteUser { get; protected set; }

		/// <summary>
		/// リンクのSprite表示を行うかどうか.
		/// インクの画像が存在していない or リンク情報が存在していない or リンク画像の告知文が無いお知らせの場合はfalse.
		/// </summary>
		public bool HasImageLink
		{
			get
			{
				// True with an image URL alone, or with both a link URL and button text; a link
				// URL without button text and no image gives false.
				return ((ImageUrl != null) || (LinkUrl != null && ButtonText != null));
			}
		}

		/// <summary>
		/// Virtual and called from the constructor, so an override runs before the derived
		/// constructor's own body.
		/// </summary>
		protected virtual void Parse(JSONNode node)
		{
			this.MessageId = ParseJSONValue<string>(node, "message_id", string.Empty);
			this.ReceivedTime = ParseJSONValue<double>(node, "time", 0);
			this.MessageType = ParseEnum<AppMessageType>(node, "type", AppMessageType.UNKNOWN);
			this.Text = ParseJSONValue<string>(node, "text", string.Empty);
			this.ImageUrl = ParseJSONValue<string>(node, "image_url");
			this.LinkUrl = ParseJSONValue<string>(node, "link_url");
			this.ButtonText = ParseJSONValue<string>(node, "button_text");

			// Reward and InviteUser are only built when their keys validate, and otherwise stay
			// null.
			if (ValidateJSONValue(node, "reward"))
			{
				Reward = new ImmutableRewardModel(node["reward"]);
			}

			if (ValidateJSONValue(node, "invite"))
			{
				InviteUser = new ImmutableFriendModel(node["invite"]);
			}
		}
	}
}
