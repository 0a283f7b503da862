/*
 * A debug launcher screen drawn with the immediate-mode GUI. Start forces the server type and
 * reads the saved debug user id. OnGUI redraws the whole panel every pass and writes each toggle
 * straight back into ApplicationSettings or DebugLogSupresser, so those values change as soon as
 * they are clicked. Other buttons clear caches or preferences in place. The login button sets
 * product mode and starts LoadStartScene, which sets Selected so OnGUI stops drawing, then loads
 * the scene named by Destination. MockGUI supplies the white-text styles.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Dev {
    /// <summary>
    /// Style factories that all force white normal text. Every one except GetStyle copies a
    /// GUI.skin style, so those must be called from inside OnGUI.
    /// </summary>
    public class MockGUI {
        private static int y;

        public static string input_cid = string.Empty;
        public static string input_col = string.Empty;
        public static string input_row = string.Empty;

        public static GUIStyle GetStyle(int fontsize) {
            GUIStyle style = new GUIStyle();
            style.fontSize = fontsize;
            style.normal.textColor = Color.white;
            return style;
        }

        public static GUIStyle GetButtonStyle(int fontsize) {
            GUIStyle style = new GUIStyle(GUI.skin.button);
            style.fontSize = fontsize;
            style.normal.textColor = Color.white;
            return style;
        }

        public static GUIStyle GetTextfieldStyle(int fontsize) {
            GUIStyle style = new GUIStyle(GUI.skin.textField);
            style.fontSize = fontsize;
            style.normal.textColor = Color.white;
            return style;
        }

        public static GUIStyle GetLabelStyle(int fontsize) {
            GUIStyle style = new GUIStyle(GUI.skin.label);
            style.fontSize = fontsize;
            style.normal.textColor = Color.white;
            return style;
        }

        /// <summary>
        /// Zero border and overflow make the toggle box fill exactly the rect it is given.
        /// </summary>
        public static GUIStyle GetToggleStyle(int fontsize) {
            GUIStyle style = new GUIStyle(GUI.skin.toggle);
            style.fontSize = fontsize;
            style.normal.textColor = Color.white;
            style.border = new RectOffset(0, 0, 0, 0);
            style.overflow = new RectOffset(0, 0, 0, 0);
            return style;
        }
    }

    public class SelectAppMode : MonoBehaviour {

        public ApplicationScene Destination;
        private string DebugUserId;
        private bool Selected = false;
        private int serverType;
        private string[] servers = new string[] {
            "本番サーバ",
        };

        void Start() {
            ApplicationSettings.ServerType = ServerType.QA1;
            serverType = (int)ApplicationSettings.ServerType - 1;
            LoadUserID();
            LoadAssetBundleServerURL();
        }

        /// <summary>
        /// Once Selected is set, nothing is drawn, so the buttons cannot fire again while the scene
        /// loads.
        /// </summary>
        void OnGUI() {
            if (Selected) {
                return;
            }

            // Every size is derived from screen height. For example, a height of 1080 gives w =
            // 72.36 and fontSize = round(25.33) = 25. y then advances by multiples of w per row.
            float w = Screen.height * 0.067f;
            int fontSize = Mathf.RoundToInt(w * 0.35f);
            GUIStyle buttonStyle = MockGUI.GetButtonStyle(fontSize);
            GUIStyle inputBigStyle = MockGUI.GetTextfieldStyle(fontSize * 2);
            GUIStyle inputStyle = MockGUI.GetTextfieldStyle(fontSize);
            GUIStyle labelStyle = MockGUI.GetLabelStyle(fontSize);
            GUIStyle toggleStyle = MockGUI.GetToggleStyle(fontSize);

            var y = w * 0.2f;
            GUI.Label(CreateRect(y, w), "接続サーバ選択", labelStyle);
            GUI.Label(new Rect(Screen.width * 0.71f, y, Screen.width * 0.32f, w), "Local Server", labelStyle);
            y += w * 0.5f;
            var horizontalR = CreateRect(y, w * 2f);
            horizontalR.width *= 0.69f;
            var selectStyle = GUI.SelectionGrid(horizontalR, serverType, servers, 1, buttonStyle);

            // Maps the current setting to a grid index: 1 (ON) only for LOCAL, 0 for every other
            // server type.
            int localAssetType = ApplicationSettings.AssetServerType != AssetServerType.LOCAL ? 0 : 1;
            localAssetType = GUI.SelectionGrid(new Rect(Screen.width * 0.71f, y, Screen.width * 0.26f, w), localAssetType, new string[] { "OFF", "ON" }, 2, buttonStyle);

            // OFF means the main asset server, ON the local one; applied every GUI pass.
            ApplicationSettings.AssetServerType =
                localAssetType != 1 ? AssetServerType.MAIN : AssetServerType.LOCAL;
            y += w * 2.2f;

            GUI.Label(CreateRect(y, w), "ログイン", labelStyle);
            GUI.Label(new Rect(Screen.width * 0.7f + w / 2f, y, Screen.width * 0.3f, w), "ログ出力", labelStyle);
            // The value is only applied to Unity's logger when a DebugLogSupresser wakes, so it
            // affects later scenes, not the current one.
            DebugLogSupresser.LogEnabled = GUI.Toggle(new Rect(Screen.width * 0.7f, y, w / 2f, w / 2f), DebugLogSupresser.LogEnabled, string.Empty, toggleStyle);
            y += w * 0.5f;
            // PlayerPrefs returns an empty string when the key is absent, so the button label
            // switches to the new-account text until a UUID has been stored.
            var uuid = PlayerPrefs.GetString("UUID");

            if (GUI.Button(CreateRect(y, w), "API連携 (通常) > " + (uuid.Length > 0 ? "ログイン" : "新規作成"), buttonStyle)) {
                // Clearing DebugUserId here means LoadStartScene writes an empty debug id into
                // UserPrefs, replacing the one loaded in Start.
                DebugUserId = string.Empty;
                ApplicationSettings.AppMode = AppMode.PRODUCT;
                StartCoroutine(LoadStartScene());
            }
            y += w * 1.2f;

            if (GUI.Button(CreateRect(y, w), "アセットバンドルをクリア", buttonStyle)) {
                // Clears Unity's asset bundle cache and then the audio and bundle caches kept by
                // the app's own managers.
                Caching.CleanCache();
                AudioManager.CleanCache();
                AssetBundleCacheManager.CleanCache();
            }
            y += w * 1.2f;
            if (GUI.Button(CreateRect(y, w), "PlayerPrefsを全て削除 (新規作成したい場合)", buttonStyle)) {
                UserPrefs.DeleteAll();
            }
            y += w * 1.5f;
            GUI.Label(new Rect(Screen.width * 0.8f, y, Screen.width * 0.2f, w), "fps", labelStyle);
            y += w * 0.5f;
            // FPSView reads this flag only in its Awake, so toggling it affects overlays created
            // after this point.
            int fpsEnabled = !ApplicationSettings.FPSViewEnabled ? 0 : 1;
            fpsEnabled = GUI.SelectionGrid(new Rect(Screen.width * 0.68f, y, Screen.width * 0.3f, w), fpsEnabled, new string[] { "OFF", "ON" }, 2, buttonStyle);
            ApplicationSettings.FPSViewEnabled = fpsEnabled == 1;
            y += w * 1.5f;
            if (GUI.Button(CreateRect(y, w), "オーディオキャッシュを壊す。", buttonStyle)) {
                try {
                    // Directory.GetFiles throws if the cache folder does not exist; the catch
                    // below logs that instead of breaking the GUI pass.
                    string[] paths = System.IO.Directory.GetFiles(System.IO.Path.Combine(ApplicationMain.PersistentDataPath, "audio/cache/"));
                    if (paths.Length > 0) {
                        // Ten random picks with repetition allowed, so fewer than ten distinct
                        // files may be removed.
                        for (var i = 0; i < 10; i++) {
                            System.IO.File.Delete(paths[Random.Range(0, paths.Length)]);
                        }
                    }
                } catch (System.Exception ex) {
                    Debug.LogError(ex);
                }
            }

            GUI.enabled = true;
        }

        Rect CreateRect(float x, float y, float height) {
            return new Rect(x, y, Screen.width - (20 + x), height);
        }

        Rect CreateRect(float y, float height) {
            return new Rect(10, y, Screen.width - 20, height);
        }

        private IEnumerator LoadStartScene() {
            // Set before yielding so the very next OnGUI pass already returns early.
            Selected = true;
            UserPrefs.DebugUserId = DebugUserId;
            // Waits for the end of the current frame before the scene switch.
            yield return new WaitForEndOfFrame();
            UnityEngine.SceneManagement.SceneManager.LoadScene (Destination.ToString ());
        }

        void LoadUserID() {
            DebugUserId = UserPrefs.DebugUserId;
        }

        void LoadAssetBundleServerURL() {

        }
    }
}
