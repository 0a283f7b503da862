/*
 * Runs a chat display and a player UI action together. Initialize also initializes PlayerAction
 * with the same player UI and guide clip. DoExec returns an empty routine until Initialize has
 * run.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Battles.Views;

public static class PlayerChatAction {
    private static ChatView chatView;
    private static bool IsInitialize;

	public static void Initialize(ChatView chat, PlayerUI player, MovieClip guide) {
		PlayerAction.Initialize(player, guide);
        chatView  = chat;
		IsInitialize = true;
	}

    public static IEnumerator DoExec(string chatActionType, BattleUIAction playerAction)
    {
    	if (!IsInitialize) {
    		UnityEngine.Debug.LogWarning("UIPresentation must be initialized.");
    		return Routine.Empty();
    	}

    	return Routine.Parallel(
            PlayerAction.DoExec(playerAction),
            chatView.Show(chatActionType)
        );

    }
}
