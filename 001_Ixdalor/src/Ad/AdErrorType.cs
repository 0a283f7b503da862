namespace Ixdalor.Ad
{
    /// <summary>
    /// The error types that the event reporter acts on.
    /// </summary>
    internal static class AdErrorType
    {
        /// <summary>
        /// A resent event that the server refused as a bad request; it is dropped from the queue.
        /// </summary>
        internal const ErrorType ResentErrorBadParameter = ErrorType.INVALID_REQUEST;
    }
}
