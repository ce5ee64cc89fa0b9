using System;
using System.Threading;

namespace GartaRa.Data.Helpers
{
    public static class ThreadSleepExtensions
    {
        private const int StepMilliseconds = 100;

        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds, in short steps, and
        /// returns early as soon as stopCondition is true.
        /// </summary>
        public static void ThreadSleepWithCondition(this int milliseconds, Func<bool> stopCondition)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!stopCondition())
            {
                var left = (until - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                    return;
                Thread.Sleep((int)Math.Min(left, StepMilliseconds) + 1);
            }
        }
    }
}
