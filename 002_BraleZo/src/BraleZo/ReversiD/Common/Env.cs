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
        // Battle areas alternate between heaven and hell by their number; NONE is no environment.
        DAY = HEAVEN,
        NIGHT = HELL,
        ENV_DNA = DAY,
        ENV_RNA = NIGHT,
        NONE = UNKNOWN,
        // The event environment, as the battle model converter names it.
        Event = EVENT,
    }
}
