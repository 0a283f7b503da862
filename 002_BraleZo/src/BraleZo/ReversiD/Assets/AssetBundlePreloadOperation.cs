/*
 * Runs a preload as a ParallelOperation, loading all queued audio banks before any asset bundles.
 * The constructor copies both setting maps' names into queues and adds up m_ProgressTotal: each
 * audio bank counts as its number of audio resource settings, or 1 if it has none, and each bundle
 * counts as 1. GetNext takes one name per call and reports the same weight. OnOperationFinished
 * records a failed bank and unloads banks flagged true. The caller's dictionaries are held, not
 * copied, and entries are removed from them as work proceeds.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// AssetBundleのプリロード操作を表します。
	/// </summary>
	public class AssetBundlePreloadOperation : ParallelOperation
	{
        #region Variable

        // AudioBank の操作用キュー
        List<string> m_AudioBankNames;
        /// <summary>
        /// The value is true for banks that are unloaded as soon as their preload finishes, and
        /// false for banks that stay loaded.
        /// </summary>
        Dictionary<string, bool> m_AudioBankPreloadSettings;

        // AssetBundle の操作用キュー
        List<string> m_AssetBundleNames;
        /// <summary>
        /// The value is passed as autoUnload to SearchAssetAsync.
        /// </summary>
        Dictionary<string, bool> m_AssetBundlePreloadSettings;
        #endregion Variable

        #region Property

        /// <summary>
        /// Preloadに失敗したバンドル名
        /// </summary>
        public string errorBankName { get; private set; }

        #endregion Property

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="audioBankPreloadSettings">Preloadを行うAudioBank名と、ロード後にアンロードするかの設定</param>
        /// <param name="assetBundlePreloadSettings">Preloadを行うAssetBundle名と、自動アンロードするかの設定</param>
		public AssetBundlePreloadOperation(Dictionary<string, bool> audioBankPreloadSettings, Dictionary<string, bool> assetBundlePreloadSettings) : base(4)
		{
            // The total is reset before it is summed, so progress is based only on this preload's
            // items.
            m_ProgressTotal = 0;

            // AudioBankの名称リストの設定
            m_AudioBankPreloadSettings = audioBankPreloadSettings;
            m_AudioBankNames = new List<string>();
            foreach (var name in audioBankPreloadSettings.Keys) {
                m_AudioBankNames.Add(name);

                // AudioBank の読み込み数を計算。
                // 大型AudioBank分割対応の影響で複数ファイルが対象になるものがある。
                List<AudioResourceSetting> bankSettings;
                if (AudioManager.TryGetAudioResourceSettings(name, out bankSettings)) {
                    // A bank split into three files counts as 3.
                    m_ProgressTotal += bankSettings.Count;
                }
                else {
                    m_ProgressTotal += 1;
                }
            }

            // AssetBundle名のリストの設定
            m_AssetBundlePreloadSettings = assetBundlePreloadSettings;
            // The keys are copied into a list so the queue can be drained while entries are
            // removed from the dictionary.
            m_AssetBundleNames = new List<string>(assetBundlePreloadSettings.Keys);
            m_ProgressTotal += assetBundlePreloadSettings.Count;
    	}

        #endregion Constructor

        #region Method

        /// <summary>
        /// 新規アセットを取得する処理
        /// </summary>
        /// <param name="rate">対象の名前での進捗読み込み率</param>
        protected override AssetAsyncOperation GetNext(out int rate)
        {
            // A weight of 1 matches the constructor's count for bundles and for banks without
            // settings.
            rate = 1;
            AssetAsyncOperation operation = null;

            if (m_AudioBankNames.Count > 0) {
                // AudioBankの読込み
                var name = m_AudioBankNames[0];
                // The name is taken from the front, so audio banks load in the dictionary's key
                // order.
                operation = AudioManager.LoadBankAsync(name);
                m_AudioBankNames.RemoveAt(0);

                // AudioBank の読み込み数を計算。
                // 大型AudioBank分割対応の影響で複数ファイルが対象になるものがある。
                List<AudioResourceSetting> bankSettings;
                if (AudioManager.TryGetAudioResourceSettings(name, out bankSettings)) {
                    // This repeats the constructor's lookup so that the weights reported add up to
                    // m_ProgressTotal.
                    rate = bankSettings.Count;
                }
            }
            else if (m_AssetBundleNames.Count > 0) {
                // AssetBundleの読込み
                var name = m_AssetBundleNames[0];
                var autoUnload = m_AssetBundlePreloadSettings[name];
                // The search uses a null asset name and takes autoUnload from the bundle's own
                // flag.
                operation = AssetBundleManager.SearchAssetAsync(name, null, autoUnload);
                m_AssetBundleNames.RemoveAt(0);
                // This removes the entry from the dictionary the caller passed in.
                m_AssetBundlePreloadSettings.Remove(name);
            }

            // Once both queues are empty this returns null.
            return operation;
        }
        /// <summary>
        /// アセット取得が完了した際の処理
        /// </summary>
        /// <param name="operation"></param>
        protected override void OnOperationFinished(AssetAsyncOperation operation)
        {
            // Only audio bank results are handled here; bundle operations fall through unchanged.
            var audioBankOperation = operation as AudioLoadBankOperation;
            if (audioBankOperation != null) {
                // AudioBank関連のPreload失敗を記録。
                if (audioBankOperation.bankStatusError) {
                    // Only the most recent failed bank is kept.
                    errorBankName = audioBankOperation.bankName;
                }

                var audioBankName = audioBankOperation.bankName;
                if (m_AudioBankPreloadSettings.ContainsKey(audioBankName)) {
                    // Banks flagged true are unloaded right after loading, and banks flagged false
                    // stay resident.
                    if (m_AudioBankPreloadSettings[audioBankName]) {
                        AudioManager.UnloadBank(audioBankName);
                    }

                    // Removing the entry means a second finish for the same bank does not unload
                    // it again.
                    m_AudioBankPreloadSettings.Remove(audioBankName);
                }
            }
        }

        /// <summary>
        /// ロード中の処理
        /// </summary>
        protected override void OnUpdateEnd()
        {
            base.OnUpdateEnd();

            if (errorBankName != null) {
                // Deleting the audio versions file only when a bank failed leaves it intact after
                // a clean preload.
                AudioManager.DeleteVersionsFile();
            }
        }

        #endregion Method

        #region Other
        /// <summary>
        /// 表示する名前
        /// </summary>
        public override string name
        {
            get { return "Preload 中"; }
        }

        #endregion Other
    }
}
