/*
 * Holds device-link data, read once from a JSON node through Parse. Missing strings become empty,
 * except TutorialStatus, which stays null, so an absent key and an empty value give different
 * results. A missing passcode_expire gives 0, and the result messages are always built from the
 * same node.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// デバイス連携の情報を持つイミュータブルクラス
    /// </summary>
    public class ImmutableDeviceLinkModel : AppModel
    {
        public ImmutableDeviceLinkModel(JSONNode node)
        {
            Parse(node);
        }

		/// <summary>
		/// 連携情報持つ一時コード
		/// </summary>
		public string Passcode  { get; private set; }

		/// <summary>
		/// 連携するユーザーID（最新以外は意味を持たない）
		/// </summary>
		public string UserId { get; private set; }

		/// <summary>
		/// Passcodeが有効な期限
		/// </summary>
		public double PasscodeExpire { get; private set; }

		/// <summary>
		/// 最新のデバイス連携かどうか(途中でアプリを終了するとfalse) 
		/// TutorialStatus == "after"
		/// </summary>
		public string TutorialStatus { get; private set; }
		/// <summary>
		/// 連携成功時に表示するメッセージ
		/// </summary>
		public ResultMessageListModel ResultMessageList {get; private set; }

        private void Parse(JSONNode node)
        {
			Passcode 			= ParseJSONValue<string>		(node, "passcode", string.Empty);
			UserId 				= ParseJSONValue<string>		(node, "user_id", string.Empty);
			PasscodeExpire		= ParseJSONValue<double>		(node, "passcode_expire", 0);
			TutorialStatus		= ParseJSONValue<string>		(node, "tutorial_status", null);
			ResultMessageList 	= new ResultMessageListModel 	(node);
        }
    }
}
