namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    /// <summary>
    /// The reconnect backoff, derived from the connect tries already made: 30 seconds after no try,
    /// 30 more for each try, up to 5 minutes; it is never 0. Reading it changes nothing, so the
    /// logged delay is the one the timer gets.
    /// </summary>
    public class WsLimits
    {
        private const int DELAY_STEP_IN_SECONDS = 30;
        private const int MAX_DELAY_IN_SECONDS = 300;

        private readonly int _tries;

        public int NextConnectTryInSeconds
            => Math.Min(DELAY_STEP_IN_SECONDS * (_tries + 1), MAX_DELAY_IN_SECONDS);

        /// <param name="tries">The connect tries already made.</param>
        public WsLimits(int tries)
        {
            _tries = Math.Max(tries, 0);
        }
    }
}
