/*
 * Runs in two phases. It first polls an asset bundle request for AudioResourceSetting assets; if
 * that request ends without error, it stores them and builds the audio project. Once the request
 * reference is cleared, every later update defers to the base operation.
 */
namespace BraleZo.ReversiD.Assets
{
    public class AudioSetupProjectOperationFull : AudioSetupProjectOperation
    {
        AssetBundleLoadAssetOperation m_ResourceSettingsRequest;

        public AudioSetupProjectOperationFull(AssetBundleLoadAssetOperation resourceSettingsRequest, string projectFilePath,  string audioFileDirectory) : base(projectFilePath, audioFileDirectory)
        {
            m_ResourceSettingsRequest = resourceSettingsRequest;
        }

        #region implemented abstract members of AssetBundleLoadOperation

        protected override void OnUpdate()
        {
            if (m_ResourceSettingsRequest != null)
            {
                if (!m_ResourceSettingsRequest.keepWaiting)
                {
                    // The request's error is copied so the operation reports it; settings and the
                    // project are built only when the error is null.
                    m_Error = m_ResourceSettingsRequest.error;
                    if (m_Error == null)
                        FinishDownloadBankSettings();

                    // Cleared only after FinishDownloadBankSettings, because that method reads the
                    // assets from this request.
                    m_ResourceSettingsRequest = null;
                }
            }
            else
            {
                base.OnUpdate();
            }
        }

        #endregion

        void FinishDownloadBankSettings()
        {
            resourceSettings = m_ResourceSettingsRequest.GetAssets<AudioResourceSetting>();

            CreateAudioProject();
        }
    }
}
