/*
 * Extension helpers for SNMP values. They build longer OIDs from existing ones, format OIDs as
 * plain dotted numbers, and cut octet-string text at the first NUL character.
 */
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager
{
    public static class SnmpDataExtensions
    {
        /// <summary>
        /// Builds a new OID from the numeric parts and leaves the original unchanged, for example
        /// 1.3.6 with 5 appended becomes 1.3.6.5.
        /// </summary>
        public static ObjectIdentifier Append(this ObjectIdentifier oid, params uint[] oidFragment)
        {
            var numbers = oid.ToNumerical().ToList();
            numbers.AddRange(oidFragment);
            return new ObjectIdentifier(numbers.ToArray());
        }

        public static string ToStringWithoutLeadingDot(this ObjectIdentifier oid)
        {
            if (oid == null)
            {
                return null;
            }

            return string.Join(".", oid.ToNumerical());
        }

        public static string ToNormalizedString(this OctetString octetString)
        {
            if (octetString == null)
            {
                return null;
            }

            string stringValue = octetString.ToString();

            // parsing the string to ignore the zero that usually follows
            int charPos = stringValue.IndexOf('\0');
            // Example: "Model\0junk" becomes "Model", and text that starts with NUL becomes an
            // empty string.
            if (charPos >= 0)
            {
                return stringValue.Substring(0, charPos);
            }

            return stringValue;
        }
    }
}
