namespace BraleZo.ReversiD.Common
{
    public enum Env
    {
        /// <summary>
        /// The zero value UNKNOWN is what an unset Env field holds, so it marks an environment that
        /// was never assigned.
        /// </summary>
        UNKNOWN,
        HEAVEN,
        HELL,
        TITAN,
        EVENT,
    }
}
