/*
 * A static registry of live AssetAsyncOperations, advanced from this component's Update.
 * Operations add themselves through AddOperation, which fires the start event. Each frame the
 * progress event fires first. Then every operation's Update is called, finished ones are removed,
 * and finished listeners are notified for each registered type the operation derives from. The
 * state is static, but polling happens once per frame per active instance of this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Assets
{
    public class AssetOperationEvent : UnityEvent<AssetAsyncOperation>
    {
    }
    public class AssetOperationsEvent : UnityEvent<List<AssetAsyncOperation>>
    {
    }

    /// <summary>
    /// 非同期処理オブジェクト管理クラス.
    /// </summary>
    public class AssetOperationManager : MonoBehaviour
    {
        internal static List<AssetAsyncOperation> m_InProgressOperations = new List<AssetAsyncOperation>();
        private static AssetOperationEvent m_OperationStartEvent = new AssetOperationEvent();
        private static AssetOperationsEvent m_OperationProgressEvent = new AssetOperationsEvent();
        /// <summary>
        /// This maps each type passed to AddFinishedEventListener to its event. Entries are never
        /// removed.
        /// </summary>
        private static Dictionary<System.Type, AssetOperationEvent> m_OperationFinishedEvents = new Dictionary<System.Type, AssetOperationEvent>();
        /// <summary>
        /// Keeps the registered types in first-registration order for Update to iterate. The list
        /// mirrors the dictionary's keys.
        /// </summary>
        private static List<System.Type> m_OperationTypes = new List<System.Type>();

        public static bool inProgress
        {
            get { return m_InProgressOperations.Count > 0; }
        }

        /// <summary>
        /// 表示物のあるオペレーションが進行中
        /// </summary>
        public static bool inVisibleProgress
        {
            get
            {
                // The base name is null, so only subclasses that override it, such as scene loads,
                // count here.
                return m_InProgressOperations.Exists(operation => (operation.name != null));
            }
        }

        /// <summary>
        /// 毎フレーム呼び出し.
        /// </summary>
        private void Update()
        {
            if (inProgress)
            {
                // Listeners receive the live list itself, which this loop then changes.
                m_OperationProgressEvent.Invoke(m_InProgressOperations);
            }

            // The index advances only for operations still running, because RemoveAt shifts the
            // next operation into the same slot. Count is reread on each pass, so operations
            // created during this loop are polled in the same frame.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                AssetAsyncOperation operation = m_InProgressOperations[i];
                if (operation.Update())
                {
                    ++i;
                    continue;
                }

                // The operation is removed before its finished listeners run. Operations that
                // ended with an error reach these listeners too, so callers should check error.
                m_InProgressOperations.RemoveAt(i);
                for (int j = 0, q = m_OperationTypes.Count; j < q; ++j)
                {
                    System.Type type = m_OperationTypes[j];
                    // A LoadSceneOperation fires the listeners registered for LoadSceneOperation
                    // and for AssetAsyncOperation, in registration order.
                    if (type.IsAssignableFrom(operation.GetType()))
                    {
                        m_OperationFinishedEvents[type].Invoke(operation);
                    }
                }
            }
        }

        public static void AddFinishedEventListener<T>(UnityAction<AssetAsyncOperation> listener) where T : AssetAsyncOperation
        {
            AssetOperationEvent @event;
            // The first listener for a type creates its event and records the type for Update.
            if (!m_OperationFinishedEvents.TryGetValue(typeof(T), out @event))
            {
                @event = new AssetOperationEvent();
                m_OperationFinishedEvents.Add(typeof(T), @event);
                m_OperationTypes.Add(typeof(T));
            }
            @event.AddListener(listener);
        }

        public static void RemoveFinishedEventListener<T>(UnityAction<AssetAsyncOperation> listener) where T : AssetAsyncOperation
        {
            AssetOperationEvent @event;
            // Removing a listener for a type that was never registered does nothing.
            if (m_OperationFinishedEvents.TryGetValue(typeof(T), out @event))
            {
                @event.RemoveListener(listener);
            }
        }

        /// <summary>
        /// AssetAsyncOperationを追加.
        /// </summary>
        internal static void AddOperation(AssetAsyncOperation operation)
        {
            m_InProgressOperations.Add(operation);
            m_OperationStartEvent.Invoke(operation);
        }

        /// <summary>
        /// AssetAsyncOperationを追加したイベントリスナー登録.
        /// </summary>
        public static void AddStartEventListener(UnityAction<AssetAsyncOperation> listener)
        {
            m_OperationStartEvent.AddListener(listener);
        }

        /// <summary>
        /// AssetAsyncOperationを追加したイベントリスナー削除.
        /// </summary>
        public static void RemoveStartEventListener(UnityAction<AssetAsyncOperation> listener)
        {
            m_OperationStartEvent.RemoveListener(listener);
        }

        /// <summary>
        /// AssetAsyncOperation進捗イベントリスナー登録.
        /// </summary>
        public static void AddProgressEventListener(UnityAction<List<AssetAsyncOperation>> listener)
        {
            m_OperationProgressEvent.AddListener(listener);
        }

        /// <summary>
        /// AssetAsyncOperation進捗イベントリスナー削除.
        /// </summary>
        public static void RemoveProgressEventListener(UnityAction<List<AssetAsyncOperation>> listener)
        {
            m_OperationProgressEvent.RemoveListener(listener);
        }

        /// <summary>
        /// シーンアセットロード.
        /// </summary>
        public static LoadSceneOperation LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Loading starts at once. The wrapper is registered with this manager by its base
            // constructor.
            return new LoadSceneOperation(sceneName, SceneManager.LoadSceneAsync(sceneName, mode));
        }

        /// <summary>
        /// シーンアセットアンロード.
        /// </summary>
        public static void UnloadScene(string sceneName)
        {
            // Unloads without creating a tracked operation, so it never shows up in inProgress.
            SceneManager.UnloadScene(sceneName);
        }

        /// <summary>
        /// 指定した非同期オブジェクトが更新完了するのを待つコルーチン.
        /// <example>
        /// <code>
        /// public IEnumerator SomeOperation()
        /// {
        ///     LoadSceneOperation loadSceneOperation = AssetOperationManager.LoadScene("hoge", LoadSceneMode.Additive);
        ///     yield return AssetOperationManager.WaitForOperation(loadSceneOperation);
        /// }
        /// </code>
        /// </example>
        /// </summary>
        public static IEnumerator WaitForOperation(CustomYieldInstruction operation)
        {
            // Reads keepWaiting once per frame. For AnimateOperation, TimerOperation and
            // WaitForFrames, that read itself advances their state.
            while (operation.keepWaiting)
            {
                yield return null;
            }
        }
    }
}
