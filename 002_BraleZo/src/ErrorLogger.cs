using System;
using UnityEngine;

public class ErrorLogger : MonoBehaviour {
    void OnEnable() {
        // Exceptions are only reported to the player outside the editor.
        if (Application.isEditor) {
            return;
        }
        Application.logMessageReceived += HandleLog;
    }
    private void HandleLog(string logString, string stackTrace, LogType type) {
        try {
            // Only LogType.Exception entries trigger the alert; ordinary errors are ignored.
            if (type == LogType.Exception) {
                var message = $"[ Exception ]\n\t{logString}\n\n\t---------------------------------------\n\n\t[ Stack Trace ]\n\t{stackTrace}\n";
                BraleZo.ReversiD.ApplicationMain.Instance.ShowErrorReportAlert(logString, message);
            }
        } catch (Exception ex) {
            Debug.Log($"RegisterLogCallback内でエラーが起きた:{ex}");
        }
    }

    void OnDisable() {
        Application.logMessageReceived -= HandleLog;
    }
}
