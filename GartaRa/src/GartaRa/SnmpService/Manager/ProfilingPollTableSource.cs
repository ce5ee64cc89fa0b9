/*
 * Decorates another poll table source by timing each GetPollTableFor call. It adds the elapsed
 * time to the profiler's PollTableRetrievalTime series and returns the underlying result
 * unchanged.
 */
using GartaRa.SnmpService.Manager.Profiler;

namespace GartaRa.SnmpService.Manager
{
    public class ProfilingPollTableSource : IPollTableSource
    {
        private readonly IProfiler _profiler;
        private readonly IPollTableSource _underlying;

        public ProfilingPollTableSource(IProfiler profiler, IPollTableSource underlying)
        {
            _profiler = profiler;
            _underlying = underlying;
        }

        public PollTable GetPollTableFor(ModelDescriptor modelDescriptor, string agentVersion, System.Guid dataCollectorId)
        {
            // The sample is added when the using block is disposed, so it is recorded even if the
            // underlying call throws.
            using (new ElapsedTimeProfiler(span => _profiler.Polling.PollTableRetrievalTime.AddSample(new TimeSpanSample(span))))
            {
                return _underlying.GetPollTableFor(modelDescriptor, agentVersion, dataCollectorId);
            }
        }
    }
}
