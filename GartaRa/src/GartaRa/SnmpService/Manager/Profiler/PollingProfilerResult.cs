/*
 * Holds one AggregateValue per metric for the polling phase and prints them all as one JSON-like
 * object. Profiler's environment poll feeds Cpu, Memory, ThreadPool and Threads only while the
 * agent reports polling and not discovering. The timing, per-device, packet, byte and OID
 * aggregates get samples only from callers of their getters. All aggregates are built in the
 * constructor and exposed through get-only properties, so each instance keeps the same aggregates
 * for its whole life.
 */
using System;
using System.Runtime;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class PollingProfilerResult
    {
        public PollingProfilerResult()
        {
            Cpu = new AggregateValue<TimeSpan>();
            Memory = new AggregateValue<long>();
            ThreadPool = new AggregateValue<long>();
            Threads = new AggregateValue<long>();

            Time = new AggregateValue<TimeSpan>();
            Devices = new AggregateValue<long>();
            TimePerDevice = new AggregateValue<TimeSpan>();
            CachedPollTableRetrievalTime = new AggregateValue<TimeSpan>();
            PollTableRetrievalTime = new AggregateValue<TimeSpan>();
            PacketsSentPerDevice = new AggregateValue<long>();
            PacketsReceivedPerDevice = new AggregateValue<long>();
            BytesSentPerDevice = new AggregateValue<long>();
            BytesReceivedPerDevice = new AggregateValue<long>();
            OidRequests = new AggregateValue<long>();
            OidTaskCount = new AggregateValue<long>();
        }

        /// <summary>
        /// Cpu holds the processor time used since the previous environment poll, as a duration and
        /// not a percentage.
        /// </summary>
        public AggregateValue<TimeSpan> Cpu { get; } 
        public AggregateValue<long> Memory { get; }
        public AggregateValue<long> ThreadPool { get; }
        public AggregateValue<long> Threads { get; }

        public AggregateValue<TimeSpan> Time { get; }
        public AggregateValue<long> Devices { get; }
        public AggregateValue<TimeSpan> TimePerDevice { get; }
        public AggregateValue<TimeSpan> CachedPollTableRetrievalTime { get; }
        public AggregateValue<TimeSpan> PollTableRetrievalTime { get; }
        public AggregateValue<long> PacketsSentPerDevice { get; }
        public AggregateValue<long> PacketsReceivedPerDevice { get; }
        public AggregateValue<long> BytesSentPerDevice { get; }
        public AggregateValue<long> BytesReceivedPerDevice { get; }
        public AggregateValue<long> OidRequests { get; }
        public AggregateValue<long> OidTaskCount { get; }

        public override string ToString()
        {
            // The keys match the property names, and an aggregate with no samples prints as null.
            // This object appears under "Polling" in the file Profiler saves.
            return $"{{ \"Cpu\": {Cpu}, \"Memory\": {Memory}, \"ThreadPool\": {ThreadPool}, \"Threads\": {Threads}, \"Time\": {Time}, \"Devices\": {Devices}, " +
                $"\"TimePerDevice\": {TimePerDevice}, \"CachedPollTableRetrievalTime\": {CachedPollTableRetrievalTime}, \"PollTableRetrievalTime\": {PollTableRetrievalTime}, " +
                $"\"PacketsSentPerDevice\": {PacketsSentPerDevice}, \"PacketsReceivedPerDevice\": {PacketsReceivedPerDevice}, " +
                $"\"BytesSentPerDevice\": {BytesSentPerDevice}, \"BytesReceivedPerDevice\": {BytesReceivedPerDevice}, \"OidRequests\": {OidRequests}, \"OidTaskCount\": {OidTaskCount} }}";
        }
    }
}
