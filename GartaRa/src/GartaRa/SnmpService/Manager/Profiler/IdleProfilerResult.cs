/*
 * Holds the environment aggregates that Profiler's poll fills while the agent is neither
 * discovering nor polling, and prints them as one JSON-like object. These are CPU time, working
 * set, thread-pool threads in use and process threads.
 */
using System;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class IdleProfilerResult
    {
        public IdleProfilerResult()
        {
            Cpu = new AggregateValue<TimeSpan>();
            Memory = new AggregateValue<long>();
            ThreadPool = new AggregateValue<long>();
            Threads = new AggregateValue<long>();
        }

        public AggregateValue<TimeSpan> Cpu { get; } 
        public AggregateValue<long> Memory { get; }
        public AggregateValue<long> ThreadPool { get; }
        public AggregateValue<long> Threads { get; }

        public override string ToString()
        {
            return $"{{ \"Cpu\": {Cpu}, \"Memory\": {Memory}, \"ThreadPool\": {ThreadPool}, \"Threads\": {Threads} }}";
        }
    }
}
