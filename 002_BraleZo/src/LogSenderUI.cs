/*
 * Debug panel that shows the latest turn log entry and sends the turn logs when its button is
 * pressed. It is instantiated from a resource only while the static active flag is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LogSenderUI : MonoBehaviour
{
	[SerializeField] Button turnLogBtn;
	[SerializeField] Text   turnLogTxt;

	public static bool active = false;	// trueにするのはデバッグ時のみ

	public LogSenderUI() {}

	public static void Create()
	{
		if (!active) return;
		GameObject.Instantiate(Resources.Load("Log/LogSenderUI"));
	}

	public static void Destroy()
	{
		var logSenderUIs = FindObjectsOfType<LogSenderUI>();
		Array.ForEach(logSenderUIs, l => Destroy(l.gameObject));
	}

	void OnEnable()
	{
		// Subscribes to the shared TurnLogSender singleton while this object is enabled.
		LogSender<TurnLogSender>.Instance.onUpdate.AddListener((created, body, name) => OnLogUpdate(turnLogBtn, turnLogTxt, created, body, name));
	}

	void Start()
	{
		if (turnLogBtn == null) return;
		turnLogBtn.onClick.AddListener(() => LogSender<TurnLogSender>.Instance.SendLogs());
	}

	void OnLogUpdate(Button targetBtn, Text targetTxt, DateTime created, string body, string name)
	{
		// A null body means the buffer was cleared by a send, otherwise the entry's time and name
		// are shown.
		targetTxt.text = body == null ? "Sended!" : string.Format("{0:HH:mm:ss}\n{1}", created, name);
	}

	static IEnumerator LogUpdateEffect(Button targetBtn) {
		targetBtn.interactable = false;
		yield return new WaitForSeconds(1);
		targetBtn.interactable = true;
	}

	void OnDisable()
	{
		// This removes every listener on the shared event, not only this panel's.
		LogSender<TurnLogSender>.Instance.onUpdate.RemoveAllListeners();
	}
}
