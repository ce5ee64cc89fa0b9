/*
 * Wraps one measured value with the arithmetic and comparisons AggregateValue needs, so one
 * aggregator serves both counts and durations. NumberSample and TimeSpanSample add, divide and
 * compare their values and return new objects instead of changing themselves. NullSample stands
 * for a missing reading: it has Count 0, yields the other sample on Add and never compares as
 * larger or smaller. Equals goes through IsEqual, and the hash comes from Value.
 */
using System;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public abstract class Sample<T>
    {
        public T Value { get; protected set; }

        /// <summary>
        /// The number of readings a sample adds to an aggregate's hit count; AggregateValue adds it
        /// to _count.
        /// </summary>
        public virtual int Count => 1;

        public abstract Sample<T> Add(Sample<T> sample);
        public abstract Sample<T> Divide(long divisor);
        public abstract bool IsGreaterThan(Sample<T> sample);
        public abstract bool IsSmallerThan(Sample<T> sample);
        public abstract bool IsEqual(Sample<T> sample);

        public override bool Equals(object obj)
        {
            return obj is Sample<T> sample && IsEqual(sample);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class NumberSample : Sample<long>
    {
        public NumberSample(long value)
        {
            Value = value;
        }
        
        public override Sample<long> Add(Sample<long> sample)
        {
            return new NumberSample(Value + sample.Value);
        }

        public override Sample<long> Divide(long divisor)
        {
            // Integer division truncates, so 7 / 2 gives 3. A divisor of 0 throws
            // DivideByZeroException.
            return new NumberSample(Value / divisor);
        }

        public override bool IsGreaterThan(Sample<long> sample)
        {
            return Value > sample.Value;
        }
        
        public override bool IsSmallerThan(Sample<long> sample)
        {
            return Value < sample.Value;
        }

        public override bool IsEqual(Sample<long> sample)
        {
            return Value == sample.Value;
        }
    }

    public class NullSample<T> : Sample<T> where T : struct
    {
        public NullSample()
        {
            Value = default;
        }
        
        public override Sample<T> Add(Sample<T> sample)
        {
            // NullSample plus x yields the same x instance, not a new sample.
            return sample;
        }

        public override Sample<T> Divide(long divisor)
        {
            // Dividing returns this same instance, so an empty reading stays empty.
            return this;
        }

        public override bool IsGreaterThan(Sample<T> sample)
        {
            return false;
        }

        public override bool IsSmallerThan(Sample<T> sample)
        {
            return false;
        }

        public override bool IsEqual(Sample<T> sample)
        {
            return sample is NullSample<T>;
        }

        /// <summary>
        /// A Count of 0 means adding this sample to an aggregate does not raise its hit count.
        /// </summary>
        public override int Count => 0;

        public override string ToString()
        {
            return "<no sample>";
        }
    }

    public class TimeSpanSample : Sample<TimeSpan>
    {
        public TimeSpanSample(TimeSpan value)
        {
            Value = value;
        }

        public override Sample<TimeSpan> Add(Sample<TimeSpan> sample)
        {
            return new TimeSpanSample(Value + sample.Value);
        }

        public override Sample<TimeSpan> Divide(long divisor)
        {
            // Division works on ticks: 10 s (100,000,000 ticks) divided by 3 gives 33,333,333
            // ticks, about 3.3333333 s.
            return new TimeSpanSample(TimeSpan.FromTicks(Value.Ticks / divisor));
        }

        public override bool IsGreaterThan(Sample<TimeSpan> sample)
        {
            return Value > sample.Value;
        }
        
        public override bool IsSmallerThan(Sample<TimeSpan> sample)
        {
            return Value < sample.Value;
        }

        public override bool IsEqual(Sample<TimeSpan> sample)
        {
            return Value == sample.Value;
        }

        public override string ToString()
        {
            // The value is quoted because TimeSpan text such as 00:00:01.5000000 is not a JSON
            // number.
            return '"' + base.ToString() + '"';
        }
    }
}
