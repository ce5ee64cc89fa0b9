/*
 * Parses a MAC address string into six bytes, ignoring any separators.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaRa.SnmpService.Manager.Polling
{
    public static class PhysicalAddressHelpers
    {
        public static byte[] StringToPhysicalAddress(string value)
        {
            var filtered = Regex.Replace(value, "[^0123456789abcdef]", "", RegexOptions.IgnoreCase);
            // Anything other than exactly twelve hex digits left after filtering throws
            // ArgumentException.
            if (filtered.Length != 12)
                throw new ArgumentException(value + " is not valid mac address");
            
            // Non-hex characters are dropped first, so "00:1A-2b.3C 4d5E" becomes "001A2b3C4d5E".
            // The two-digit pairs starting at even positions then become the bytes 00 1A 2B 3C 4D
            // 5E.
            return filtered.Select((c, i) => new { rest = filtered.Substring(i), i })
                .Where(pair => pair.i % 2 == 0)
                .Select(pair => Convert.ToByte(pair.rest.Substring(0, 2), 16))
                .ToArray();
        }
    }
}
