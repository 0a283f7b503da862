/*
 * Base class for asynchronous tasks that a manager polls each frame. A subclass supplies IsDone
 * and can hook OnUpdate and OnUpdateEnd. Once an error is set or IsDone is true, Update returns
 * false and keepWaiting stays false.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// 非同期処理オブジェクトの基底クラス.
    /// </summary>
    public abstract class AssetAsyncOperation : CustomYieldInstruction
    {
        /// <summary>
        /// This field is protected internal so that ParallelOperation can set it on its child
        /// operations.
        /// </summary>
        protected internal string m_Error;

        protected abstract bool IsDone();

        private bool m_KeepWaiting = true;

        public AssetAsyncOperation()
        {
            // Registration happens in the base constructor. Start listeners therefore receive the
            // operation before a derived constructor's body has assigned its fields.
            AssetOperationManager.AddOperation(this);
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string error { get { return m_Error; } }

        public override bool keepWaiting { get { return m_KeepWaiting; } }

        public bool Update()
        {
            OnUpdate();
            // A non-null error ends the operation even when IsDone would still be false.
            if (m_Error != null || IsDone())
            {
                OnUpdateEnd();
                m_KeepWaiting = false;
            }
            return m_KeepWaiting;
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnUpdateEnd()
        {
        }

        /// <summary>
        /// オペレーション名
        /// </summary>
        public virtual string name { get { return null; } }

        /// <summary>
        /// プログレスバー更新用(未サポート)
        /// </summary>
        public virtual float progress { get { return -1f; } }
    }
}
