/*
 * Speech-balloon container that wraps one chat movie clip, stopped and added as a child. The two
 * factories build the player or enemy variant from the chat linkage and add it to the overlay
 * layer. Show plays one named child clip frame by frame, one frame per yield, then rewinds and
 * hides it.
 */
using System;
using System.Collections;

using UnityEngine;
using TouchScript.Gestures;
using pumpkin.display;
using pumpkin.text;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class ChatView : DisplayObjectContainer
	{
		protected MovieClip _asset;

		public ChatView(MovieClip asset)
		{
			_asset = asset;
			_asset.stopAll();
			base.addChild(_asset);
		}


		public static ChatView CreatePlayersChatView()
		{
			ChatView view = new ChatView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT, "chat_player"));
			view.name = "playerChatUI";
			UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);

			return view;
		}

		public static ChatView CreateEnemyChatView()
		{
			ChatView view = new ChatView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT, "chat_enemy"));
			view.name = "enemyChatView";
			UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);

			return view;
		}


		protected static string TargetLinkage { get; set; }
		protected MovieClip TargetChat { get; set; }


		//チャット表示
		public IEnumerator Show(string frameLabel)
		{
			// A clip that is still playing blocks a new Show, which ends at once and is not
			// queued.
			if (TargetChat != null) yield break;

			// The label is lowercased to match the child name; an unknown name ends Show with
			// nothing shown.
			TargetChat = _asset.getChildByName<MovieClip>(frameLabel.ToLower());
			if (TargetChat == null) yield break;
			TargetChat.visible=true;

			// For a 10-frame clip, the loop sets frames 3 to 10 and yields after each, eight
			// frames in all, before rewinding to frame 1.
			TargetChat.gotoAndStop (2);

			while (TargetChat.currentFrame < TargetChat.totalFrames)
			{
				TargetChat.gotoAndStop (TargetChat.currentFrame + 1);
				yield return null;
			}

			TargetChat.gotoAndStop(1);
			TargetChat.visible = false;
			TargetChat = null;
		}
	}
}
