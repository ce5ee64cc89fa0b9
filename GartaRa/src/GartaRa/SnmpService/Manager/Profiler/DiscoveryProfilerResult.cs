/*
 * Holds one AggregateValue per metric for the discovery phase and prints them all as one JSON-like
 * object. Profiler's environment poll feeds Cpu, Memory, ThreadPool and Threads while the agent
 * reports discovering. Time, Devices and the packet and byte aggregates get samples only from
 * callers of their getters. Every aggregate is created in the constructor, and the properties are
 * get-only, so none is ever null or replaced.
 */
using System;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class DiscoveryProfilerResult
    {
        public DiscoveryProfilerResult()
        {
            Cpu = new AggregateValue<TimeSpan>();
            Memory = new AggregateValue<long>();
            ThreadPool = new AggregateValue<long>();
            Threads = new AggregateValue<long>();

            Time = new AggregateValue<TimeSpan>();
            Devices = new AggregateValue<long>();
            PacketsSent = new AggregateValue<long>();
            PacketSendTime = new AggregateValue<TimeSpan>();
            PacketsReceived = new AggregateValue<long>();
            BytesSent = new AggregateValue<long>();
            BytesReceived = new AggregateValue<long>();
        }

        public AggregateValue<TimeSpan> Cpu { get; }
        public AggregateValue<long> Memory { get; }
        public AggregateValue<long> ThreadPool { get; }
        public AggregateValue<long> Threads { get; }

        public AggregateValue<TimeSpan> Time { get; }
        public AggregateValue<long> Devices { get; }
        public AggregateValue<long> PacketsSent { get; }
        public AggregateValue<TimeSpan> PacketSendTime { get; }
        public AggregateValue<long> PacketsReceived { get; }
        public AggregateValue<long> BytesSent { get; }
        public AggregateValue<long> BytesReceived { get; }

        public override string ToString()
        {
            // An aggregate with no samples prints as null, so every key is present even before
            // anything has been measured.
            return $"{{ \"Cpu\": {Cpu}, \"Memory\": {Memory}, \"ThreadPool\": {ThreadPool}, \"Threads\": {Threads}, \"Time\": {Time}, \"Devices\": {Devices}, " +
                   $"\"PacketsSent\": {PacketsSent}, \"PacketSendTime\": {PacketSendTime}, \"PacketsReceived\": {PacketsReceived}, " +
                   $"\"BytesSent\": {BytesSent}, \"BytesReceived\": {BytesReceived}}}";
        }
    }
}
