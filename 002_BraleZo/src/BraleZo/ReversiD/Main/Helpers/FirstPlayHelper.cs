/*
 * Tells which step of the first-play flow the signed-in user is at by comparing the
 * FirstPlayStatus on UserManager's current user, and sends first-play log records to the server.
 * Each flag reads Status again on every access, so results follow changes to the user model
 * without any caching.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// 初回プレイに関するヘルパー。
    /// 各画面のスクリプトで初回プレイに関わる業務ロジックや解釈を呼び出して表示コントロールしないための実装です。
    /// </summary>
    public static class FirstPlayHelper
    {
        public static bool RequiredIntro => Status == FirstPlayStatus.INTRO;
        public static bool RequiredFirstPlay => Status == FirstPlayStatus.INTRO_BATTLE;
        public static bool RequiredTribeTest => Status == FirstPlayStatus.TRIBE_TEST;
        /// <summary>
        /// True for any of the five FIRST_BATTLE states, from FIRST_BATTLE_START through
        /// FIRST_BATTLE_4, so this one flag covers the whole battle tutorial.
        /// </summary>
        public static bool RequiredHowToBattle => Status == FirstPlayStatus.FIRST_BATTLE_START || Status == FirstPlayStatus.FIRST_BATTLE_1 || Status == FirstPlayStatus.FIRST_BATTLE_2 || Status == FirstPlayStatus.FIRST_BATTLE_3 || Status == FirstPlayStatus.FIRST_BATTLE_4;
        public static bool RequiredFirstGacha => Status == FirstPlayStatus.GACHA;
        public static bool RequiredRegisterUsername => Status == FirstPlayStatus.REGIST_USER_NAME;
        public static bool Completed => Status == FirstPlayStatus.COMPLETED;
        /// <summary>
        /// Sends the log id with the current session. The API callbacks drop the sender and pass on
        /// only the data or the error. Either callback may be omitted, and that outcome is then
        /// ignored.
        /// </summary>
        public static void Log(FirstPlayLogId id, Action<JSONNode> success = null, Action<APIError> failure = null)
        {
            var logApi = new FirstPlayLogAPI(Models.UserManager.Instance.Session);
            logApi.RegisterCallback(
                (AppAPI sender, JSONNode data) => { success?.Invoke(data); },
                (AppAPI sender, APIError apiError) => { failure?.Invoke(apiError); });
            logApi.Send(id);
        }
        public static FirstPlayStatus Status => Models.UserManager.Instance.User.FirstPlayStatus;
    }
}
