/*
 * Holds the report-phase aggregates (Time, Devices, Size, CompressedSize, RenderTime,
 * CompressTime, WcfTime) and prints them as one JSON-like object. Profiler only creates and prints
 * this object; samples come from callers of the getters. Each aggregate prints null until its
 * first sample arrives.
 */
using System;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class ReportProfilerResult
    {
        public ReportProfilerResult()
        {
            Time = new AggregateValue<TimeSpan>();
            Devices = new AggregateValue<long>();
            Size = new AggregateValue<long>();
            CompressedSize = new AggregateValue<long>();
            RenderTime = new AggregateValue<TimeSpan>();
            CompressTime = new AggregateValue<TimeSpan>();
            WcfTime = new AggregateValue<TimeSpan>();
        }

        public AggregateValue<TimeSpan> Time { get; }
        public AggregateValue<long> Devices { get; }
        public AggregateValue<long> Size { get; }
        public AggregateValue<long> CompressedSize { get; }
        public AggregateValue<TimeSpan> RenderTime { get; }
        public AggregateValue<TimeSpan> CompressTime { get; }
        public AggregateValue<TimeSpan> WcfTime { get; }

        public override string ToString()
        {
            return $"{{ \"Time\": {Time}, \"Devices\": {Devices}, \"Size\": {Size}, \"CompressedSize\": {CompressedSize}, \"RenderTime\": {RenderTime}, \"CompressTime\": {CompressTime}, \"WcfTime\": {WcfTime} }}";
        }
    }
}
