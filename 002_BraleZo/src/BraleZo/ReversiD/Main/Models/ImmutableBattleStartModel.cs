using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// バトル開始時情報
	/// </summary>
	public class ImmutableBattleStartModel : AppModel
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode</param>
		public ImmutableBattleStartModel (JSONNode node)
		{
			this.Parse (node);
		}

		/// <summary>
		/// スタミナ（開始前）
		/// </summary>
		/// <value>The stamina before.</value>
		public int StaminaBefore { get; private set; }

		/// <summary>
		/// スタミナ（開始後）
		/// </summary>
		/// <value>The stamina after.</value>
		public int StaminaAfter { get; private set; }

		/// <summary>
		/// バトルNo
		/// </summary>
		/// <value>The battle no.</value>
		public string BattleNo { get; protected set; }

		/// <summary>
		/// 初めてのプレイか
		/// </summary>
		/// <value>The is first play.</value>
		public bool IsFirstPlay { get; protected set; }

		/// <summary>
		/// 初回プレイ報酬フラグ
		/// </summary>
		/// <value>The have chance first play reward.</value>
		public bool HaveChanceFirstPlayReward { get; protected set; }

		/// <summary>
		/// リトライボタンが有効になっているか
		/// </summary>
		/// <value>The is retry enable.</value>
		public bool IsRetryEnable { get; protected set; }

		/// <summary>
		/// 今日あと何度このスポットに移動すれば星付与できるか
		/// </summary>
		/// <value>The can clear count.</value>
		public int? CanClearCount { get; private set; }

		/// <summary>
		/// イベント関連ページのBGM
		/// </summary>
		/// <value>The event page bgm.</value>
		public string EventPageBgm { get; protected set; }

		/// <summary>
		/// バトルBGM
		/// </summary>
		/// <value>The battle bgm.</value>
		public string BattleBgm { get; protected set; }

		/// <summary>
		/// 勝利BGM
		/// </summary>
		/// <value>The win bgm.</value>
		public string WinBgm { get; protected set; }

		/// <summary>
		/// 敗北BGM
		/// </summary>
		/// <value>The lose bgm.</value>
		public string LoseBgm { get; protected set; }

		/// <summary>
		/// ステージ選択音
		/// </summary>
		/// <value>The stage select click.</value>
		public string StageSelectClick { get; protected set; }

		/// <summary>
		/// 文字列生成
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString ()
		{
			// BattleBgm and CanClearCount are not included in this output.
			return string.Format (@"[ImmutableBattleStartModel: StaminaBefore={0}, StaminaAfter={1}, BattleNo={2}, IsFirstPlay={3}, HaveChanceFirstPlayReward={4}, IsRetryEnable={5}, EventPageBgm={6}, WinBgm={7}, LoseBgm={8}, StageSelectClick={9}]", this.StaminaBefore, this.StaminaAfter, this.BattleNo, this.IsFirstPlay, this.HaveChanceFirstPlayReward, this.IsRetryEnable, this.EventPageBgm, this.WinBgm, this.LoseBgm, this.StageSelectClick);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected virtual void Parse (JSONNode node)
		{
			// Missing keys fall back to the given defaults, so an absent stamina value reads as 0
			// rather than failing.
			this.StaminaBefore = ParseJSONValue<int> (node, "stamina_before", 0);
			this.StaminaAfter = ParseJSONValue<int> (node, "stamina_after", 0);

			this.BattleNo = ParseJSONValue<string> (node, "battle_no", string.Empty);
			this.IsFirstPlay = ParseJSONValue<bool> (node, "is_first_play", false);
			this.HaveChanceFirstPlayReward = ParseJSONValue<bool> (node, "have_chance_first_play_reward", false);
			// Retry defaults to enabled; only an explicit false from the server turns the button
			// off.
			this.IsRetryEnable = ParseJSONValue<bool> (node, "retry_enable", true);
			// CanClearCount stays null when the key is absent, which callers can tell apart from
			// an explicit 0 remaining.
			if (ValidateJSONValue (node, "can_clear_cnt")) {
				this.CanClearCount = ParseJSONValue<int> (node, "can_clear_cnt", 0);
			}

			// The BGM and sound fields are set only when "extra" is present; otherwise they stay
			// null, not empty strings.
			if (ValidateJSONValue (node, "extra")) {
				this.BattleBgm = ParseJSONValue<string> (node ["extra"], "battle_bgm", string.Empty);
				this.EventPageBgm = ParseJSONValue<string> (node ["extra"], "event_page_bgm", string.Empty);
				this.WinBgm = ParseJSONValue<string> (node ["extra"], "win_bgm", string.Empty);
				this.LoseBgm = ParseJSONValue<string> (node ["extra"], "lose_bgm", string.Empty);
				this.StageSelectClick = ParseJSONValue<string> (node ["extra"], "stage_select_click", string.Empty);
			}
		}
	}
}
