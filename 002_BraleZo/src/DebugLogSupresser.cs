/*
 * Applies LogEnabled to Unity's logger on Awake, then removes itself.
 */
using UnityEngine;

/**
 * ログの抑制用
 */
public class DebugLogSupresser : MonoBehaviour {

    public static bool LogEnabled { get; set; }

    void Awake() {

        UnityEngine.Debug.logger.logEnabled = LogEnabled;
        Destroy(this);
    }
}
