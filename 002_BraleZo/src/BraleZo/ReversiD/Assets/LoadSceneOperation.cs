/*
 * Wraps the AsyncOperation of a scene load and finishes when its isDone is true. Its non-null name
 * makes it count as visible progress. It keeps the base progress of -1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// シーンをロードするタスク.
    /// </summary>
    public class LoadSceneOperation : AssetAsyncOperation
    {
        private string m_SceneName;
        private AsyncOperation m_AsyncOperation;

        public LoadSceneOperation(string sceneName, AsyncOperation asyncOperation)
        {
            m_SceneName = sceneName;
            m_AsyncOperation = asyncOperation;
        }

        protected override bool IsDone()
        {
            return m_AsyncOperation.isDone;
        }

        public override string name { get { return "シーン「" + m_SceneName + "」をロード中"; } }
    }
}
