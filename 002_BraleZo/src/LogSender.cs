/*
 * Buffers log entries in a per-type singleton and posts them to a server as one form. Every added
 * or cleared entry is announced through a UnityEvent. A send joins the buffered entries into a
 * single text and empties the buffer. It then posts that text along with the user id, the battle
 * type and any extra fields. TurnLogSender adds the session's uuid and session fields.
 * HistorySender keeps only its newest entry and adds battle number, id and turn count.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

/// <summary>
/// ゲーム内で発生したログを管理するクラスを表します
/// </summary>
public class TurnLogSender : LogSender<TurnLogSender>
{
	protected override string URL { get { return "http://203.0.113.10/api/battlelog/regist/"; } }

	public void SendLogs()
	{
		var fieldValues = new FieldValues();
		fieldValues.Add("uuid", UserManager.Instance.Session.UUID);
		fieldValues.Add("session", UserManager.Instance.Session.Session);
		SendLogs(fieldValues);
	}
}

public class HistorySender : LogSender<HistorySender>
{
	protected override string URL { get { return "http://203.0.113.10/api/history/regist/"; } }

	/// <summary>
	/// Makes AddLog clear the buffer first, so a send carries only the latest entry.
	/// </summary>
	protected override bool overwrite { get { return true; } }

	public bool IsAvarable;

	public void SendLogs(string battleNo, int battleId, int turnCount)
	{
		var fieldValues = new FieldValues();
		fieldValues.Add("battle_no", battleNo);
		fieldValues.Add("battle_id", battleId.ToString());
		fieldValues.Add("turn_count", turnCount.ToString());
		SendLogs(fieldValues);
	}
}

/// <summary>
/// ゲーム内で発生したログを管理するクラスを表します
/// </summary>
public abstract class LogSender<T> where T : LogSender<T>, new()
{
	public class FieldValues : Dictionary<string, string> {}
	public class Log
	{
		public DateTime created;
		public string body;
		public string name;

		public Log(DateTime created, string body, string name)
		{
			this.created = created;
			this.body    = body;
			this.name    = name;
		}

		public bool hasName { get { return !string.IsNullOrEmpty(name); } }
	}
	public class OnUpdate : UnityEvent<DateTime, string, string> {}

	/// <summary>
	/// Created on first access to Instance and kept for later calls, one per concrete T.
	/// </summary>
	private static T m_instance;
	private const string SEPARATOR = "\n***\n";
	protected abstract string URL { get; }

	private List<Log> logs = new List<Log>();
	public OnUpdate onUpdate = new OnUpdate();

	protected LogSender() { }

	public static T Instance
	{
		get
		{
			if (m_instance == null) m_instance = new T();
			return m_instance;
		}
	}

	protected virtual bool overwrite { get { return false; } }


	public void ClearLogs()
	{
		if (logs.Count == 0) return;
		logs.Clear();
		// A null body and name tell listeners that the buffer was emptied. The event fires only
		// when there was something to clear.
		onUpdate.Invoke(DateTime.Now, null, null);
	}

	public void AddLog(string body, string name = "")
	{
		if (overwrite) logs.Clear();
		var log = new Log(DateTime.Now, body, name);
		logs.Add(log);
		onUpdate.Invoke(log.created, log.body, log.name);
	}

	private string GetFormattedLogs()
	{
		// An entry named "turn" created at 12:03:05 becomes "[12:03:05 turn]" plus a newline and
		// its body. Unnamed entries are just their body, and the parts are joined with the
		// separator. An empty buffer gives an empty string.
		var fragments = logs.Select(log => (log.hasName ? string.Format("[{0:HH:mm:ss} {1}]\n", log.created, log.name) : string.Empty) + log.body).ToArray();
		var result = string.Join(SEPARATOR, fragments);
		return result;
	}

	protected void SendLogs(FieldValues fieldValues = null)
	{
		// The text must be formatted before ClearLogs empties the list. Entries added while the
		// request is pending belong to the next send.
		var detail = GetFormattedLogs();

		ClearLogs();

		UnityUtils.StartCoroutine(Routine2.Serial(
			Routine2.Func(() => Debug.Log(string.Format("[LogSender] 送信開始します {0}", URL))),
			SendRoutine(detail, fieldValues),
			Routine2.Func(() => Debug.Log(string.Format("[LogSender] 送信完了 {0}", URL)))
		));
	}

	private IEnumerator SendRoutine(string detail, FieldValues fieldValues = null)
	{
		var form = new WWWForm();
		if (fieldValues != null)
			foreach (var fv in fieldValues) form.AddField(fv.Key, fv.Value);
		// These three fields are added after the caller's fields for every send.
		form.AddField("user_id", UserManager.Instance.Session.UserId.ToString());
		form.AddField("battle_type", ApplicationSettings.IsGameModePvP ? "1" : "0");
		form.AddField("detail", detail);

		using (var www = new WWW(URL, form))
		{
			yield return www;
			// A failed request is only logged, and the entries were already cleared, so nothing is
			// queued again.
			if (www.error != null) Debug.LogError("[LogSender] " + www.error);
		}
	}
}
