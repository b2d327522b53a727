using System;
using System.Threading;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public class WsJitter
    {
        // Fields
        private readonly int _jitterAmountMinutes;
        private Timer _timer;

        public WsJitter(int jitterAmountMinutes)
        {
            _jitterAmountMinutes = jitterAmountMinutes;
        }

        /// <summary>
        /// Starts the internal jitter timer.
        /// </summary>
        /// <returns>Returns an int - the jitter amount</returns>
        private int StartJitter()
        {
            // Get a random instance
            Random rnd = new Random();

            // Generate random jitter amount
            double jitterAmount = _jitterAmountMinutes + rnd.NextDouble() * _jitterAmountMinutes;

            // The timer
            _timer = new Timer(_ =>
            {
                // Stop jitter
                StopJitter();
            }, null, (int)(jitterAmount * 60000), Timeout.Infinite);

            // Truncated toward zero, so 7.8 minutes reports as 7.
            return (int)jitterAmount;
        }

        /// <summary>
        /// Stops the internal timer
        /// </summary>
        /// <returns></returns>
        public void StopJitter()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Resets the limits and starts the jitter if it is not running
        /// </summary>
        /// <param name="wsLimits">The ws limits instance</param>
        /// <returns>Returns an int - the jitter amount</returns>
        public int Jitter(ref WsLimits wsLimits)
        {
            // Reset everything and start the jitter
            if (_timer == null)
            {
                // Limits are reset only when a new jitter period starts; a call during a running
                // period changes nothing and returns 0.
                wsLimits = new WsLimits(0);
                return StartJitter();
            }

            return 0;
        }
    }
}
