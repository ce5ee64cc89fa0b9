/*
 * Polling scheduler that does nothing: start, stop and forcing are no-ops, and status is always a
 * fresh default PeriodicalTaskStatus.
 */
using GartaRa.Data.Remote;

namespace GartaRa.SnmpService.Manager
{
    public class NullPollingScheduler : IPollingScheduler
    {
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void ForceNow()
        {
        }
        
        public PeriodicalTaskStatus GetStatus()
        {
            return new PeriodicalTaskStatus();
        }
    }
}
