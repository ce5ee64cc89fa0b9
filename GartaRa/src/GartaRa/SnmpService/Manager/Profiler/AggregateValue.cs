/*
 * Keeps a running minimum, maximum, total and hit count for samples of one kind, and prints them
 * as a JSON-like object. The first counted sample seeds all three values. Later ones update min
 * and max by comparison and are added into the total. The average is worked out only in ToString,
 * by dividing the total by the count.
 */
using System;
using Environment=System.Environment;

namespace GartaRa.SnmpService.Manager.Profiler
{
    public class AggregateValue<T>
    {
        private Sample<T> _min;
        private Sample<T> _max;
        private Sample<T> _total;
        private long _count = 0;
        
        public void AddSample(Sample<T> sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException(nameof(sample));
            }

            if (_count == 0)
            {
                _min = sample;
                _max = sample;
                _total = sample;
                // Count comes from the sample, so a NullSample (Count 0) seeds the values but
                // leaves _count at 0, and the next sample seeds them again.
                _count = sample.Count;
                return;
            }
            
            if(sample.IsSmallerThan(_min))
            {
                _min = sample;
            }

            if(sample.IsGreaterThan(_max))
            {
                _max = sample;
            }

            _total = _total.Add(sample);
            _count += sample.Count;
        }
        
        public override string ToString()
        {
            if(_count == 0)
            {
                return "null";
            }

            // For samples 4, 10 and 7 the total is 21 and the count 3, so Avg prints 7.
            // NumberSample uses integer division, so 4 and 5 give 4.
            var avg = _count > 0 ? _total.Divide(_count).ToString() : "0";
            return $"{{ \"Min\": {_min}, \"Max\": {_max}, \"Avg\": {avg}, \"Hit\": {_count} }}";
        }

    }
}
