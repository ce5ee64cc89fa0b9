/*
 * Checks IpPool built from two IPv4 byte arrays. Either order of endpoints gives the same
 * ascending, inclusive sequence, which carries from .255 into the next octet. GetSize counts both
 * ends, and Contain rejects both an address one past the end and an IPv6 address.
 */
using System.Linq;
using System.Net;
using GartaRa.SnmpService.Manager;
using Xunit;

namespace Tests
{
    public class IpPoolTests
    {
        private static IpPool Pool(string from, string to)
        {
            return new IpPool(IPAddress.Parse(from).GetAddressBytes(), IPAddress.Parse(to).GetAddressBytes());
        }

        [Fact]
        public void RangeIsInclusiveInEitherOrderAndCrossesOctets()
        {
            var expected = new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1" };
            foreach (var pool in new[] { Pool("10.0.0.254", "10.0.1.1"), Pool("10.0.1.1", "10.0.0.254") })
            {
                Assert.Equal(expected, pool.Select(ip => ip.ToString()).ToArray());
                Assert.Equal(4, pool.GetSize());
                Assert.True(pool.Contain(IPAddress.Parse("10.0.0.254")));
                Assert.True(pool.Contain(IPAddress.Parse("10.0.1.1")));
                Assert.False(pool.Contain(IPAddress.Parse("10.0.1.2")));
                Assert.False(pool.Contain(IPAddress.Parse("::1")));
            }
        }
    }
}
