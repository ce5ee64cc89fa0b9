using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Numerics;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Every address from one bound to the other, both included. The bounds are network-order
    /// address bytes (4 for IPv4, 16 for IPv6) of the same length, in either order.
    /// </summary>
    public class IpPool : IEnumerable<IPAddress>
    {
        private readonly int _length;
        private readonly BigInteger _from;
        private readonly BigInteger _to;

        public IpPool(byte[] from, byte[] to)
        {
            _length = from.Length;
            var fromValue = new BigInteger(from, true, true);
            var toValue = new BigInteger(to, true, true);
            _from = BigInteger.Min(fromValue, toValue);
            _to = BigInteger.Max(fromValue, toValue);
        }

        /// <summary>
        /// An address of the other family is never contained.
        /// </summary>
        public bool Contain(IPAddress ip)
        {
            var bytes = ip.GetAddressBytes();
            if (bytes.Length != _length)
            {
                return false;
            }

            var value = new BigInteger(bytes, true, true);
            return value >= _from && value <= _to;
        }

        public long GetSize()
        {
            return (long)(_to - _from + 1);
        }

        public IEnumerator<IPAddress> GetEnumerator()
        {
            for (var value = _from; value <= _to; value++)
            {
                yield return new IPAddress(ToBytes(value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private byte[] ToBytes(BigInteger value)
        {
            // ToByteArray drops leading zero bytes, so the address is padded back to full length.
            var bytes = value.ToByteArray(true, true);
            var result = new byte[_length];
            bytes.CopyTo(result, _length - bytes.Length);
            return result;
        }
    }
}
