/*
 * Runs small statistical checks and logs their results with Debug.LogError. Start calls only
 * Test5; the other tests draw many weighted random values or NPC chat actions and count how often
 * each outcome comes up.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;

using UniLinq;


public class MathTest : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		this.Test5();
	}

	private void Test1()
	{
		var weights = new [] { 1, 1 };
		var results = new [] { 0, 0 };
		// 100000 draws over two equal weights, counting each returned index, so an even split
		// shows up as two counts near 50000.
		for (int i = 0; i < 100000; i++) {
			var hoge = MathUtils.GetRandomIndex(weights);
			results [hoge]++;
		}

		Debug.LogError("result0: " + results[0] + ", result1: " + results[1]);
	}

	private void Test2()
	{
		var results = new Dictionary<ChatActionType, int>
		              { { ChatActionType.G01, 0 }, { ChatActionType.G02, 0 }, { ChatActionType.G03, 0 } };
		for (int i = 0; i < 10000; i++) {
			var type = this.GetChatActionType();
			results[type]++;
		}

		Debug.LogError("g01: " + results[ChatActionType.G01] + "\ng02: " + results[ChatActionType.G02]
		               + "\ng03: " + results[ChatActionType.G03]);
	}

	private ChatActionType GetChatActionType()
	{
		// A fresh GameMaster and chat proxy are built on every call, at turn 3 with G01 in the
		// player chat history, so no sample carries state from the previous one.
		var gameMaster = new GameMaster (null, null, null);
		var chatProxy = NPCChatProxy.Initialize (true, gameMaster);
		gameMaster.TurnCount = 3;
		chatProxy.SetPlayerChatHistory (ChatActionType.G01);
		return chatProxy.FindAction (gameMaster).ChatActionType;
	}

	private void Test3()
	{
		var results = new Dictionary<ChatActionType, int>{ { ChatActionType.G06, 0 } };
		for (int i = 0; i < 10; i++) {
			var type = this.GetChatActionType2();
			// Only G06 is counted; any other returned type, including UNKNOWN, is skipped so the
			// dictionary indexer never meets a missing key.
			if (results.ContainsKey (type)) {
				results [type]++;
			}
		}
		
		Debug.LogError("g06: " + results [ChatActionType.G06]);
	}

	private ChatActionType GetChatActionType2()
	{
		var gameMaster = new GameMaster (null, null, null);
		var chatProxy = NPCChatProxy.Initialize (true, gameMaster);
		var type = chatProxy.FindAction (gameMaster);
		Debug.LogError (type);
		// A null result from FindAction is mapped to UNKNOWN instead of being dereferenced.
		if (type == null) {
			return ChatActionType.UNKNOWN;
		}

		return type.ChatActionType;
	}

	private void Test4()
	{
		var results = new [] { 0, 0 };
		for (int i = 0; i < 10; i++) {
			var result = MathUtils.GetBoolWithWeight(0.5f);
			// Index 0 counts true results and index 1 counts false ones.
			results[result ? 0 : 1]++;
		}

		Debug.LogError("true: : " + results[0] + ", false: " + results[1]);
	}

	private void Test5()
	{
		var list = new [] { 1, 2, 3, 4, 5 };
		// Logs True and then False, since 2 is in the array and the second line negates the same
		// test.
		Debug.LogError (list.Any(x => x == 2));
		Debug.LogError (!list.Any(x => x == 2));
	}
}
