/*
 * Cache error kinds: none, normal, unauthorized access or audio bank status.
 */
namespace BraleZo.ReversiD.Cache {
	public enum CacheErrorType {
		NONE,
		NORMAL,
		UNAUTHORIZED_ACCESS,
		AUDIOBANK_STATUS
	}
}
