/*
 * Base class for an operation that runs child operations pulled from GetNext, at most m_MaxCount
 * at a time. The first poll fills up to that limit, and after that each finished child is replaced
 * by one more. The parent ends when GetNext gives null and no children remain, or when a child
 * reports an error. The children are registered with the manager, which advances them; this class
 * only reads their keepWaiting and error.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// 並列タスクの基底クラス.
    /// </summary>
    public abstract class ParallelOperation : AssetAsyncOperation
    {
        protected int m_MaxCount { get; private set; }
        /// <summary>
        /// m_Completed is the sum of the rates of finished children. m_ProgressTotal divides it in
        /// progress and stays 1 unless a subclass sets it.
        /// </summary>
        protected int m_Completed;
        protected int m_ProgressTotal = 1;

        private List<AssetAsyncOperation> m_InProgressOperations;
        private Dictionary<AssetAsyncOperation, int> m_OperationRates;

        public ParallelOperation(int maxCount)
        {
            m_MaxCount = maxCount;
            m_InProgressOperations = new List<AssetAsyncOperation>();
            m_OperationRates = new Dictionary<AssetAsyncOperation, int>();
        }

        /// <summary>
        /// 次のタスクを取得する.
        /// </summary>
        protected abstract AssetAsyncOperation GetNext(out int rate);

        protected override bool IsDone()
        {
            // If GetNext gives nothing on the first fill, the list stays empty and the parent ends
            // on that same poll.
            return m_InProgressOperations.Count == 0;
        }

        protected override void OnUpdate()
        {
            if (m_InProgressOperations.Count > 0)
            {
                for (int i = 0; i < m_InProgressOperations.Count;)
                {
                    var operation = m_InProgressOperations[i];

                    if (operation.keepWaiting)
                    {
                        ++i;
                        continue;
                    }

                    OnOperationFinished(operation);

                    // On an error the failing child stays in the list, and OnUpdateEnd then visits
                    // it along with its siblings.
                    m_Error = operation.error;

                    if (m_Error != null)
                    {
                        return;
                    }

                    m_Completed += m_OperationRates[operation];

                    m_InProgressOperations.RemoveAt(i);
                    m_OperationRates.Remove(operation);
                    // The replacement is appended, so this pass reaches it. A fresh child is
                    // normally still waiting and is skipped.
                    FillProgressOperations(1);
                }
            }
            else
            {
                // This branch runs only with an empty list, which in practice is the first poll.
                FillProgressOperations(m_MaxCount);
            }
        }

        /// <summary>
        /// 並列タスクをnum数までキューから取得する.
        /// num数すべて取得できたらtrueを返す.
        /// </summary>
        private bool FillProgressOperations(int num)
        {
            bool completed = true;
            for (int i = 0; i < num; ++i)
            {
                int rate = 1;
                AssetAsyncOperation operation = GetNext(out rate);
                // Filling stops at the first null, even below num.
                if (operation == null)
                {
                    completed = false;
                    break;
                }

                m_InProgressOperations.Add(operation);
                // A child's rate is its weight in progress.
                m_OperationRates[operation] = rate;
            }
            return completed;
        }

        protected override void OnUpdateEnd()
        {
            for (int i = 0, l = m_InProgressOperations.Count; i < l; ++i)
            {
                // Siblings still listed get an error, so the manager ends them on their next
                // Update.
                m_InProgressOperations[i].m_Error = "Other Operation has an Error.";
            }

            m_InProgressOperations = null;
            m_OperationRates = null;
        }

        protected virtual void OnOperationFinished(AssetAsyncOperation operation)
        {
        }

        public override float progress
        {
            get
            {
                // Children reporting a negative progress, such as the base value of -1, add
                // nothing until they finish. For example, with a total of 4, completed 2 and one
                // rate-2 child at 0.5, progress is (2 + 1) / 4 = 0.75.
                float current = 0f;
                if (m_InProgressOperations != null)
                {
                    for (int i = 0, l = m_InProgressOperations.Count; i < l; ++i)
                    {
                        var operation = m_InProgressOperations[i];
                        if (operation.progress < 0f)
                        {
                            continue;
                        }
                        current += (operation.progress * m_OperationRates[operation]);
                    }
                }
                float progress = (m_Completed + current) / m_ProgressTotal;
                return progress;
            }
        }
    }
}
