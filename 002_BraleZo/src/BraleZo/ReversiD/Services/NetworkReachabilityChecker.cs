/*
 * Judges connectivity from Unity's internetReachability while tolerating one bad reading. Each
 * NotReachable result increments a static error count, and any other result resets it to zero.
 * IsOnline reports offline once the count reaches thresholdLevel.
 */
namespace BraleZo.ReversiD.Services
{
    /// <summary>
    /// Network的に本当にアクセスできるかを判断する
    /// </summary>
    public class NetworkReachabilityChecker
    {		
        /// <summary>
        /// エラーカウント
        /// </summary>
        private static int errorCount = 0;

		/// <summary>
		/// With 2, a first NotReachable reading still returns online (count 1). A second
		/// consecutive one returns offline (count 2), as does every later one until a reachable
		/// reading or Destroy resets it.
		/// </summary>
		private static readonly int thresholdLevel = 2;

        /// <summary>
        /// オンラインかどうか。
        /// </summary>
        public static bool IsOnline()
        {
            if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                // 回線が途切れている
                errorCount++;
            } else
            {
                // 回線が接続できた。
                ResetErrorCount();
            }

            // エラーの回数が多ければオフライン
            return errorCount < thresholdLevel;
        }

        /// <summary>
        /// シーンをまたぐ時にエラーカウントも消えるようにする。
        /// </summary>
        public static void Destroy()
        {
            ResetErrorCount ();
        }

        /// <summary>
        /// エラーカウントをリセットする。
        /// </summary>
        private static void ResetErrorCount()
        {
            errorCount = 0;
        }
    }
}
