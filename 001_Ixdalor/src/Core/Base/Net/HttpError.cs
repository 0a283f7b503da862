namespace Ixdalor.Core.Base.Net
{
    /// <summary>
    /// A failed request: the HTTP status (0 for a request that could not be made, -9000 when no
    /// reply came) and the reply body or the reason.
    /// </summary>
    public class HttpError
    {
        public HttpError(int code, string description)
        {
            this.Code = code;
            this.Description = description;
        }

        public int Code { get; private set; }

        public string Description { get; private set; }
    }
}
