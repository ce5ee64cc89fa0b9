using System.Threading;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Thread-safe counter of request ids; wraps to 0 after int.MaxValue, so ids stay within
    /// 0..int.MaxValue (RFC 3412).
    /// </summary>
    public class IdGenerator
    {
        private int _last = -1;

        public int NextId => Interlocked.Increment(ref _last) & int.MaxValue;
    }
}
