/*
 * Fetches a battle history record from a server, checks it and writes it to the quest snapshot
 * file, then reloads the current scene. A single static coroutine moves through the Loading,
 * Parsing and Saving states. Any stage that sets the shared error string stops the run and returns
 * to Ready. The static state, error and content fields are shared by every stage, and stateText
 * and isReady expose progress to the UI.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;

public static class HistoryLoader
{
	/// <summary>
	/// Base endpoint, and LoadRoutine appends the requested path and a trailing slash to it.
	/// </summary>
	const string URL = "http://203.0.113.10/api/history";

	public enum State { Ready, Loading, Parsing, Saving }

	static State state = State.Ready;
	static string error = string.Empty;
	static string content = string.Empty;

	/// <summary>
	/// ログ取得ステートのラベル名を取得します
	/// </summary>
	public static string ToLabel(this State state)
	{
		// Indexed by the enum's integer value, so these four labels must keep the same order as
		// the State members.
		var labels = new []{ "準備完了", "ロード中です。しばらくお待ちください", "パース中です。しばらくお待ちください", "保存中です。しばらくお待ちください" };
		return labels[(int)state];
	}

	/// <summary>
	/// ログ取得ステート
	/// </summary>
	public static string stateText
	{
		get
		{
			// An error longer than 50 characters is cut to its first 50 characters plus an
			// ellipsis.
			return string.Format("{0}... : {1}", ToLabel(state), error.Length <= 50 ? error : error.Substring(0, 50) + "...");
		}
	}

	/// <summary>
	/// ログ取得可能かどうか
	/// </summary>
	public static bool isReady { get { return state == State.Ready; } }

	/// <summary>
	/// ログ取得エラーの有無
	/// </summary>
	static bool hasError { get { return !string.IsNullOrEmpty(error); } }

	/// <summary>
	/// データをロードしデータを保存する
	/// </summary>
	public static void LoadAndSave(string path)
	{
		UnityUtils.StartCoroutine(LoadAndSaveRoutine(path));
	}

	static IEnumerator LoadAndSaveRoutine(string path)
	{
		Debug.Log("[HistoryLoader] LoadAndSaveRoutine path:" + path);

		// Readiness is checked before error and content are cleared, so a second call while a run
		// is active changes nothing.
		if (!isReady) yield break;
		error = string.Empty;
		content = string.Empty;

		// A single one-second wait object is reused for both pauses.
		var waitForOneSecond = new WaitForSeconds(1);

		state = State.Loading;
		yield return UnityUtils.StartCoroutine(LoadRoutine(path));
		// Going back to Ready on failure lets a later call try again while the error stays
		// visible.
		if (hasError) { state = State.Ready; yield break; } // エラー時は処理中断

		state = State.Parsing;
		yield return waitForOneSecond;
		ParseContent();
		if (hasError) { state = State.Ready; yield break; } // エラー時は処理中断

		state = State.Saving;
		yield return waitForOneSecond;
		SaveContent();
		if (hasError) { state = State.Ready; yield break; } // エラー時は処理中断

		state = State.Ready;

		// The active scene is reloaded only after every stage succeeded.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	static IEnumerator LoadRoutine(string path)
	{
		var url = string.Format("{0}/{1}/", URL, path);
		using (var www = new WWW(url))
		{
			yield return www;
			// Exactly one of error or content is set by the request.
			if (www.error != null) error = www.error;
			else content = www.text;
		}
	}

	static void ParseContent()
	{
		var json = JSON.Parse(content);
		if (json == null) { error = "Parsing error."; return; }

		// A missing or non-numeric user_id is reported as an error, as are zero or negative
		// values.
		long userId;
		if (!long.TryParse(json["user_id"].Value, out userId) || userId <= 0) { error = "Illegal UserID!"; return; }

		// デバッグ時のBattleScene遷移に使われるユーザーIDを上書き保存する
		PlayerPrefs.SetString("DebugUserId_" + ApplicationSettings.ServerType, userId.ToString());
		PlayerPrefs.Save();

		// 文字列を採用
		content = json["history"].Value;
	}

	static void SaveContent()
	{
		string filePath = BattleSnapShoot.Path_Quest;

		Debug.Log ("[HistoryLoader] SaveContent filePath:" + filePath);
	
		// ファイルが存在するなら削除して新規に作成
		try {
			// Deleting a file that does not exist does not throw, so OpenWrite always starts from
			// a fresh file.
			System.IO.File.Delete(filePath);
			using (var fs = System.IO.File.OpenWrite(filePath))
			using (var sw = new System.IO.StreamWriter(fs))
				try {
					sw.Write(content);
				} catch {
					// A partly written file is removed and the exception is rethrown to the outer
					// catch, which records it as the error.
					System.IO.File.Delete(filePath);
					throw;
				}
		} catch (System.Exception ex) {
			error = ex.ToString();
		}
	}
}
